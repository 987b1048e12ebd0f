/// <summary>
/// The numbers ThingData.ThingCategory holds in the data.
/// </summary>
public enum ThingCategory
{
    Gold = 1,
    Gem = 2,
    Shard = 3,
    Tank = 4,
    Rune = 5,
    Decoration = 6,
    RunePage = 7,
    Vip = 8,
}
