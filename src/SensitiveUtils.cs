/// <summary>
/// Words a nickname may not contain (checked by SplashUIController.IsHaveSensitiveLyrics): here a few
/// reserved words only, in plain text.
/// </summary>
public static class SensitiveUtils
{
    public static readonly string[] WORDS_1 = { "管理员" };
    public static readonly string[] WORDS_2 = { "admin" };
    public static readonly string[] WORDS_3 = { "GM" };
    public static readonly string[] WORDS_4 = { "官方" };
    public static readonly string[] WORDS_5 = { };
    public static readonly string[] WORDS_6 = { };
    public static readonly string[] WORDS_7 = { };
    public static readonly string[] WORDS_8 = { };
    public static readonly string[] WORDS_9 = { };
    public static readonly string[] WORDS_10 = { };
    public static readonly string[] WORDS_11 = { };
    public static readonly string[] WORDS_12 = { };
    public static readonly string[] WORDS_13 = { };
}
