/// <summary>
/// Game modes that pick battle scenes, room titles and queues.
/// </summary>
public enum ModeCategory
{
    None,
    OffLine,
    Training,
    Melee,
    Team,
    Royale,
    Defense,
    Custom,
    MatchCustom,
}
