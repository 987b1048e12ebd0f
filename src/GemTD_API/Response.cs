using System.Collections.Generic;

namespace GemTD_API.Communication.Response
{
    /// <summary>
    /// Reply of every server call: Result tells success, ErrorMsg is the server's text for the player.
    /// </summary>
    public class ResponseBase
    {
        public bool Result { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class Response<T> : ResponseBase
    {
        public T Data { get; set; }
    }

    public class VersionResponse : ResponseBase
    {
        public string GameVersion { get; set; }
        public string RedirectURL { get; set; }
        /// <summary>
        /// Server's today, yyyyMMdd.
        /// </summary>
        public string ServerDate { get; set; }
        /// <summary>
        /// Ad platform (1 Channel, 2 ExceptionAdver, else none), see Facatory.
        /// </summary>
        public int AdvertisingPlatform { get; set; }
    }

    /// <summary>
    /// A player as friend lists and searches show him; Level holds the ladder rank.
    /// </summary>
    public class UserBriefInfo
    {
        public string OpenId { get; set; }
        public string DeviceID { get; set; }
        public string Name { get; set; }
        public string HeadImgUrl { get; set; }
        public int Level { get; set; }
    }

    /// <summary>
    /// A message to the player: Type 1 friend request, Type 2 gold gift (Gold coins); the sender's
    /// Name, HeadImgUrl and rank (Level).
    /// </summary>
    public class FriendMessageInfo
    {
        public string ID { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public string HeadImgUrl { get; set; }
        public int Level { get; set; }
        public int Gold { get; set; }
    }

    /// <summary>
    /// One page of a search: recordCount is the total of matches, list the rows of this page.
    /// </summary>
    public class SearchPage
    {
        public int recordCount { get; set; }
        public List<UserBriefInfo> list { get; set; }
    }
}
