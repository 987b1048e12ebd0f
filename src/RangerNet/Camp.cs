namespace RangerNet
{
    /// <summary>
    /// PC is the free-for-all camp every Melee unit keeps
    /// </summary>
    public enum Camp
    {
        None,
        No,
        Red,
        Blue,
        PC,
    }
}
