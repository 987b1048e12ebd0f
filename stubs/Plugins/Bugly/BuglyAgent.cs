// Stand-in for the Bugly crash-reporting agent: reports nothing.
public class BuglyAgent
{
    public static void InitWithAppId(string appId) { }
    public static void EnableExceptionHandler() { }
    public static void SetUserId(string userId) { }
}
