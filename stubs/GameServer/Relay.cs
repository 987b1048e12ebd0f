// Stands in for the game's relay server: registration, queues, rooms and in-order relay of NetWorkSend's protocol (BaseLib.UserMessage), loopback only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BaseLib;
using BaseLib.MSG;

namespace GameServer
{
    /// <summary>
    /// One thread handles every message in arrival order (TCP per connection, then UDP).
    /// Queues: a room starts when QueueSize players wait, or QueueWait seconds after the first
    /// one queued with whoever waits then (the battle fills the empty seats with bots).
    /// </summary>
    public class Relay
    {
        public static int QueueSize = 6;
        public static float QueueWait = 5f;

        // Numbers of the game's enums (RangerNet) as they go on the wire.
        const short CampRed = 2, CampBlue = 3;                                   // Camp
        const short ErrAlreadyIn = 1, ErrFull = 2, ErrNotExist = 3;              // ErrorCode
        const short Offline = 0, Idle = 1, InBattle = 2, InMatch = 3;            // FriendStaus
        const short TargetAll = 0;                                               // CustomTarget (Othter 1)
        const short PropsRoom = 0;                                               // PropertiesChangedTarget (Player 1)

        class Room
        {
            public int Id;
            public int Capacity;
            public bool Custom;
            public QueueMode Mode;
            public bool InBattle;
            public Client Master;
            public List<Client> Members = new List<Client>();
            public Dictionary<string, byte[]> Props = new Dictionary<string, byte[]>();
        }

        class Client : NetPeer
        {
            public Relay relay;
            public string Uid = string.Empty;
            public string Name = string.Empty;
            public long JoinTime;
            public short Camp;
            public Room Room;
            public QueueMode Queue;
            public int Session;
            public Dictionary<string, byte[]> Props = new Dictionary<string, byte[]>();

            protected override void OnReceive(BinaryReader reader) { relay.Handle(this, reader); }
            protected override void OnUpdate(float deltaTime) { }
            protected override void OnDisconnect() { relay.Drop(this); }
        }

        readonly object mLock = new object();
        readonly List<Client> mClients = new List<Client>();
        readonly Dictionary<int, Room> mRooms = new Dictionary<int, Room>();
        readonly Dictionary<QueueMode, List<Client>> mQueues = new Dictionary<QueueMode, List<Client>>();
        readonly Dictionary<QueueMode, float> mQueueSince = new Dictionary<QueueMode, float>();
        readonly Stopwatch mClock = new Stopwatch();
        TcpListener mListener;
        Socket mUdp;
        int mUdpPort;
        int mNextRoomId = 1000;
        int mNextSession = 1;

        public void Start(IPAddress address, int port)
        {
            foreach (QueueMode mode in new[] { QueueMode.Melee, QueueMode.Team, QueueMode.Royale })
                mQueues[mode] = new List<Client>();
            mListener = new TcpListener(address, port);
            mListener.Start();
            mUdpPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
            mUdp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            mUdp.Bind(new IPEndPoint(address, mUdpPort));
            mClock.Start();
            Run(AcceptLoop);
            Run(UdpLoop);
            Run(MainLoop);
        }

