/*
 * Checks the game's online client against the relay by playing the other player from a raw TCP
 * socket. Peer writes framed messages and buffers what it reads until a whole frame of the wanted
 * id has arrived. The helpers below build RPC bodies and read strings and serialized blobs. The
 * single test has the peer set up a room, lets the game's NetManager connect and join, then sends
 * instantiates, RPCs, state and destroys. Between these it steps the engine with Until. It ends by
 * dropping the peer and requires that no exception was written to the console.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using RangerNet;
using UnityEngine;
using Xunit;

// The wire ids (BaseLib.UserMessage, compiled into both the game and the relay).
public enum M : ushort { Registration = 3, Queue = 4, LeaveQueue = 5, CreateRoom = 6, JoinRoom = 7, JoinRoomError = 8, PlayerJoined = 9,
    LeaveRoom = 11, SwitchMaster = 12, RoomToBattle = 13, CampChange = 14, Properties = 15, Instantiate = 16, Destroy = 17, Rpc = 18,
    GlobalRpc = 19, State = 20, Friend = 21 }

// The relay protocol online play rests on, between a raw peer and the game's own NetWorkSend on
// loopback: [u16 size][u16 id] then the fields, little-endian; text is u16 length + UTF-16.
public class ProtocolTests
{
    // A bare relay connection that speaks the wire format.
    public class Peer : IDisposable
    {
        readonly TcpClient tcp;
        readonly NetworkStream stream;
        /// <summary>
        /// Bytes read from the socket but not yet consumed; this may hold part of a frame or
        /// several frames.
        /// </summary>
        readonly MemoryStream inbox = new MemoryStream();
        public readonly string Uid;

        public Peer(string uid)
        {
            Uid = uid;
            // World.RelayPort is chosen at the first World.Begin, so a Peer must be made after
            // that call.
            tcp = new TcpClient("127.0.0.1", World.RelayPort);
            // Each read blocks for at most five seconds, so Next throws instead of hanging when an
            // awaited message never comes.
            tcp.ReceiveTimeout = 5000;
            stream = tcp.GetStream();
            // Registration is the first frame on every new connection and carries the uid in two
            // string fields.
            Send(M.Registration, w => { Put(w, uid); Put(w, uid); });
        }

        /// <summary>
        /// The prefix counts UTF-16 code units, not bytes, and Str reads back twice that many
        /// bytes; "pb" writes 02 00 and then four bytes.
        /// </summary>
        public static void Put(BinaryWriter w, string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        /// <summary>
        /// Byte blobs take a 32-bit length prefix, unlike the 16-bit prefix on strings.
        /// </summary>
        public static void Put(BinaryWriter w, byte[] b) { w.Write(b.Length); w.Write(b); }

        public static byte[] Bytes(M id, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // A zero placeholder stands in for the size until the body is written, then the id
            // follows.
            w.Write((ushort)0); w.Write((ushort)id);
            if (body != null) body(w);
            byte[] b = ms.ToArray();
            // The size counts the whole frame, its four header bytes included, little-endian, so a
            // frame must stay within 65535 bytes. A Registration for "pb" holds two 6-byte
            // strings: 4 + 12 = 16, written as 10 00.
            b[0] = (byte)b.Length; b[1] = (byte)(b.Length >> 8);
            return b;
        }

        public void Write(byte[] b) { stream.Write(b, 0, b.Length); }
        public void Send(M id, Action<BinaryWriter> body = null) { Write(Bytes(id, body)); }

        // The next message of this id (others skipped), the reader past its header.
        public BinaryReader Next(M id)
        {
            byte[] buf = new byte[8192];
            while (true)
            {
                byte[] all = inbox.ToArray();
                // Until two bytes have arrived the size is unknown, so int.MaxValue forces another
                // read.
                int size = all.Length >= 2 ? all[0] | all[1] << 8 : int.MaxValue;
                if (all.Length < size)
                {
                    int n = stream.Read(buf, 0, buf.Length);
                    // A read of zero bytes means the relay closed the connection.
                    if (n <= 0) throw new IOException("closed");
                    inbox.Write(buf, 0, n);
                    continue;
                }
                // Drops the consumed frame and keeps any bytes after it, because one read can hold
                // several frames.
                inbox.SetLength(0);
                inbox.Write(all, size, all.Length - size);
                // Frames of other ids are thrown away, not kept, so callers must await messages in
                // the order they arrive. The reader spans only this frame's body.
                if ((all[2] | all[3] << 8) == (int)id) return new BinaryReader(new MemoryStream(all, 4, size - 4));
            }
        }

        public int Create(short capacity)
        {
            Send(M.CreateRoom, w => w.Write(capacity));
            // The relay answers a created room with JoinRoom, whose body starts with the room id
            // as a 32-bit int.
            return Next(M.JoinRoom).ReadInt32();
        }

        public void Dispose() { tcp.Close(); }
    }

    /// <summary>
    /// Reads the Peer.Put string format: a u16 unit count, then twice as many bytes of UTF-16.
    /// </summary>
    public static string Str(BinaryReader br) { return Encoding.Unicode.GetString(br.ReadBytes(br.ReadUInt16() * 2)); }

    /// <summary>
    /// RPC arguments and property values travel as BinaryFormatter output, which Peer.Put wraps
    /// with an int length.
    /// </summary>
    public static byte[] Blob(object v)
    {
        var ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, v);
        return ms.ToArray();
    }

    static void Rpc(Peer from, short target, string method)
    {
        // The RPC body order is sender uid, view id 1, method name, target as a short, then the
        // serialized argument array, which is empty here.
        from.Send(M.Rpc, w => { Put(from.Uid, w); w.Write(1); Peer.Put(w, method); w.Write(target); Peer.Put(w, Blob(new object[0])); });
    }

    /// <summary>
    /// Same as Peer.Put with the arguments swapped, so the lambdas in this class can write
    /// Put(text, w).
    /// </summary>
    static void Put(string s, BinaryWriter w) { Peer.Put(w, s); }

    static string NextRpc(Peer to)
    {
        BinaryReader br = to.Next(M.Rpc);
        // Skips the sender uid and the view id to return the method name.
        Str(br); br.ReadInt32();
        return Str(br);
    }

    // A networked object that records the RPCs it gets.
    public class Probe : MonoBehaviour
    {
        public System.Collections.Generic.List<object[]> hits = new System.Collections.Generic.List<object[]>();
        /// <summary>
        /// The game calls HitRPC by the method name sent in an RPC; hits keeps each argument array
        /// in arrival order.
        /// </summary>
        void HitRPC(object[] p) { hits.Add(p); }
    }

    static bool Until(Func<bool> done, int ms = 5000)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Each pass runs one engine step, which is when the client acts on what has arrived. done
        // is checked once more after the time runs out, so a late success still counts.
        while (!done() && clock.ElapsedMilliseconds < ms) { Engine.Step(); System.Threading.Thread.Sleep(2); }
        return done();
    }

    [Fact]
    public void ClientKeepsTypesOrderAndOwnersAndHandlesEachMessageOnce()
    {
        World.Begin();
        Engine.RegisterPrefab("NetProbe", () =>
        {
            var g = new GameObject("NetProbe");
            g.AddComponent<RangerView>(); g.AddComponent<RangerTransformView>().position = true; g.AddComponent<Probe>();
            return g;
        });
        Engine.RegisterPrefab("NetTurret", () =>
        {
            var g = new GameObject("NetTurret");
            g.AddComponent<RangerView>();
            var turret = new GameObject("turret");
            turret.transform.SetParent(g.transform);
            turret.AddComponent<RangerView>(); turret.AddComponent<Probe>();
            return g;
        });
        GlobalManager.saveUserData(GameData.getResourcesData<UserData>());
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured for the whole test so the last check can look for logged
        // exceptions; it is restored only at the end.
        Console.SetOut(log);
        RangerNetwork.userID = "me";
        RangerNetwork.playerName = "Me";
        var b = new Peer("pb");
        // The peer creates the room first and so is its master, which the client must report after
        // joining.
        int id = b.Create(6);
        // The room's custom mode and the peer's rank are set before the client joins, so the
        // client must receive them with the join.
        b.Send(M.Properties, w => { w.Write((short)PropertiesChangedTarget.Room); w.Write((short)1); Put("ROOM_CUSTOM_MODE", w); Peer.Put(w, Blob(ModeCategory.Team)); });
        b.Send(M.Properties, w => { w.Write((short)PropertiesChangedTarget.Player); w.Write((short)1); Put("PLAYER_RANK", w); Peer.Put(w, Blob(7)); });
        // Waiting for this RPC to echo back to the sender puts the property messages ahead of the
        // client's connect.
        Rpc(b, (short)CustomTarget.All, "Barrier");
        NextRpc(b);
        // The NetManager connects and registers on its own; joining connects again, as JoinRoomPanel does.
        UnityEngine.Object.DontDestroyOnLoad(UnityEngine.Object.Instantiate(Resources.Load<GameObject>("NetManager")));
        Assert.True(Until(() => RangerNetwork.Connected));
        GlobalManager.modeCategory = ModeCategory.Custom;
        GlobalManager.CustomRoomEvent = CustomRoomEvent.Join;
        GlobalManager.roomID = id;
        RangerNetwork.Connect();
        Assert.True(Until(() => RangerNetwork.room != null));
        Assert.Equal(ModeCategory.Team, RangerNetwork.room.GetCustomModeCategory());
        Assert.Equal(7, RangerHandle.GetPlayer("pb").GetRank());
        Assert.Equal("pb", RangerNetwork.masterClientID);
        Assert.Equal("me", Str(b.Next(M.PlayerJoined)));
        // Frames the relay passes on carry the sender's uid after the target. The short and the
        // key that follow are skipped, and only the value's type is checked.
        BinaryReader rank = b.Next(M.Properties);
        Assert.Equal((short)PropertiesChangedTarget.Player, rank.ReadInt16());
        Assert.Equal("me", Str(rank));
        rank.ReadInt16(); Str(rank);
        Assert.IsType<int>(new BinaryFormatter().Deserialize(new MemoryStream(rank.ReadBytes(rank.ReadInt32()))));

        // Objects made before this client is in the battle wait, then come in order with the owner's ids.
        for (int i = 1; i <= 2; i++)
        {
            // x copies the loop variable so each lambda writes its own position, 1 and then 2.
            int x = i;
            // The Instantiate body is the prefab name, the x, y and z position, then the view
            // category.
            b.Send(M.Instantiate, w => { Put("NetProbe", w); w.Write((float)x); w.Write(0f); w.Write(0f); w.Write((short)ViewCategory.Player); });
        }
        // This RPC targets view 2 before the client holds any view. Until waits for it to reach
        // rpcEventModelQueue instead of being run.
        b.Send(M.Rpc, w => { Put("pb", w); w.Write(2); Put("HitRPC", w); w.Write((short)CustomTarget.Othter); Peer.Put(w, Blob(new object[] { 5, Camp.Blue })); });
        Until(() => RangerHandle.rpcEventModelQueue.Count == 1);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Probe>());
        RangerNetwork.JoinBattleScene();
        RangerPlayer owner = RangerHandle.GetPlayer("pb");
        // View ids follow the peer's instantiate order, 1 and 2, and the second copy sits at x =
        // 2.
        Assert.Equal(new[] { 1, 2 }, owner.views.ConvertAll(v => v.ID));
        Assert.Equal(2f, owner.views[1].transform.position.x);
        object[] hit = owner.views[1].GetComponent<Probe>().hits[0];
        Assert.Equal(5, hit[0]);
        Assert.Equal(Camp.Blue, hit[1]);

        // Transform state moves the copy; a destroy removes it; each only once.
        b.Send(M.State, w => { Put("pb", w); w.Write(1); w.Write((ushort)1); w.Write(9f); w.Write(0f); w.Write(0f); });
        Assert.True(Until(() => owner.views[0].transform.position.x > 8.5f));
        b.Send(M.Rpc, w => { Put("pb", w); w.Write(2); Put("HitRPC", w); w.Write((short)CustomTarget.Othter); Peer.Put(w, Blob(new object[] { 6, Camp.Red })); });
        b.Send(M.Destroy, w => { Put("pb", w); w.Write(1); });
        Assert.True(Until(() => owner.views.Count == 1));
        // An RPC to view 2, then a destroy of view 1. View 2's Probe must hold exactly two hits,
        // so neither RPC ran twice.
        Assert.Equal(2, owner.views[0].GetComponent<Probe>().hits.Count);

        // A child view has its own id and gets its RPCs; destroying the object drops both views.
        b.Send(M.Instantiate, w => { Put("NetTurret", w); w.Write(0f); w.Write(0f); w.Write(0f); w.Write((short)ViewCategory.Player); });
        b.Send(M.Rpc, w => { Put("pb", w); w.Write(4); Put("HitRPC", w); w.Write((short)CustomTarget.Othter); Peer.Put(w, Blob(new object[] { 7, Camp.Red })); });
        Assert.True(Until(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<Probe>(), p => p.name == "turret" && p.hits.Count == 1)));
        // Destroying root id 3 must drop child view 4 as well, which leaves only view 2.
        b.Send(M.Destroy, w => { Put("pb", w); w.Write(3); });
        Assert.True(Until(() => owner.views.Count == 1));

        // An own tank that turns in place sends its turn.
        GameObject mine = RangerNetwork.Instantiate("NetProbe", Vector3.zero);
        mine.GetComponent<RangerTransformView>().rotation = true;
        // A step before turning records the starting rotation. The full 300 ms of steps that
        // follow gives the client time to see the change and send State.
        Engine.Step();
        mine.transform.rotation = Quaternion.Euler(0, 90, 0);
        Until(() => false, 300);
        // Next skips any other ids that arrive before the State.
        Assert.Equal("me", Str(b.Next(M.State)));
        RangerNetwork.Destory(mine);

        // The master leaves: this client takes over and the leaver's objects go.
        b.Dispose();
        Assert.True(Until(() => RangerNetwork.IsMasterClient));
        Assert.Null(RangerHandle.GetPlayer("pb"));
        Engine.Step();
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Probe>());
        Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
    }
}
