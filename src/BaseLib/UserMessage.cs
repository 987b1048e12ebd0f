namespace BaseLib
{
    /// <summary>
    /// Message ids, below 22; 10 is taken by the UDP ping of ServerProxyManager. Fields after the
    /// [u16 size][u16 id] header (str: u16 length + UTF-16; blob: i32 length + bytes; table: i16
    /// count, then key str + value blob; player: uid, name, i64 join time, i16 camp, table).
    /// </summary>
    public enum UserMessage
    {
        Tick = 0,           // C->S udp: -
        UdpActivate = 1,    // C->S: u16 on; S->C: u16 udp port, i32 session
        UdpSetup = 2,       // C->S udp: -; S->C: i16 1
        Registration = 3,   // C->S: uid, name
        Queue = 4,          // C->S: i16 QueueMode, i16 rank, i16 n, n uids of the party
        LeaveQueue = 5,     // C->S: -; S->C: - (done)
        CreateRoom = 6,     // C->S: i16 capacity
        JoinRoom = 7,       // C->S: i32 room id; S->C: i32 room id, master uid, i16 n, n players, room table
        JoinRoomError = 8,  // S->C: i16 ErrorCode
        PlayerJoined = 9,   // S->C: player
        Ping = 10,          // udp only: [i16 slot] echoed
        LeaveRoom = 11,     // C->S: -; S->C: uid, master uid
        SwitchMaster = 12,  // C->S: -; S->C: master uid
        RoomToBattle = 13,  // C->S: -; S->C: i16 QueueMode (None: the room's mode)
        CampChange = 14,    // C->S: i16 camp; S->C: uid, i16 camp
        Properties = 15,    // C->S: i16 target, table; S->C: i16 target, uid, table
        Instantiate = 16,   // C->S: name, f32 x y z, i16 ViewCategory; S->C: uid first
        Destroy = 17,       // owner uid, i32 view id
        Rpc = 18,           // C->S: owner uid, i32 view id, method, i16 CustomTarget, blob args; S->C: no target
        GlobalRpc = 19,     // C->S: method, i16 CustomTarget, blob args; S->C: no target
        State = 20,         // owner uid, i32 view id, u16 observer mask, the observers' state
        Friend = 21,        // i16 FriendOp, then: AskState C->S i16 n, n uids; S->C i16 n, n (uid, i16 FriendStaus);
                            // MatchInvite C->S uid, i32 room id; S->C sender name, i32 room id; MessageNotify C->S uid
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
