/// <summary>
/// Two values, 0 and 1, each with an explicit number.
/// </summary>
public enum WXScene
{
    WXSceneSession = 0,
    WXSceneTimeline = 1,
}
