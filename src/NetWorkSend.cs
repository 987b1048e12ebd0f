/*
 * Translates between the game and the relay server. Awake subscribes one handler per incoming
 * message id on the ServerProxyManager, and Start picks the IRunCallback component and starts the
 * connection. The Send methods write packets field by field in the order the relay expects.
 * Incoming handlers read their fields first, then update RangerNetwork's room, master and player
 * or RangerHandle's players, views and friends, and report through the callback. Instantiate, RPC
 * and destroy messages that arrive while RangerHandle.isInBattleScene is false are held in queues;
 * ClearEvents drops them on joining, leaving or starting a battle. In battle, Update applies held
 * destroys and sends the local player's view state every serializeInterval.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using BaseLib;
using BaseLib.MSG;
using RangerNet;
using UnityEngine;

/// <summary>
/// Owns the relay protocol (see the message ids in UserMessage): sends the game's network
/// operations, and turns the relay's messages into RangerNetwork's room, player and master,
/// RangerHandle events and IRunCallback calls. Lives on the NetManager prefab beside
/// ServerProxyManager and RangerNetCallback.
/// </summary>
[RequireComponent(typeof(ServerProxyManager))]
public class NetWorkSend : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; OnDestroy clears it only while it still points at this component, so a newer
    /// instance is never cleared by an older one.
    /// </summary>
    public static NetWorkSend Instance;

    /// <summary>
    /// Relay port passed, with GlobalManager.serverIP, to proxy.Initialize in Connect.
    /// </summary>
    public static int port = 5055;

    /// <summary>
    /// Seconds between two sends of the owned views' state.
    /// </summary>
    public float serializeInterval = 0.1f;

    /// <summary>
    /// Opens the UDP channel (ping, state) once connected.
    /// </summary>
    public bool useUdp;

    /// <summary>
    /// Fetched in Awake; RequireComponent ensures it exists on the same object.
    /// </summary>
    private ServerProxyManager proxy;
    /// <summary>
    /// Chosen in Start. OnServerConnect, OnServerError and most message handlers call into it.
    /// </summary>
    private IRunCallback callback;
    /// <summary>
    /// Counts down by Time.deltaTime in Update. It starts at 0, so the first eligible frame sends
    /// at once.
    /// </summary>
    private float serializeTimer;
    // Destroys that came before this client entered the battle scene: (owner, view id).
    private List<KeyValuePair<string, int>> pendingDestroys = new List<KeyValuePair<string, int>>();

    /// <summary>
    /// Every handler is registered here, before Start begins the connection.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        proxy = GetComponent<ServerProxyManager>();
        proxy.Subscribe(UserMessage.LeaveQueue, OnMsgLeaveQueue);
        proxy.Subscribe(UserMessage.JoinRoom, OnMsgJoinRoom);
        proxy.Subscribe(UserMessage.JoinRoomError, OnMsgJoinRoomError);
        proxy.Subscribe(UserMessage.PlayerJoined, OnMsgPlayerJoined);
        proxy.Subscribe(UserMessage.LeaveRoom, OnMsgLeaveRoom);
        proxy.Subscribe(UserMessage.SwitchMaster, OnMsgSwitchMaster);
        proxy.Subscribe(UserMessage.RoomToBattle, OnMsgRoomToBattle);
        proxy.Subscribe(UserMessage.CampChange, OnMsgCampChange);
        proxy.Subscribe(UserMessage.Properties, OnMsgProperties);
        proxy.Subscribe(UserMessage.Instantiate, OnMsgInstantiate);
        proxy.Subscribe(UserMessage.Destroy, OnMsgDestroy);
        proxy.Subscribe(UserMessage.Rpc, OnMsgRpc);
        proxy.Subscribe(UserMessage.GlobalRpc, OnMsgGlobalRpc);
        proxy.Subscribe(UserMessage.State, OnMsgState);
        proxy.Subscribe(UserMessage.Friend, OnMsgFriend);
    }

    private void Start()
    {
        // If several components implement IRunCallback, each overwrites the previous one, so the
        // last one returned by GetComponents is used.
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb is IRunCallback)
                callback = (IRunCallback)mb;
        }
        // Registers the user with the relay (mode None), so friends see this one online.
        RangerNetwork.Connect();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Update()
    {
        if (!RangerHandle.isInBattleScene || RangerNetwork.player == null || RangerNetwork.OffLine)
            return;
        // Destroys held while outside the battle scene are resolved now. Any that still find no
        // view are dropped when the list is cleared.
        if (pendingDestroys.Count > 0)
        {
            foreach (var item in pendingDestroys)
            {
                RangerView view = FindView(item.Key, item.Value);
                if (view != null)
                    RangerHandle.RangerDestroy(view);
            }
            pendingDestroys.Clear();
        }
        // Example with serializeInterval 0.1 at 60 frames per second: after a send the timer is
        // 0.1 and drops about 0.0167 per frame, so the next send comes about six frames later.
        // While disconnected the timer stays at or below zero, so sending resumes on the first
        // connected frame.
        serializeTimer -= Time.deltaTime;
        if (serializeTimer > 0 || !Connected())
            return;
        serializeTimer = serializeInterval;
        foreach (RangerView view in RangerNetwork.player.views.ToArray())
        {
            // Destroyed or inactive views are skipped.
            if (view == null || !view.gameObject.activeInHierarchy)
                continue;
            SendState(view);
        }
    }

    #region connection

    public bool Connected()
    {
        return proxy.Connected;
    }

    public void Connect()
    {
        // Uses the static port and GlobalManager.serverIP. The three proxy callbacks are assigned
        // before Open.
        proxy.Initialize(GlobalManager.serverIP, port);
        proxy.OnConnect = OnServerConnect;
        proxy.OnError = OnServerError;
        proxy.OnDisconnect = OnServerDisconnect;
        proxy.Open();
    }

    public void DisConnect()
    {
        proxy.Close();
    }

    public int GetPing()
    {
        return proxy.rtt;
    }

    private void OnServerConnect()
    {
        // The relay knows this connection by the user id from here on.
        SendUserRegistration();
        // UDP is activated only after registration is sent, and only when useUdp is set.
        if (useUdp)
            proxy.ActivateUdp();
        callback.OnConnect();
    }

    private void OnServerError()
    {
        callback.OnError();
    }

    private void OnServerDisconnect()
    {
        Debug.Log("relay connection lost");
    }

    #endregion

    #region send

    private void Send(NetPacket pack)
    {
        proxy.Send(pack);
    }

    public void SendUserRegistration()
    {
        // Writes the user id, then the player name.
        NetPacket pack = NetPacket.Create(UserMessage.Registration, false);
        pack.Push(RangerNetwork.userID);
        pack.Push(RangerNetwork.playerName);
        Send(pack);
    }

    public void SendQueueMelee(short rank)
    {
        // Solo queues send a party count of 0.
        SendQueue(QueueMode.Melee, rank, null);
    }

    public void SendQueueTeam(short rank)
    {
        SendQueue(QueueMode.Team, rank, null);
    }

    public void SendQueueRoyale(short rank)
    {
        SendQueue(QueueMode.Royale, rank, null);
    }

    /// <summary>
    /// Queues the party (the given players, who land in the same room) in the party room's mode.
    /// </summary>
    public void StartTeamQueueUp(List<RangerPlayer> players)
    {
        // The mode comes from the room's custom property when in a room, otherwise from
        // GlobalManager.MatchBattleModeCategory. Royale and Team map to their queues; every other
        // mode, None and Defense included, queues as Melee. The user's Rank is cast to short.
        ModeCategory mode = RangerNetwork.room != null ? RangerNetwork.room.GetCustomModeCategory() : GlobalManager.MatchBattleModeCategory;
        SendQueue(mode == ModeCategory.Royale ? QueueMode.Royale : mode == ModeCategory.Team ? QueueMode.Team : QueueMode.Melee, (short)GlobalManager.getUserData().Rank, players);
    }

    private void SendQueue(QueueMode mode, short rank, List<RangerPlayer> party)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Queue, false);
        // Layout: [i16 queue mode][i16 rank][i16 id count][ids]. The sender's own id and null
        // entries are left out. Example: a party of self, B and C gives count 2 followed by B and
        // C.
        pack.Push((short)mode);
        pack.Push(rank);
        List<string> ids = new List<string>();
        if (party != null)
        {
            foreach (RangerPlayer p in party)
            {
                if (p != null && p.ID != RangerNetwork.userID)
                    ids.Add(p.ID);
            }
        }
        pack.Push((short)ids.Count);
        foreach (string id in ids)
            pack.Push(id);
        Send(pack);
    }

    public void SendLeaveQueue()
    {
        Send(NetPacket.Create(UserMessage.LeaveQueue, false));
    }

    public void SendCreateRoom(short playerCount)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CreateRoom, false);
        pack.Push(playerCount);
        Send(pack);
    }

    public void SendJoinRoom(int roomID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.JoinRoom, false);
        pack.Push(roomID);
        Send(pack);
    }

    public void SendLeaveRoom()
    {
        // Queued instantiate, RPC and destroy events of the room being left are dropped before the
        // leave is sent.
        ClearEvents();
        Send(NetPacket.Create(UserMessage.LeaveRoom, false));
    }

    public void SendSwitchMaster()
    {
        Send(NetPacket.Create(UserMessage.SwitchMaster, false));
    }

    public void SendRoomToBattle()
    {
        Send(NetPacket.Create(UserMessage.RoomToBattle, false));
    }

    public void SendOpCustomCampChange(RangerPlayer player)
    {
        NetPacket pack = NetPacket.Create(UserMessage.CampChange, false);
        // Only the camp is written, as i16, with no user id.
        pack.Push((short)player.Camp);
        Send(pack);
    }

    public void SendOpCustomProperties(PropertiesChangedTarget target, Hashtable properties)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Properties, false);
        // Layout: [i16 target], then the table as PushTable writes it.
        pack.Push((short)target);
        PushTable(pack, properties);
        Send(pack);
    }

    public void SendOpCustomInstantiate(string objName, Vector3 position, ViewCategory viewCategory)
    {
        // Layout: [name][x][y][z][i16 view category]. OnMsgInstantiate reads an owner id in front
        // of the same fields.
        NetPacket pack = NetPacket.Create(UserMessage.Instantiate, false);
        pack.Push(objName);
        pack.Push(position.x);
        pack.Push(position.y);
        pack.Push(position.z);
        pack.Push((short)viewCategory);
        Send(pack);
    }

    public void SendOpCustomDestory(RangerView view)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Destroy, false);
        // The view is named by owner id and view id, the same pair FindView resolves on receipt.
        pack.Push(view.UserID);
        pack.Push(view.ID);
        Send(pack);
    }

    public void SendOpCustomRpc(RangerView view, string method, CustomTarget target, object[] param)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Rpc, false);
        pack.Push(view.UserID);
        pack.Push(view.ID);
        pack.Push(method);
        pack.Push((short)target);
        // The whole parameter array is serialised as one value by ToBytes; a null array is pushed
        // as null.
        pack.Push(ToBytes(param));
        Send(pack);
    }

    public void SendOpCustomGlobalRpc(string method, CustomTarget target, object[] param)
    {
        // Same layout as SendOpCustomRpc, without owner or view id.
        NetPacket pack = NetPacket.Create(UserMessage.GlobalRpc, false);
        pack.Push(method);
        pack.Push((short)target);
        pack.Push(ToBytes(param));
        Send(pack);
    }

    public void SendAskFriendListState(List<RangerFriend> friendList)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Friend, false);
        // Layout: [i16 AskState][i16 count][ids]. The answer updates RangerHandle's friends in
        // OnMsgFriend.
        pack.Push((short)FriendOp.AskState);
        pack.Push((short)friendList.Count);
        foreach (RangerFriend friend in friendList)
            pack.Push(friend.ID);
        Send(pack);
    }

    public void SendPlayerInteractMatchInvite(string userID, int roomID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Friend, false);
        // Layout: [i16 MatchInvite][target user id][i32 room id]. The invited side receives a name
        // and the room id in OnMsgFriend.
        pack.Push((short)FriendOp.MatchInvite);
        pack.Push(userID);
        pack.Push(roomID);
        Send(pack);
    }

    public void SendPlayerInteractFriendMessageNotify(string userID)
    {
        NetPacket pack = NetPacket.Create(UserMessage.Friend, false);
        // Layout: [i16 MessageNotify][target user id].
        pack.Push((short)FriendOp.MessageNotify);
        pack.Push(userID);
        Send(pack);
    }

    /// <summary>
    /// [owner][view id][u16 mask of the observers that send] then each such observer's state.
    /// </summary>
    private void SendState(RangerView view)
    {
        // Bit i of the mask stands for the i-th RangerMonoBehaviour in GetComponents order, and
        // only the first 16 can send. Example: observers 0 and 2 want to send, so the mask is 1 |
        // 4 = 5. The receiver maps bits back by the same index, so component order must match on
        // every client.
        RangerMonoBehaviour[] observers = view.GetComponents<RangerMonoBehaviour>();
        int mask = 0;
        for (int i = 0; i < observers.Length && i < 16; i++)
        {
            if (observers[i].IsSendSerialize())
                mask |= 1 << i;
        }
        // No observer wants to send, so no packet is created.
        if (mask == 0)
            return;
        NetPacket pack = NetPacket.Create(UserMessage.State, true);
        pack.Push(view.UserID);
        pack.Push(view.ID);
        pack.Push((ushort)mask);
        // Kept for comparison with Finish after the observers have pushed.
        int start = pack.Finish();
        for (int i = 0; i < observers.Length && i < 16; i++)
        {
            if ((mask & (1 << i)) != 0)
                observers[i].OnRangerSerializePush(pack);
        }
        // Observers that write nothing (the default) send nothing.
        if (pack.Finish() == start)
            pack.Release();
        else
            Send(pack);
    }

    #endregion

    #region receive

    private void OnMsgLeaveQueue(BinaryReader br)
    {
        // The message body is not read.
        callback.OnLeaveQueue();
    }

    private void OnMsgJoinRoomError(BinaryReader br)
    {
        // The code is logged and passed on; room state is left untouched.
        ErrorCode error = (ErrorCode)br.ReadInt16();
        Debug.Log("relay: join refused, " + error);
        callback.OnJoinRoomError(error);
    }

    private void OnMsgJoinRoom(BinaryReader br)
    {
        // Reads, in order: i32 room id, master id, i16 player count, each player record with its
        // properties, then the room properties.
        RangerRoom room = new RangerRoom();
        room.ID = br.ReadInt32();
        room.playerList = new List<RangerPlayer>();
        string master = br.ReadUnicodeLengthString(64);
        int count = br.ReadInt16();
        for (int i = 0; i < count; i++)
            room.playerList.Add(ReadPlayer(br));
        room.SetMessageCustomProperities(ReadTable(br));

        // Drops events queued for an earlier room and marks the scene as not battle, so
        // instantiate and RPC messages from now on wait in RangerHandle's queues.
        ClearEvents();
        RangerHandle.isInBattleScene = false;
        RangerNetwork.room = room;
        RangerNetwork.masterClientID = master;
        RangerNetwork.player = RangerHandle.GetPlayer(RangerNetwork.userID);
        Debug.Log("relay: in room " + room.ID + ", master " + master + ", " + count + " players");
        // If the player list lacks this user id, the player stays null and SetRank and
        // SetHeadImage are skipped.
        if (RangerNetwork.player != null)
        {
            RangerNetwork.player.SetRank();
            RangerNetwork.player.SetHeadImage();
        }
        // Both join callbacks fire on every join.
        callback.OnJoinCustomRoom();
        callback.OnJoinMatchCustomRoom();
        // Room properties are reported only when the room arrived with at least one.
        if (room.CustomProperties.Count > 0)
            callback.OnPropertiesChange(PropertiesChangedTarget.Room);
    }

    private void OnMsgPlayerJoined(BinaryReader br)
    {
        RangerPlayer player = ReadPlayer(br);
        if (RangerNetwork.room == null)
            return;
        // A player already listed under the same id is replaced, so a rejoin never leaves two
        // entries. OnCampChanged is raised as well as the join callback.
        RangerNetwork.room.playerList.RemoveAll(p => p.ID == player.ID);
        RangerNetwork.room.playerList.Add(player);
        Debug.Log("relay: " + player.ID + " joined");
        callback.OnCampChanged(player.ID);
        callback.OnNewPlayerJoinMatchCustomRoom(player.ID);
    }

    private void OnMsgLeaveRoom(BinaryReader br)
    {
        string userID = br.ReadUnicodeLengthString(64);
        string master = br.ReadUnicodeLengthString(64);
        if (RangerNetwork.room == null)
            return;
        RangerHandle.RemovePlayer(userID);
        // Compared before masterClientID is overwritten, so OnMasterSwitch fires only when the
        // message names a different master.
        bool switched = master != RangerNetwork.masterClientID;
        RangerNetwork.masterClientID = master;
        Debug.Log("relay: " + userID + " left, master " + master);
        callback.OnLevelRoom(userID);
        if (switched)
            callback.OnMasterSwitch();
    }

    private void OnMsgSwitchMaster(BinaryReader br)
    {
        // The master id is read even when there is no room, and the message is then ignored.
        string master = br.ReadUnicodeLengthString(64);
        if (RangerNetwork.room == null)
            return;
        RangerNetwork.masterClientID = master;
        callback.OnMasterSwitch();
    }

    private void OnMsgRoomToBattle(BinaryReader br)
    {
        QueueMode queueMode = (QueueMode)br.ReadInt16();
        if (RangerNetwork.room == null)
            return;
        // Mode choice, in order: the queue mode if it is Melee, Team or Royale; else the room's
        // custom mode; else, while in MatchCustom, MatchBattleModeCategory. Anything that is still
        // not Team or Royale becomes Melee. Example: an unmatched queue mode with room mode
        // Defense gives Melee. The loaded scene is named after the result.
        ModeCategory mode = ModeCategory.None;
        if (queueMode == QueueMode.Melee) mode = ModeCategory.Melee;
        if (queueMode == QueueMode.Team) mode = ModeCategory.Team;
        if (queueMode == QueueMode.Royale) mode = ModeCategory.Royale;
        if (mode == ModeCategory.None)
            mode = RangerNetwork.room.GetCustomModeCategory();
        if (mode == ModeCategory.None && GlobalManager.modeCategory == ModeCategory.MatchCustom)
            mode = GlobalManager.MatchBattleModeCategory;
        if (mode != ModeCategory.Team && mode != ModeCategory.Royale)
            mode = ModeCategory.Melee;
        // The battle controllers read the mode they are played in.
        GlobalManager.modeCategory = mode;
        Debug.Log("relay: battle " + mode);
        // Events queued before the scene change are dropped. With isInBattleScene false, later
        // messages are queued rather than applied.
        ClearEvents();
        RangerHandle.isInBattleScene = false;
        GlobalManager.loadSceneLoading(mode.ToString());
    }

    private void OnMsgCampChange(BinaryReader br)
    {
        string userID = br.ReadUnicodeLengthString(64);
        // The camp is read even for an unknown user id.
        Camp camp = (Camp)br.ReadInt16();
        RangerPlayer player = RangerHandle.GetPlayer(userID);
        if (player == null)
            return;
        player.Camp = camp;
        callback.OnCampChanged(userID);
    }

    private void OnMsgProperties(BinaryReader br)
    {
        PropertiesChangedTarget target = (PropertiesChangedTarget)br.ReadInt16();
        // The user id is read for both targets but used only for player properties.
        string userID = br.ReadUnicodeLengthString(64);
        Hashtable properties = ReadTable(br);
        if (target == PropertiesChangedTarget.Room)
        {
            RangerHandle.SetMessageRoomProperties(properties);
            callback.OnPropertiesChange(target);
        }
        else
        {
            RangerHandle.SetMessagePlayerProperties(properties, RangerHandle.GetPlayer(userID));
            callback.OnPlayerPropertiesChange(userID);
        }
    }

    private void OnMsgInstantiate(BinaryReader br)
    {
        InstantiateEvent ins = new InstantiateEvent();
        ins.UserID = br.ReadUnicodeLengthString(64);
        ins.ObjectName = br.ReadUnicodeLengthString(256);
        ins.Position = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
        ins.ViewCategory = (ViewCategory)br.ReadInt16();
        // Outside the battle scene the event waits in RangerHandle.instantiateQueue.
        if (RangerHandle.isInBattleScene)
            RangerHandle.Instantiate(ins);
        else
            RangerHandle.instantiateQueue.Add(ins);
    }

    private void OnMsgDestroy(BinaryReader br)
    {
        string userID = br.ReadUnicodeLengthString(64);
        int viewID = br.ReadInt32();
        if (!RangerHandle.isInBattleScene)
        {
            // Held in pendingDestroys and applied by Update once in battle; unlike instantiates
            // and RPCs, these are kept here, not in RangerHandle.
            pendingDestroys.Add(new KeyValuePair<string, int>(userID, viewID));
            return;
        }
        RangerView view = FindView(userID, viewID);
        if (view != null)
            RangerHandle.RangerDestroy(view);
    }

    private void OnMsgRpc(BinaryReader br)
    {
        RPCEventModel rpc = new RPCEventModel();
        rpc.UserID = br.ReadUnicodeLengthString(64);
        rpc.ViewID = br.ReadInt32();
        rpc.Method = br.ReadUnicodeLengthString(256);
        // ReadInt32 is evaluated first as the argument, giving the length prefix. A length of 0
        // gives null parameters.
        rpc.MethodParam = FromBytes(br.ReadBytes(br.ReadInt32()));
        if (RangerHandle.isInBattleScene)
            RangerHandle.RPCHandle(rpc);
        else
            RangerHandle.rpcEventModelQueue.Add(rpc);
    }

    private void OnMsgGlobalRpc(BinaryReader br)
    {
        GlobalRPCEventModel rpc = new GlobalRPCEventModel();
        rpc.Method = br.ReadUnicodeLengthString(256);
        rpc.MethodParam = FromBytes(br.ReadBytes(br.ReadInt32()));
        // The NetManager's own GlobalRPCCallBack outlives scene loads, so a queued call finds it.
        rpc.mono = GetComponent<GlobalRPCCallBack>();
        // Falls back to any GlobalRPCCallBack in the scene when the NetManager has none.
        if (rpc.mono == null)
            rpc.mono = FindObjectOfType<GlobalRPCCallBack>();
        if (RangerHandle.isInBattleScene)
            RangerHandle.GlobalRPCHandle(rpc);
        else
            RangerHandle.globalRpcEventModelQueue.Add(rpc);
    }

    private void OnMsgState(BinaryReader br)
    {
        string userID = br.ReadUnicodeLengthString(64);
        int viewID = br.ReadInt32();
        int mask = br.ReadUInt16();
        // The header is always read, but observer bodies are applied only in battle. Own views are
        // skipped, so this client's state is never overwritten by an echo.
        if (!RangerHandle.isInBattleScene)
            return;
        RangerView view = FindView(userID, viewID);
        if (view == null || view.isMine)
            return;
        // Flagged observers read their own bytes in index order, mirroring SendState. A mismatch
        // in component order or count misreads every later field.
        RangerMonoBehaviour[] observers = view.GetComponents<RangerMonoBehaviour>();
        for (int i = 0; i < observers.Length && i < 16; i++)
        {
            if ((mask & (1 << i)) != 0)
                observers[i].OnRangerSerializeRead(br);
        }
    }

    private void OnMsgFriend(BinaryReader br)
    {
        FriendOp op = (FriendOp)br.ReadInt16();
        if (op == FriendOp.AskState)
        {
            // Reads id and status pairs. A status for an id not in RangerHandle's friends is read
            // and discarded, so the pairs stay aligned.
            int count = br.ReadInt16();
            for (int i = 0; i < count; i++)
            {
                RangerFriend friend = RangerHandle.GetFriend(br.ReadUnicodeLengthString(64));
                FriendStaus status = (FriendStaus)br.ReadInt16();
                if (friend != null)
                    friend.FriendStaus = status;
            }
            callback.OnAskFriendListState();
        }
        else if (op == FriendOp.MatchInvite)
        {
            // The inviter's name is read with a limit of 16 and the room id as i32; both reach the
            // callback in one object array.
            string name = br.ReadUnicodeLengthString(16);
            int roomID = br.ReadInt32();
            Debug.Log("relay: " + name + " invites to room " + roomID);
            callback.OnReceiveMatchInvite(new object[] { name, roomID });
        }
        else if (op == FriendOp.MessageNotify)
        {
            Debug.Log("relay: friend request notice");
            callback.OnReceiveFriendMessageNotify();
        }
    }

    #endregion

    /// <summary>
    /// Called on join, leave and battle start; it empties RangerHandle's instantiate and RPC queues
    /// and the local pendingDestroys.
    /// </summary>
    private void ClearEvents()
    {
        RangerHandle.instantiateQueue.Clear();
        RangerHandle.rpcEventModelQueue.Clear();
        RangerHandle.globalRpcEventModelQueue.Clear();
        pendingDestroys.Clear();
    }

    /// <summary>
    /// A view of the owner, the root of an instantiated object or one of its children.
    /// </summary>
    private RangerView FindView(string userID, int viewID)
    {
        // Tries the direct lookup first. Otherwise it searches the owner's root views and their
        // children, inactive ones included, and returns the first view with the id. Returns null
        // when nothing matches, including an unknown owner.
        RangerView view = RangerHandle.GetView(userID, viewID);
        if (view != null)
            return view;
        RangerPlayer player = RangerHandle.GetPlayer(userID);
        if (player == null)
            return null;
        foreach (RangerView root in player.views)
        {
            if (root == null)
                continue;
            foreach (RangerView child in root.GetComponentsInChildren<RangerView>(true))
            {
                if (child.ID == viewID)
                    return child;
            }
        }
        return null;
    }

    /// <summary>
    /// The player record (RangerPlayer.Read) followed by the player's properties.
    /// </summary>
    private RangerPlayer ReadPlayer(BinaryReader br)
    {
        RangerPlayer player = new RangerPlayer();
        player.Read(br);
        player.SetMessageCustomProperities(ReadTable(br));
        return player;
    }

    /// <summary>
    /// Properties: [i16 count] then [key][i32 length][value], each value on its own so that the
    /// relay can keep the latest one per key; length 0 is null (removes the key).
    /// </summary>
    private static void PushTable(NetPacket pack, Hashtable table)
    {
        // Keys must be strings, since another key type fails the cast. Values go through ToBytes,
        // so a null value becomes a null array.
        pack.Push((short)table.Count);
        foreach (DictionaryEntry entry in table)
        {
            pack.Push((string)entry.Key);
            pack.Push(ToBytes(entry.Value));
        }
    }

    private static Hashtable ReadTable(BinaryReader br)
    {
        Hashtable table = new Hashtable();
        int count = br.ReadInt16();
        for (int i = 0; i < count; i++)
        {
            string key = br.ReadUnicodeLengthString(256);
            // A key repeated in one message keeps the later value, since assignment overwrites.
            table[key] = FromBytes(br.ReadBytes(br.ReadInt32()));
        }
        return table;
    }

    /// <summary>
    /// Values keep their exact .NET types (an int stays Int32, an enum its enum).
    /// </summary>
    private static byte[] ToBytes(object value)
    {
        // Null passes through as a null array, which the packet carries as length 0.
        if (value == null)
            return null;
        MemoryStream ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, value);
        return ms.ToArray();
    }

    private static object FromBytes(byte[] data)
    {
        // Zero bytes mean null; anything else is deserialised as BinaryFormatter wrote it.
        if (data.Length == 0)
            return null;
        return new BinaryFormatter().Deserialize(new MemoryStream(data));
    }
}
