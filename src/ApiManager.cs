using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using LitJson;
using GemTD_API.Communication.Response;

/// <summary>
/// Synchronous calls to the game's HTTP API: a POST of a JSON body to
/// http://serverIP:port/Method, answered with JSON. The player is named by the Token the server
/// gave at login, read from the cached profile (GlobalManager.userData). No Unity object is touched,
/// since some calls run on pool threads. A call that cannot reach the server answers Result false.
/// </summary>
public static class ApiManager
{
    public static int port = 5080;

    static T Post<T>(string method, object body) where T : ResponseBase, new()
    {
        try
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("http://" + GlobalManager.serverIP + ":" + port + "/" + method);
            req.Method = "POST";
            req.ContentType = "application/json; charset=utf-8";
            req.Timeout = 10000;
            byte[] data = Encoding.UTF8.GetBytes(JsonMapper.ToJson(body));
            req.ContentLength = data.Length;
            using (Stream s = req.GetRequestStream())
            {
                s.Write(data, 0, data.Length);
            }
            using (WebResponse resp = req.GetResponse())
            using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                return JsonMapper.ToObject<T>(reader.ReadToEnd());
            }
        }
        catch (WebException e)
        {
            return new T { Result = false, ErrorMsg = e.Message };
        }
    }

    // The logged-in player's token; guests and players who never logged in have none.
    static string Token()
    {
        UserData user = GlobalManager.userData;
        return user == null ? null : user.Token;
    }

    public static VersionResponse GetGameVersion(string platform)
    {
        return Post<VersionResponse>("GetGameVersion", new { Platform = platform });
    }

    /// <summary>
    /// Test login (editor): the account of this device.
    /// </summary>
    public static Response<UserData> WxLoginForTest()
    {
        return Post<Response<UserData>>("WxLoginForTest", new { DeviceID = UnityEngine.SystemInfo.deviceUniqueIdentifier });
    }

    /// <summary>
    /// Login by the channel's user id; a new user gets a fresh profile.
    /// </summary>
    public static Response<UserData> ChannelLogin(string code, string channel)
    {
        return Post<Response<UserData>>("ChannelLogin", new { Code = code, Channel = channel });
    }

    /// <summary>
    /// Result false when another player has the name.
    /// </summary>
    public static ResponseBase SaveNickName(string name)
    {
        return Post<ResponseBase>("SaveNickName", new { Token = Token(), Name = name });
    }

    public static ResponseBase SaveUserData(UserData userData)
    {
        return Post<ResponseBase>("SaveUserData", new { Token = userData.Token, User = userData });
    }

    /// <summary>
    /// Registers the device on the leaderboard.
    /// </summary>
    public static bool Create(string deviceID, string name, string imageName, int level, int rank, int chickenCount, int wave)
    {
        return Post<ResponseBase>("Create", new { DeviceID = deviceID, Name = name, ImageName = imageName, Level = level, Rank = rank, ChickenCount = chickenCount, Wave = wave }).Result;
    }

    /// <summary>
    /// Uploads the device's leaderboard values.
    /// </summary>
    public static bool Update(string deviceID, int level, int rank, int chickenCount, int wave)
    {
        return Post<ResponseBase>("Update", new { DeviceID = deviceID, Level = level, Rank = rank, ChickenCount = chickenCount, Wave = wave }).Result;
    }

    /// <summary>
    /// Result true only when the order is paid.
    /// </summary>
    public static ResponseBase GetOrderResult(string cpOrderID)
    {
        return Post<ResponseBase>("GetOrderResult", new { CpOrderID = cpOrderID });
    }

    /// <summary>
    /// Open friend requests and unread gold gifts to the player.
    /// </summary>
    public static Response<List<FriendMessageInfo>> FriendRequestList()
    {
        return Post<Response<List<FriendMessageInfo>>>("FriendRequestList", new { Token = Token() });
    }

    public static Response<List<UserBriefInfo>> GetFriendList()
    {
        return Post<Response<List<UserBriefInfo>>>("GetFriendList", new { Token = Token() });
    }

    /// <summary>
    /// Players whose name contains key, page from 1.
    /// </summary>
    public static Response<SearchPage> SearchUser(string key, int page)
    {
        return Post<Response<SearchPage>>("SearchUser", new { Token = Token(), Key = key, Page = page });
    }

    public static ResponseBase NewFriendRequest(string openId)
    {
        return Post<ResponseBase>("NewFriendRequest", new { Token = Token(), OpenId = openId });
    }

    /// <summary>
    /// status 1 accepts (both become friends), 2 refuses.
    /// </summary>
    public static ResponseBase ProcessFriendRequest(string msgId, int status)
    {
        return Post<ResponseBase>("ProcessFriendRequest", new { Token = Token(), ID = msgId, Status = status });
    }

    public static ResponseBase SetMessageRead(string msgId)
    {
        return Post<ResponseBase>("SetMessageRead", new { Token = Token(), ID = msgId });
    }

    /// <summary>
    /// Sends the friend a gold gift, once per friend a day; ErrorMsg says how it went.
    /// </summary>
    public static ResponseBase GiveGold(string openId)
    {
        return Post<ResponseBase>("GiveGold", new { Token = Token(), OpenId = openId });
    }
}
