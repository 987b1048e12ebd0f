namespace RangerNet
{
    /// <summary>
    /// 0 offline, 1 online, 2 in a game
    /// </summary>
    public enum FriendStaus
    {
        None = -1,
        Offline = 0,
        Idle = 1,
        InBattle = 2,
        InMatch = 3,
    }
}
