namespace BaseLib
{
    /// <summary>
    /// Message ids, below 22. 10 is taken by the UDP ping of ServerProxyManager.
    /// </summary>
    public enum UserMessage
    {
        Tick = 0,
        UdpActivate = 1,
        UdpSetup = 2,
        Registration = 3,
        Queue = 4,
        LeaveQueue = 5,
        CreateRoom = 6,
        JoinRoom = 7,
        JoinRoomError = 8,
        PlayerJoined = 9,
        Ping = 10,
        LeaveRoom = 11,
        SwitchMaster = 12,
        RoomToBattle = 13,
        CampChange = 14,
        Properties = 15,
        Instantiate = 16,
        Destroy = 17,
        Rpc = 18,
        GlobalRpc = 19,
        State = 20,
        Friend = 21,
    }
}

namespace BaseLib.MSG
{
    /// <summary>i16 mode of a Queue and RoomToBattle message (None: the room's own mode).</summary>
    public enum QueueMode : short
    {
        None,
        Melee,
        Team,
        Royale,
    }

    /// <summary>i16 first field of a Friend message.</summary>
    public enum FriendOp : short
    {
        AskState,
        MatchInvite,
        MessageNotify,
    }
}
