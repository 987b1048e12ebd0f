using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online play between two clients: this test's world (a new WeChat user) and a second program
// started as the README says (its own device id and save folder) and fed input lines.
public class OnlineTests
{
    // Steps this world in real time until done (the other side runs at its own pace).
    public static bool Wait(Func<bool> done, int ms = 15000) { return World.Wait(done, ms); }

    public static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 6); }

    // A new WeChat user: login, name, out of the first tutorial into Main, connected to the relay.
    public static MainUIController NewUser(string name)
    {
        World.Begin();
        SystemInfo.deviceUniqueIdentifier = "dev-" + name;
        World.Load("Splash");
        SplashUIController splash = World.Find<SplashUIController>();
        splash.onWxLogin();
        Assert.True(Wait(() => splash.setNamePanel.activeSelf));
        splash.inputField.text = name;
        splash.onSetNameOk();
        Assert.True(Wait(() => World.SceneName == "Training"));
        Engine.Step();
        World.Find<TrainingUIController>().CancelButtonClick();
        Assert.True(Wait(() => World.SceneName == "Main" && RangerNetwork.Connected));
        return World.Find<MainUIController>();
    }

    // What the relay tells a friend about this device (FriendStaus).
    public static short Status(string device)
    {
        using (var peer = new ProtocolTests.Peer(Unique("probe")))
        {
            peer.Send(M.Friend, w => { w.Write((short)0); w.Write((short)1); ProtocolTests.Peer.Put(w, device); });
            BinaryReader br = peer.Next(M.Friend);
            br.ReadInt16(); br.ReadInt16(); ProtocolTests.Str(br);
            return br.ReadInt16();
        }
    }

    public static string Text(string id) { return GameData.getText(id); }

    // The confirm box's text (TipsUtils), then its OK.
    public static string Confirm()
    {
        GameObject box = GameObject.Find("ConfirmPanel");
        string text = box.transform.Find("Text").GetComponent<Text>().text;
        box.transform.Find("OkButton").GetComponent<Button>().onClick.Invoke();
        UnityEngine.Object.Destroy(box);
        return text;
    }

    // The second client: Program.exe under Mono with its own device id and save folder.
    public class Other : IDisposable
    {
        readonly Process p;
        readonly List<string> log = new List<string>();
        int marks;
        public readonly string Name, Device;

        public Other(string name)
        {
            Name = name;
            Device = "dev-" + name;
            string dir = Path.GetDirectoryName(new Uri(typeof(MainUIController).Assembly.CodeBase).LocalPath);
            var psi = new ProcessStartInfo("mono", "Program.exe")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            psi.EnvironmentVariables["TANK_API_PORT"] = World.HttpPort.ToString();
            psi.EnvironmentVariables["TANK_RELAY_PORT"] = World.RelayPort.ToString();
            psi.EnvironmentVariables["TANK_DEVICE_ID"] = Device;
            psi.EnvironmentVariables["TANK_DATA"] = Path.Combine(Path.GetTempPath(), "tank-" + Device);
            p = Process.Start(psi);
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            try
            {
                Do("loginPanel ?");
                Do("UI onWxLogin");
                Do("setNamePanel ?");
                Do("inputField set_text " + name);
                Do("UI onSetNameOk");
                Do("UI CancelButtonClick");
                Assert.True(Saw("enterGame"));
                Assert.True(Wait(() => Status(Device) == (short)FriendStaus.Idle));
            }
            catch (Exception) { Dispose(); throw; }
        }

        public bool Saw(string text, int ms = 15000) { return Wait(() => Count(text) > 0, ms); }

        public int Count(string text) { lock (log) return log.Count(l => l.Contains(text)); }

        void Say(string line) { p.StandardInput.WriteLine(line); p.StandardInput.Flush(); }

        // Sends the line until its object and method are there: the start answers a line to a
        // missing object "no object", to a missing method "has no receiver"; a marker line after it
        // tells when it has been read; a method that threw (not started yet) is tried again.
        // "Object ?" only waits for the object.
        public void Do(string line)
        {
            string[] w = line.Split(' ');
            string miss1 = "no object " + w[0], miss2 = w[1] == "?" ? "\n" : "SendMessage " + w[1] + " has no receiver", miss3 = "." + w[1] + " (";
            Func<int> misses = () => Count(miss1) + Count(miss2) + Count(miss3);
            for (int i = 0; i < 100; i++)
            {
                int before = misses(), n = ++marks;
                Say(line);
                Say("mark" + n + ". -");
                Assert.True(Saw("no object mark" + n + "."));
                if (misses() == before) return;
                Wait(() => false, 200);
            }
            throw new Exception("never came: " + line);
        }

        public void Dispose()
        {
            try { p.StandardInput.Close(); if (!p.WaitForExit(3000)) p.Kill(); } catch (Exception) { }
        }
    }

    // The transport connects (NetWorkSend's own start registers the user), reconnects when
    // the app comes back, and opens the UDP channel whose pings are echoed.
    [Fact]
    public void Transport_RegistersReconnectsAndPingsOverUdp()
    {
        NewUser(Unique("T"));
        {
            Func<short> status = () => Status(RangerNetwork.userID);
            Assert.Equal((short)FriendStaus.Idle, status());
            ServerProxyManager proxy = NetWorkSend.Instance.GetComponent<ServerProxyManager>();
            NetWorkSend.Instance.useUdp = true;
            RangerNetwork.DisConnect();
            Assert.True(Wait(() => status() == (short)FriendStaus.Offline));
            Engine.ApplicationPause(true);
            Engine.ApplicationPause(false);
            Assert.True(Wait(() => RangerNetwork.Connected && proxy.udpActivated && proxy.udpMsgCount > 0));
            Assert.Equal((short)FriendStaus.Idle, status());
            // the UDP threads end before the process does (mono crashes on a thread blocked in Poll at exit)
            RangerNetwork.DisConnect();
            Wait(() => false, 300);
        }
    }

    // Custom rooms: a wrong id's error; create (the id shown), the other joins by it on the blue side and
    // goes red; the host picks Team; the host leaves (the other becomes host and picks Royale), rejoins
    // and sees Royale, the new host starts.
    [Fact]
    public void CustomRoom_CreateJoinSidesModeLeaveAndStart()
    {
        MainUIController main = NewUser(Unique("A"));
        using (var b = new Other(Unique("B")))
        {
            main.CustomButtonClick();
            Engine.Step();
            CustomSelectPanel select = World.Find<CustomSelectPanel>();
            select.JoinRoomButtonClick();
            Engine.Step();
            JoinRoomPanel join = World.Find<JoinRoomPanel>();
            join.inputRoomID.text = "99999";
            join.JoinButtonClick();
            Assert.True(Wait(() => GameObject.Find("ConfirmPanel") != null));
            Assert.Equal(Text("124"), Confirm());

            main.CustomButtonClick();
            Engine.Step();
            select.CreateRoomButtonClick();
            CustomRoom room = World.Find<CustomRoom>();
            Assert.True(Wait(() => room.txtRoomID.text != ""));
            Assert.True(room.startButton.activeSelf);
            string id = room.txtRoomID.text;
            b.Do("UI CustomButtonClick");
            b.Do("customSelectPanel JoinRoomButtonClick");
            b.Do("inputRoomID set_text " + id);
            b.Do("joinRoomPanel JoinButtonClick");
            Assert.True(Wait(() => room.blueContent.transform.childCount == 1 && room.redContent.transform.childCount == 1), "rows " + room.redContent.transform.childCount + "/" + room.blueContent.transform.childCount);
            Assert.True(b.Saw("relay: in room " + id));
            b.Do("customRoomPanel RedPanelClick");
            Assert.True(Wait(() => room.redContent.transform.childCount == 2 && room.blueContent.transform.childCount == 0), "rows2 " + room.redContent.transform.childCount + "/" + room.blueContent.transform.childCount);
            room.toggleTeam.isOn = true;
            Assert.True(b.Saw("SetProperties room!"));

            room.CloseButtonClick();
            Assert.True(b.Saw("left, master " + b.Device));
            b.Do("customRoomPanel SetCustomBateleMode Royale");
            main.CustomButtonClick();
            Engine.Step();
            select.JoinRoomButtonClick();
            Engine.Step();
            join.inputRoomID.text = id;
            join.JoinButtonClick();
            Assert.True(Wait(() => RangerNetwork.room != null && RangerNetwork.room.PlayerCount == 2));
            Assert.Equal(b.Device, RangerNetwork.masterClientID);
            Assert.False(room.startButton.activeSelf);
            Assert.True(Wait(() => room.toggleRoyale.isOn && !room.toggleTeam.isOn));   // the joiner's panel shows the room's mode
            b.Do("customRoomPanel StartBattle");
            Assert.True(Wait(() => World.SceneName == "Royale"));
            Assert.True(b.Saw("relay: battle Royale"));
        }
    }

    static T Shown<T>() where T : Component { T t = null; Assert.True(Wait(() => (t = World.Find<T>()) != null, 5000), typeof(T).Name); Engine.Step(); return t; }

    // Friends: the other finds this user and asks; the live notice fills the badge; refused, asked
    // again, accepted; both friends online in the list; gold given both ways, one gift taken here;
    // the other gone shows offline.
    [Fact]
    public void Friends_SearchRequestRefuseAcceptGiftAndStatus()
    {
        string me = Unique("A");
        MainUIController main = NewUser(me);
        using (var b = new Other(Unique("B")))
        {
            b.Do("UI ShowFriendPanel");
            b.Do("friendPanel AddButtonClick");
            b.Do("searchText set_text " + me);
            b.Do("friendAddPanel onSearch");
            b.Do("FriendAddPanelItem(Clone) sendFriendRequest");
            Assert.True(Wait(() => main.newFriendRequestCountText.text == "1"));

            main.ShowFriendPanel();
            FriendPanel panel = Shown<FriendPanel>();
            Assert.Equal("1", panel.messageCount.text);
            panel.MsgButonClick();
            Shown<FriendMsgPanelItem>().onRufse();
            World.Find<FriendMsgPanel>().HidePanel();
            Engine.Step();
            Assert.Empty(RangerNetwork.FriendList);
            Assert.False(panel.messageCount.transform.parent.gameObject.activeSelf);

            b.Do("friendAddPanel onSearch");
            b.Do("FriendAddPanelItem(Clone) sendFriendRequest");
            Assert.True(Wait(() => main.newFriendRequestCountText.text == "1"));
            panel.MsgButonClick();
            Shown<FriendMsgPanelItem>().onAccept();
            World.Find<FriendMsgPanel>().HidePanel();
            FriendPanelItem row = Shown<FriendPanelItem>();
            Assert.True(Wait(() => row.txtStatus.text.Contains("空闲")));
            Assert.Equal(b.Name, row.txtName.text);

            row.GiveGold();
            Assert.False(row.giveGoldButton.gameObject.activeSelf);
            b.Do("friendPanel MsgButonClick");
            b.Do("FriendsMsgGoldItem(Clone) TakeGold");
            b.Do("friendPanel HidePanel");
            b.Do("UI ShowFriendPanel");
            b.Do("FriendPanelItem(Clone) GiveGold");
            int gold = GlobalManager.getUserData().Gold;
            panel.MsgButonClick();
            FriendsMsgGoldItem gift = Shown<FriendsMsgGoldItem>();
            Assert.Equal(100, gift.gold);
            gift.TakeGold();
            Assert.Equal(gold + 100, GlobalManager.getUserData().Gold);
            World.Find<FriendMsgPanel>().HidePanel();
            Engine.Step();
            Assert.Null(World.Find<FriendsMsgGoldItem>());

            b.Dispose();
            panel.HidePanel();
            main.ShowFriendPanel();
            Assert.True(Wait(() => World.Find<FriendPanelItem>() != null && World.Find<FriendPanelItem>().txtStatus.text.Contains("离线")));
        }
    }

    // The other asks, this user accepts (the friends test's path).
    static void MakeFriends(Other b, string me)
    {
        b.Do("UI ShowFriendPanel");
        b.Do("friendPanel AddButtonClick");
        b.Do("searchText set_text " + me);
        b.Do("friendAddPanel onSearch");
        b.Do("FriendAddPanelItem(Clone) sendFriendRequest");
        b.Do("friendPanel HidePanel");
        Assert.True(Wait(() => ApiManager.FriendRequestList().Data.Count == 1));
        ApiManager.ProcessFriendRequest(ApiManager.FriendRequestList().Data[0].ID, 1);
    }

    // A match with a friend: the host's party lobby (Team, then its pick Royale) invites the friend, who accepts and
    // joins; the host starts and both load the battle of the party's mode.
    [Fact]
    public void MatchWithFriend_InviteAcceptStart()
    {
        string me = Unique("A");
        MainUIController main = NewUser(me);
        using (var b = new Other(Unique("B")))
        {
            MakeFriends(b, me);
            main.startTeam();
            MatchBattlePanel lobby = Shown<MatchBattlePanel>();
            Assert.True(Wait(() => lobby.startButton.activeSelf && !lobby.loadingPanel.activeSelf));
            Assert.Equal(Text("03"), lobby.txtTitle.text);
            lobby.SetCustomBateleMode(ModeCategory.Royale);
            Assert.Equal(Text("139"), lobby.txtTitle.text);
            lobby.ShowMatchFriendPanel();
            MatchFriendPanel friends = Shown<MatchFriendPanel>();
            CustomRoomUserPanel friend = null;
            Assert.True(Wait(() => (friend = friends.contentPanel.GetComponentInChildren<CustomRoomUserPanel>()) != null && friend.txtNickName.text.Contains(FriendStaus.Idle.ToString())));
            friend.GetComponent<Button>().onClick.Invoke();
            Assert.True(b.Saw(me + " invites to room " + RangerNetwork.room.ID));
            b.Do("ConfirmPanel/OkButton OnPointerClick");
            Assert.True(Wait(() => lobby.content.transform.childCount == 2));
            GameServer.Relay.QueueWait = 0;
            try { lobby.StartBattle(); Assert.True(Wait(() => World.SceneName == "Royale")); }
            finally { GameServer.Relay.QueueWait = 5; }
            Assert.Equal(ModeCategory.Royale, GlobalManager.modeCategory);
            Assert.True(b.Saw("relay: battle Royale"));
            Assert.Equal(2, RangerNetwork.room.PlayerCount);
        }
    }

    // Half a second of this player's part: toward the other tank, firing when in range.
    static bool Fight(Tank other)
    {
        Tank me = Play.Me;
        if (Vector3.Distance(me.transform.position, other.transform.position) > me.AttackRange - 3) Play.Steer(other.transform.position);
        else { CnControls.CnInputManager.SetAxis("Horizontal", 0); CnControls.CnInputManager.SetAxis("Vertical", 0); if (me.CanFire()) Play.FireAt(other.transform.position); }
        Engine.RunFor(0.5f);
        return true;
    }

    static Tank TankOf(string device)
    {
        RangerPlayer p = RangerHandle.GetPlayer(device);
        return p != null && p.playerObject != null ? p.playerObject.GetComponent<Tank>() : null;
    }

    // Queued matches: both queue from their party lobbies (the lobby's mode button for Royale), load the
    // battle together and see each other's tank; in Melee this one steers and fires at the other's
    // tank until it falls; the other respawns, and its reset comes back here.
    [Fact]
    public void OnlineMatch_QueueMeleeTeamRoyaleAndPlayTogether()
    {
        NewUser(Unique("A"));
        int size = GameServer.Relay.QueueSize;
        GameServer.Relay.QueueSize = 2;
        try
        {
            using (var b = new Other(Unique("B")))
            {
                int battles = 0;
                foreach (ModeCategory mode in new[] { ModeCategory.Melee, ModeCategory.Team, ModeCategory.Royale })
                {
                    int lobbies = b.Count("master " + b.Device + ", 1 players");
                    b.Do(mode == ModeCategory.Team ? "UI startTeam" : "UI StartMelee");
                    Assert.True(Wait(() => b.Count("master " + b.Device + ", 1 players") > lobbies));
                    if (mode == ModeCategory.Royale) b.Do("matchBattlePanel SetCustomBateleMode Royale");
                    b.Do("matchBattlePanel StartBattle");
                    MainUIController m = World.Find<MainUIController>();
                    if (mode == ModeCategory.Team) m.startTeam(); else m.StartMelee();
                    MatchBattlePanel lobby = Shown<MatchBattlePanel>();
                    Assert.True(Wait(() => lobby.startButton.activeSelf));
                    if (mode == ModeCategory.Royale) lobby.SetCustomBateleMode(ModeCategory.Royale);
                    lobby.StartBattle();
                    Assert.True(Wait(() => World.SceneName == mode.ToString()));
                    Assert.Equal(mode, GlobalManager.modeCategory);
                    if (mode == ModeCategory.Royale)
                    {
                        Engine.RunFor(0.1f);
                        World.Find<RoyaleUIController>().ParachuteClick();
                        b.Do("UI ParachuteClick");
                    }
                    Assert.True(Wait(() => TankOf(b.Device) != null));
                    battles++;
                    Assert.True(Wait(() => b.Count("relay: battle " + mode) == 1 && b.Count("Instantiate Player object") >= 2 * battles));
                    if (mode == ModeCategory.Melee)
                    {
                        Tank other = TankOf(b.Device);
                        Assert.True(Wait(() => other.LifeBase > 0));
                        // the safe room keeps whoever stands in it from harm: this fight happens outside it
                        foreach (SafeRoom room in UnityEngine.Object.FindObjectsOfType<SafeRoom>()) room.transform.position += new Vector3(1000, 0, 0);
                        Engine.RunFor(0.1f);
                        Assert.False(other.IsProtection);
                        int life = other.Life;
                        Assert.True(Wait(() => Fight(other) && other.Life < life, 30000), "damage " + other.IsProtection + " " + Vector3.Distance(Play.Me.transform.position, other.transform.position) + " " + other.DodgeChance + " " + Play.Me.transform.position + other.transform.position);
                        Assert.True(Wait(() => Fight(other) && (other.IsDead || !other.gameObject.activeSelf), 120000), "dead");
                        Vector3 fell = other.transform.position;
                        b.Do("UI/resetPanel/ResetButton OnPointerClick");
                        Assert.True(Wait(() => other.gameObject.activeSelf && other.Life == other.LifeBase && Vector3.Distance(fell, other.transform.position) > 1), "reset");
                    }
                    if (mode == ModeCategory.Royale)
                    {
                        // the bombing at 40 s: only the host (the other) places the bomb zone
                        RoyaleController rc = (RoyaleController)Play.Cb;
                        Assert.False(RangerNetwork.IsMasterClient);
                        Assert.True(Wait(() => { rc.timeCache = 40; return rc.royaleState == RoyaleState.BombStart; }));
                        Assert.Null(GameObject.FindGameObjectWithTag("BombPlace"));
                        break;
                    }
                    GameObject.Find("UI").SendMessage("CancelButtonClick");
                    b.Do("UI CancelButtonClick");
                    Assert.True(Wait(() => World.SceneName == "Main"));
                }
            }
        }
        finally { GameServer.Relay.QueueSize = size; }
    }
}
