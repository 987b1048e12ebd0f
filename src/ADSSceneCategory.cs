/// <summary>
/// Where a rewarded ad was started; the end panel buttons pass Melee = 2, Team = 3
/// </summary>
public enum ADSSceneCategory
{
    None,
    Store,
    Melee,
    Team,
    Supplies,
    Sign,
    Customs,
    Success,
    Limited,
    Force,
}
