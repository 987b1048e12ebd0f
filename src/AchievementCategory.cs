/// <summary>
/// The numbers AchievementData.Category holds in the data.
/// </summary>
public enum AchievementCategory
{
    Rank = 1,
    TotalFailure = 2,
    TotalKill = 3,
    TotalPlay = 4,
    TotalSuccess = 5,
    TotalMVP = 6,
}