        static void Run(ThreadStart loop)
        {
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        float Now { get { return (float)mClock.Elapsed.TotalSeconds; } }

        void AcceptLoop()
        {
            while (true)
            {
                Socket socket;
                try { socket = mListener.AcceptSocket(); }
                catch (Exception) { break; }
                socket.NoDelay = true;
                Client c = new Client { relay = this };
                lock (mLock)
                    mClients.Add(c);
                c.Attach(socket);
            }
        }

        void MainLoop()
        {
            float last = Now;
            while (true)
            {
                Thread.Sleep(2);
                lock (mLock)
                {
                    float now = Now;
                    foreach (Client c in mClients.ToArray())
                        c.Update(now - last);
                    last = now;
                    foreach (var queue in mQueues)
                    {
                        if (queue.Value.Count > 0 && now - mQueueSince[queue.Key] >= QueueWait)
                            StartQueueRoom(queue.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Datagrams [i32 session][u16 size][u16 id][payload]: pings are echoed, scouts confirmed
        /// over TCP, ticks kept the channel open, anything else is handled as a TCP message.
        /// </summary>
        void UdpLoop()
        {
            byte[] buf = new byte[65536];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int n;
                try { n = mUdp.ReceiveFrom(buf, ref from); }
                catch (Exception) { continue; }
                if (n < 8)
                    continue;
                int session = BitConverter.ToInt32(buf, 0);
                int size = BitConverter.ToUInt16(buf, 4);
                UserMessage id = (UserMessage)BitConverter.ToUInt16(buf, 6);
                if (size < 4 || size > n - 4)
                    continue;
                lock (mLock)
                {
                    Client c = mClients.FirstOrDefault(x => x.Session == session && session != 0);
                    if (c == null)
                        continue;
                    if (id == UserMessage.Ping && n >= 10)
                    {
                        byte[] echo = { 6, 0, (byte)UserMessage.Ping, 0, buf[8], buf[9] };
                        try { mUdp.SendTo(echo, from); }
                        catch (Exception) { }
                    }
                    else if (id == UserMessage.UdpSetup)
                    {
                        NetPacket pack = NetPacket.Create(UserMessage.UdpSetup, false);
                        pack.Push((short)1);
                        SendTo(c, pack);
                    }
                    else if (id != UserMessage.Tick)
                    {
                        Handle(c, new BinaryReader(new MemoryStream(buf, 4, size)));
                    }
                }
            }
        }

        static string ReadString(BinaryReader br)
        {
            return br.ReadUnicodeLengthString(256);
        }

        static byte[] Rest(BinaryReader br)
        {
            return br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));
        }

        // Runs on the main loop (or the UDP loop) under mLock.
        void Handle(Client c, BinaryReader br)
        {
            br.ReadUInt16();
            UserMessage id = (UserMessage)br.ReadUInt16();
            Room room = c.Room;
            NetPacket pack;
            switch (id)
            {
                case UserMessage.UdpActivate:
                    if (br.ReadUInt16() == 1)
                    {
                        c.Session = mNextSession++;
                        pack = NetPacket.Create(UserMessage.UdpActivate, false);
                        pack.Push((ushort)mUdpPort);
                        pack.Push(c.Session);
                        SendTo(c, pack);
                    }
                    else
                        c.Session = 0;
                    break;
                case UserMessage.Registration:
                    c.Uid = ReadString(br);
                    c.Name = ReadString(br);
                    break;
                case UserMessage.Queue:
                    {
                        QueueMode mode = (QueueMode)br.ReadInt16();
                        br.ReadInt16(); // rank: the queues are first come, first served
                        int count = br.ReadInt16();
                        List<string> party = new List<string>();
                        for (int i = 0; i < count; i++)
                            party.Add(ReadString(br));
                        if (!mQueues.ContainsKey(mode))
                            break;
                        Enqueue(c, mode);
                        foreach (string uid in party)
                        {
                            Client mate = Find(uid);
                            if (mate != null && mate != c && (mate.Room == null || mate.Room == room) && mate.Queue == QueueMode.None)
                                Enqueue(mate, mode);
                        }
                    }
                    break;
                case UserMessage.LeaveQueue:
                    Dequeue(c);
                    SendTo(c, NetPacket.Create(UserMessage.LeaveQueue, false));
                    break;
                case UserMessage.CreateRoom:
                    {
                        Dequeue(c);
                        Leave(c);
                        Room created = new Room { Id = mNextRoomId++, Capacity = Math.Max(1, (int)br.ReadInt16()), Custom = true };
                        mRooms[created.Id] = created;
                        Join(created, c);
                    }
                    break;
                case UserMessage.JoinRoom:
                    {
                        Room target;
                        short error = 0;
                        if (!mRooms.TryGetValue(br.ReadInt32(), out target) || !target.Custom || target.InBattle)
                            error = ErrNotExist;
                        else if (target.Members.Contains(c))
                            error = ErrAlreadyIn;
                        else if (target.Members.Count >= target.Capacity)
                            error = ErrFull;
                        if (error != 0)
                        {
                            pack = NetPacket.Create(UserMessage.JoinRoomError, false);
                            pack.Push(error);
                            SendTo(c, pack);
                            break;
                        }
                        Dequeue(c);
                        Leave(c);
                        Join(target, c);
                    }
                    break;
                case UserMessage.LeaveRoom:
                    Leave(c);
                    break;
                case UserMessage.SwitchMaster:
                    if (room != null && room.Master == c && room.Members.Count > 1)
                    {
                        room.Master = room.Members[(room.Members.IndexOf(c) + 1) % room.Members.Count];
                        pack = NetPacket.Create(UserMessage.SwitchMaster, false);
                        pack.Push(room.Master.Uid);
                        Broadcast(room, pack, null);
                    }
                    break;
                case UserMessage.RoomToBattle:
                    if (room != null && room.Master == c && !room.InBattle)
                        StartBattle(room);
                    break;
                case UserMessage.CampChange:
                    if (room != null && !room.InBattle)
                    {
                        // A side holds at most half the room (3 of 6); the answer goes to everyone,
                        // the sender included, so a refused change is put back.
                        short camp = br.ReadInt16();
                        if ((camp == CampRed || camp == CampBlue) && room.Members.Count(m => m.Camp == camp) < (room.Capacity + 1) / 2)
                            c.Camp = camp;
                        pack = NetPacket.Create(UserMessage.CampChange, false);
                        pack.Push(c.Uid);
                        pack.Push(c.Camp);
                        Broadcast(room, pack, null);
                    }
                    break;
                case UserMessage.Properties:
                    if (room != null)
                    {
                        short target = br.ReadInt16();
                        Dictionary<string, byte[]> props = target == PropsRoom ? room.Props : c.Props;
                        pack = NetPacket.Create(UserMessage.Properties, false);
                        pack.Push(target);
                        pack.Push(c.Uid);
                        int count = br.ReadInt16();
                        pack.Push((short)count);
                        for (int i = 0; i < count; i++)
                        {
                            string key = ReadString(br);
                            byte[] value = br.ReadBytes(br.ReadInt32());
                            if (value.Length == 0)
                                props.Remove(key);
                            else
                                props[key] = value;
                            pack.Push(key);
                            pack.Push(value);
                        }
                        Broadcast(room, pack, c);
                    }
                    break;
                case UserMessage.Instantiate:
                    if (room != null)
                    {
                        pack = NetPacket.Create(UserMessage.Instantiate, false);
                        pack.Push(c.Uid);
                        byte[] body = Rest(br);
                        pack.Push(body, 0, body.Length);
                        Broadcast(room, pack, c);
                    }
                    break;
                case UserMessage.Destroy:
                case UserMessage.State:
                    if (room != null)
                    {
                        pack = NetPacket.Create(id, false);
                        byte[] body = Rest(br);
                        pack.Push(body, 0, body.Length);
                        Broadcast(room, pack, c);
                    }
                    break;
                case UserMessage.Rpc:
                    if (room != null)
                    {
                        pack = NetPacket.Create(UserMessage.Rpc, false);
                        pack.Push(ReadString(br));
                        pack.Push(br.ReadInt32());
                        pack.Push(ReadString(br));
                        short target = br.ReadInt16();
                        pack.Push(br.ReadBytes(br.ReadInt32()));
                        Broadcast(room, pack, target == TargetAll ? null : c);
                    }
                    break;
                case UserMessage.GlobalRpc:
                    if (room != null)
                    {
                        pack = NetPacket.Create(UserMessage.GlobalRpc, false);
                        pack.Push(ReadString(br));
                        short target = br.ReadInt16();
                        pack.Push(br.ReadBytes(br.ReadInt32()));
                        Broadcast(room, pack, target == TargetAll ? null : c);
                    }
                    break;
                case UserMessage.Friend:
                    HandleFriend(c, (FriendOp)br.ReadInt16(), br);
                    break;
            }
        }

        void HandleFriend(Client c, FriendOp op, BinaryReader br)
        {
            NetPacket pack = NetPacket.Create(UserMessage.Friend, false);
            pack.Push((short)op);
            if (op == FriendOp.AskState)
            {
                int count = br.ReadInt16();
                pack.Push((short)count);
                for (int i = 0; i < count; i++)
                {
                    string uid = ReadString(br);
                    Client friend = Find(uid);
                    short status = Offline;
                    if (friend != null)
                        status = friend.Room != null && friend.Room.InBattle ? InBattle : friend.Room != null || friend.Queue != QueueMode.None ? InMatch : Idle;
                    pack.Push(uid);
                    pack.Push(status);
                }
                SendTo(c, pack);
                return;
            }
            Client to = Find(ReadString(br));
            if (to == null)
            {
                pack.Release();
                return;
            }
            if (op == FriendOp.MatchInvite)
            {
                pack.Push(c.Name);
                pack.Push(br.ReadInt32());
            }
            SendTo(to, pack);
        }

        Client Find(string uid)
        {
            return string.IsNullOrEmpty(uid) ? null : mClients.LastOrDefault(x => x.Uid == uid);
        }

        void Drop(Client c)
        {
            Dequeue(c);
            Leave(c);
            mClients.Remove(c);
        }

        void Enqueue(Client c, QueueMode mode)
        {
            Dequeue(c);
            Leave(c);
            List<Client> queue = mQueues[mode];
            if (queue.Count == 0)
                mQueueSince[mode] = Now;
            queue.Add(c);
            c.Queue = mode;
            if (queue.Count >= QueueSize)
                StartQueueRoom(mode);
        }

        void Dequeue(Client c)
        {
            if (c.Queue == QueueMode.None)
                return;
            mQueues[c.Queue].Remove(c);
            c.Queue = QueueMode.None;
        }

        void StartQueueRoom(QueueMode mode)
        {
            List<Client> queue = mQueues[mode];
            Room room = new Room { Id = mNextRoomId++, Capacity = QueueSize, Mode = mode };
            mRooms[room.Id] = room;
            foreach (Client c in queue.Take(QueueSize).ToList())
            {
                Dequeue(c);
                Join(room, c);
            }
            mQueueSince[mode] = Now;
            StartBattle(room);
        }

        void StartBattle(Room room)
        {
            room.InBattle = true;
            NetPacket pack = NetPacket.Create(UserMessage.RoomToBattle, false);
            pack.Push((short)room.Mode);
            Broadcast(room, pack, null);
        }

        /// <summary>
        /// The joiner gets the room (id, master, players, room properties); the others get the
        /// joiner. Sides alternate so that neither has more than one player over the other.
        /// </summary>
        void Join(Room room, Client c)
        {
            c.Room = room;
            c.Props.Clear();
            c.JoinTime = DateTime.UtcNow.Ticks;
            c.Camp = room.Members.Count(m => m.Camp == CampRed) <= room.Members.Count(m => m.Camp == CampBlue) ? CampRed : CampBlue;
            room.Members.Add(c);
            if (room.Master == null)
                room.Master = c;

            NetPacket pack = NetPacket.Create(UserMessage.JoinRoom, false);
            pack.Push(room.Id);
            pack.Push(room.Master.Uid);
            pack.Push((short)room.Members.Count);
            foreach (Client m in room.Members)
                PushPlayer(pack, m);
            PushTable(pack, room.Props);
            SendTo(c, pack);

            pack = NetPacket.Create(UserMessage.PlayerJoined, false);
            PushPlayer(pack, c);
            Broadcast(room, pack, c);
        }

        void Leave(Client c)
        {
            Room room = c.Room;
            if (room == null)
                return;
            room.Members.Remove(c);
            c.Room = null;
            c.Props.Clear();
            if (room.Members.Count == 0)
            {
                mRooms.Remove(room.Id);
                return;
            }
            if (room.Master == c)
                room.Master = room.Members[0];
            NetPacket pack = NetPacket.Create(UserMessage.LeaveRoom, false);
            pack.Push(c.Uid);
            pack.Push(room.Master.Uid);
            Broadcast(room, pack, null);
        }

        /// <summary>RangerPlayer.Read's record, then the player's properties.</summary>
        static void PushPlayer(NetPacket pack, Client c)
        {
            pack.Push(c.Uid);
            pack.Push(c.Name);
            pack.Push(c.JoinTime);
            pack.Push(c.Camp);
            PushTable(pack, c.Props);
        }

        static void PushTable(NetPacket pack, Dictionary<string, byte[]> table)
        {
            pack.Push((short)table.Count);
            foreach (var entry in table)
            {
                pack.Push(entry.Key);
                pack.Push(entry.Value);
            }
        }

        static void SendTo(Client c, NetPacket pack)
        {
            int end = pack.Finish();
            c.Send(pack.buffer, pack.offset, end - pack.offset);
            pack.Release();
        }

        /// <summary>To every member of the room but except (null: everyone).</summary>
        static void Broadcast(Room room, NetPacket pack, Client except)
        {
            int end = pack.Finish();
            foreach (Client m in room.Members)
            {
                if (m != except)
                    m.Send(pack.buffer, pack.offset, end - pack.offset);
            }
            pack.Release();
        }
    }
}
