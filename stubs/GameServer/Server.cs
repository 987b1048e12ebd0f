// Stand-in for the game's HTTP API server (ApiManager's calls) on in-memory state; also starts the relay.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServer
{
    /// <summary>
    /// Each route is a POST of a JSON object to /Method, answered with {Result, ErrorMsg[, Data]}.
    /// Players are named by the Token given at login. Orders are unpaid until MarkOrderPaid.
    /// </summary>
    public class Server
    {
        public string GameVersion = "1.1";
        public string RedirectURL;
        public int AdvertisingPlatform = 2;
        const int GiftGold = 100, PageSize = 10;
        static readonly string[] TokenRoutes = { "SaveNickName", "SaveUserData", "FriendRequestList", "GetFriendList", "SearchUser",
            "NewFriendRequest", "ProcessFriendRequest", "SetMessageRead", "GiveGold" };

        class User
        {
            public int ID;
            public string Token, OpenId, Name;
            public JsonData Profile;
            public List<User> Friends = new List<User>();
            public Dictionary<string, string> GiftDay = new Dictionary<string, string>();
        }

        class Message
        {
            public string ID;
            public int Type, Gold;
            public User From, To;
            public bool Done;
        }

        readonly object gate = new object();
        readonly List<User> users = new List<User>();
        readonly List<Message> messages = new List<Message>();
        readonly HashSet<string> paidOrders = new HashSet<string>();
        readonly Dictionary<string, JsonData> board = new Dictionary<string, JsonData>();
        int nextId;
        HttpListener listener;

        public void Start(int httpPort, int relayPort)
        {
            if (RedirectURL == null) RedirectURL = "http://127.0.0.1:" + httpPort + "/";
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameServer HTTP" }.Start();
            new Relay().Start(IPAddress.Loopback, relayPort);
        }

        /// <summary>
        /// Marks an order paid (C# only, for tests): GetOrderResult then answers true for it.
        /// </summary>
        public void MarkOrderPaid(string cpOrderID)
        {
            lock (gate) paidOrders.Add(cpOrderID);
        }

        void Loop()
        {
            HttpListener l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { return; }
                JsonData reply;
                int status = 200;
                try
                {
                    string body;
                    using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                    JsonData req = JsonMapper.ToObject(string.IsNullOrEmpty(body) ? "{}" : body);
                    lock (gate) reply = Handle(ctx.Request.Url.AbsolutePath.Trim('/'), req);
                    if (reply == null) { status = 404; reply = Fail("no such method"); }
                }
                catch (Exception e)
                {
                    status = 500;
                    reply = Fail(e.Message);
                }
                try
                {
                    byte[] data = Encoding.UTF8.GetBytes(reply.ToJson());
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.ContentLength64 = data.Length;
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                    ctx.Response.Close();
                }
                catch (Exception) { }
            }
        }

        JsonData Handle(string method, JsonData q)
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            switch (method)
            {
                case "GetGameVersion":
                    {
                        JsonData r = Ok("");
                        r["GameVersion"] = GameVersion;
                        r["RedirectURL"] = RedirectURL;
                        r["ServerDate"] = today;
                        r["AdvertisingPlatform"] = AdvertisingPlatform;
                        return r;
                    }
                case "WxLoginForTest":
                    return Login(string.IsNullOrEmpty(S(q, "DeviceID")) ? null : "test-" + S(q, "DeviceID"));
                case "ChannelLogin":
                    return Login(string.IsNullOrEmpty(S(q, "Code")) ? null : S(q, "Channel") + "-" + S(q, "Code"));
                case "Create":
                case "Update":
                    {
                        string device = S(q, "DeviceID");
                        if (string.IsNullOrEmpty(device)) return Fail("no device");
                        if (method == "Create" || !board.ContainsKey(device)) board[device] = q;
                        else foreach (string k in new[] { "Level", "Rank", "ChickenCount", "Wave" }) board[device][k] = I(q, k);
                        return Ok("");
                    }
                case "GetOrderResult":
                    return paidOrders.Contains(S(q, "CpOrderID") ?? "") ? Ok("") : Fail("未支付");
            }

            if (Array.IndexOf(TokenRoutes, method) < 0) return null;
            User me = users.FirstOrDefault(u => u.Token == S(q, "Token") && u.Token != null);
            if (me == null) return Fail("未登录");
            switch (method)
            {
                case "SaveNickName":
                    {
                        string name = S(q, "Name");
                        if (string.IsNullOrEmpty(name) || users.Any(u => u != me && u.Name == name)) return Fail("昵称已存在");
                        me.Name = name;
                        return Ok("");
                    }
                case "SaveUserData":
                    {
                        JsonData p = q["User"];
                        if (p == null || !p.IsObject) return Fail("no profile");
                        me.Profile = p;
                        if (!string.IsNullOrEmpty(S(p, "Name"))) me.Name = S(p, "Name");
                        return Ok("");
                    }
                case "FriendRequestList":
                    {
                        JsonData list = List();
                        foreach (Message m in messages.Where(m => m.To == me && !m.Done))
                        {
                            JsonData d = new JsonData();
                            d["ID"] = m.ID;
                            d["Type"] = m.Type;
                            d["Name"] = m.From.Name ?? "";
                            d["HeadImgUrl"] = "";
                            d["Level"] = I(m.From.Profile, "Rank");
                            d["Gold"] = m.Gold;
                            list.Add(d);
                        }
                        return Ok("", list);
                    }
                case "GetFriendList":
                    {
                        JsonData list = List();
                        foreach (User f in me.Friends) list.Add(Brief(f));
                        return Ok("", list);
                    }
                case "SearchUser":
                    {
                        string key = S(q, "Key") ?? "";
                        List<User> found = users.Where(u => (u.Name != null && u.Name.Contains(key)) || u.OpenId == key).ToList();
                        int page = Math.Max(1, I(q, "Page"));
                        JsonData list = List();
                        foreach (User u in found.Skip((page - 1) * PageSize).Take(PageSize)) list.Add(Brief(u));
                        JsonData d = new JsonData();
                        d["recordCount"] = found.Count;
                        d["list"] = list;
                        return Ok("", d);
                    }
                case "NewFriendRequest":
                    {
                        User to = users.FirstOrDefault(u => u.OpenId == S(q, "OpenId"));
                        if (to == null || to == me) return Fail("没有这个玩家");
                        if (me.Friends.Contains(to)) return Fail("已经是好友");
                        if (!messages.Any(m => m.Type == 1 && m.From == me && m.To == to && !m.Done)) Add(1, me, to, 0);
                        return Ok("好友请求已发送");
                    }
                case "ProcessFriendRequest":
                    {
                        Message m = messages.FirstOrDefault(x => x.ID == S(q, "ID") && x.To == me && x.Type == 1 && !x.Done);
                        if (m == null) return Fail("没有这个请求");
                        m.Done = true;
                        if (I(q, "Status") == 1 && !me.Friends.Contains(m.From))
                        {
                            me.Friends.Add(m.From);
                            m.From.Friends.Add(me);
                        }
                        return Ok("");
                    }
                case "SetMessageRead":
                    {
                        Message m = messages.FirstOrDefault(x => x.ID == S(q, "ID") && x.To == me);
                        if (m == null) return Fail("没有这条消息");
                        m.Done = true;
                        return Ok("");
                    }
                case "GiveGold":
                    {
                        User to = me.Friends.FirstOrDefault(u => u.OpenId == S(q, "OpenId"));
                        if (to == null) return Fail("不是好友");
                        string day;
                        if (me.GiftDay.TryGetValue(to.OpenId, out day) && day == today) return Fail("今天已经赠送过了");
                        me.GiftDay[to.OpenId] = today;
                        Add(2, me, to, GiftGold);
                        return Ok("赠送成功");
                    }
            }
            return null;
        }

        // Finds or makes the account of openId; a new one gets a fresh profile with tank 2.
        JsonData Login(string openId)
        {
            if (openId == null) return Fail("no id");
            User u = users.FirstOrDefault(x => x.OpenId == openId);
            if (u == null)
            {
                u = new User { ID = ++nextId, OpenId = openId, Token = Guid.NewGuid().ToString("N") };
                u.Profile = JsonMapper.ToObject("{\"Level\":1,\"IsMusic\":1,\"IsSound\":1,\"Gold\":0,\"CurrencyGem\":0,"
                    + "\"Heros\":[{\"ID\":2,\"IsBattle\":true,\"IsUnLocked\":true,\"CurrentColorID\":1,\"Level\":1,\"SkillPoint\":0,\"SkillLevels\":[]}],"
                    + "\"Colors\":[],\"Decorations\":[],\"CompletedAchievements\":[],\"RewardedAchievements\":[],\"BeforeRunes\":[],"
                    + "\"Runes\":[[]],\"RunesAvaiable\":[],\"BoughtNotRepeatChargePoint\":[]}");
                users.Add(u);
            }
            JsonData p = u.Profile;
            p["ID"] = u.ID;
            p["Token"] = u.Token;
            p["OpenId"] = u.OpenId;
            p["Name"] = u.Name ?? "";
            p["WxNickName"] = "";
            p["HeadImgUrl"] = "";
            p["IsGuest"] = false;
            return Ok("", p);
        }

        void Add(int type, User from, User to, int gold)
        {
            messages.Add(new Message { ID = (++nextId).ToString(), Type = type, From = from, To = to, Gold = gold });
        }

        static JsonData Brief(User u)
        {
            JsonData d = new JsonData();
            d["OpenId"] = u.OpenId;
            d["DeviceID"] = S(u.Profile, "DeviceID") ?? "";
            d["Name"] = u.Name ?? "";
            d["HeadImgUrl"] = "";
            d["Level"] = I(u.Profile, "Rank");
            return d;
        }

        static JsonData List()
        {
            JsonData d = new JsonData();
            d.SetJsonType(JsonType.Array);
            return d;
        }

        static JsonData Ok(string msg, JsonData data = null)
        {
            JsonData d = new JsonData();
            d["Result"] = true;
            d["ErrorMsg"] = msg;
            if (data != null) d["Data"] = data;
            return d;
        }

        static JsonData Fail(string msg)
        {
            JsonData d = new JsonData();
            d["Result"] = false;
            d["ErrorMsg"] = msg;
            return d;
        }

        static string S(JsonData d, string k)
        {
            return d != null && d.IsObject && d.ContainsKey(k) && d[k] != null ? d[k].ToString() : null;
        }

        static int I(JsonData d, string k)
        {
            return d != null && d.IsObject && d.ContainsKey(k) && d[k] != null && d[k].IsInt ? (int)d[k] : 0;
        }
    }
}
