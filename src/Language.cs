/// <summary>
/// ToString() names the GameData folder.
/// </summary>
public enum Language
{
    ChineseSimplified,
    ChineseTraditional,
    English,
}
