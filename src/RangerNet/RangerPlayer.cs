using System.Collections;
using System.Collections.Generic;
using System.IO;
using BaseLib;
using UnityEngine;

namespace RangerNet
{
    public class RangerFriend
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 用户微信的openID
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// 用户在线情况 0表示不在线 1表示在线 2表示游戏中
        /// </summary>
        public FriendStaus FriendStaus { get; set; }
        /// <summary>
        /// 头像url
        /// </summary>
        public string HeadImgUrl { get; set; }
    }

    public class RangerPlayer
    {
        /// <summary>
        /// 用户id,本游戏唯一ID,必须不为null或者空.
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// 相同id的ViewID号，依次递增
        /// </summary>
        public int maxID;

        /// <summary>
        /// The custom properties that a player can set. Use SetCustomProperties to update. Don't modify this value!
        /// </summary>
        public Hashtable CustomProperties = new Hashtable();

        /// <summary>
        /// player阵营
        /// </summary>
        public Camp Camp { get; set; }

        /// <summary>
        /// 玩家加入房间的时间戳
        /// </summary>
        public long mJoinTime;

        /// <summary>
        /// 储存到client端的玩家视图列表ViewsMap
        /// </summary>
        public List<RangerView> views = new List<RangerView>();

        /// <summary>
        /// 玩家物体
        /// </summary>
        public GameObject playerObject;

        /// <summary>
        /// 反序列化用户信息
        /// </summary>
        /// <param name="br"></param>
        public void Read(BinaryReader br)
        {
            this.ID = br.ReadUnicodeLengthString(64);
            this.NickName = br.ReadUnicodeLengthString(16);
            this.mJoinTime = br.ReadInt64();
            this.Camp = (Camp)br.ReadInt16();
        }

        /// <summary>
        /// 设置玩家公共属性
        /// </summary>
        /// <param name="propertiesToSet"></param>
        /// <param name="expectedValues"></param>
        /// <param name="webForward"></param>
        public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
        {
            if (propertiesToSet == null)
            {
                return;
            }

            Hashtable customProps = propertiesToSet.StripToStringKeys();
            Hashtable customPropsToCheck = expectedValues.StripToStringKeys();

            // When expected values are given, the local table is left unchanged but the properties
            // are still sent.
            bool checkForProblems = customPropsToCheck != null && customPropsToCheck.Count > 0;
            if (!checkForProblems)
            {
                // Merge then strip, so a key set to null is deleted locally.
                CustomProperties.Merge(customProps);
                // remove all null values to clean up
                CustomProperties.StripKeysWithNullValues();
            }
            // Offline the change stays local only.
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                NetWorkSend.Instance.SendOpCustomProperties(PropertiesChangedTarget.Player, customProps);
            }
        }

        /// <summary>
        /// 通过广播修改为玩家公共属性
        /// </summary>
        /// <param name="propertiesToSet"></param>
        public void SetMessageCustomProperities(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
            {
                return;
            }

            var customProps = propertiesToSet.StripToStringKeys();
            this.CustomProperties.Merge(customProps);
            this.CustomProperties.StripKeysWithNullValues();
        }

        /// <summary>
        /// 设置Rank值
        /// </summary>
        public void SetRank()
        {
            UserData localUser = GlobalManager.getUserData();
            Hashtable ht = new Hashtable();
            ht.Add("PLAYER_RANK", localUser.Rank);
            SetCustomProperties(ht);
        }
        /// <summary>
        /// get Rank,如果不存在属性则返回0。
        /// </summary>
        /// <returns></returns>
        public int GetRank()
        {
            int rank = 0;
            if (this.CustomProperties["PLAYER_RANK"] != null)
            {
                // The stored value must be a boxed int. A boxed short or long makes this cast
                // throw.
                rank = (int)this.CustomProperties["PLAYER_RANK"];
            }
            return rank;
        }
        /// <summary>
        /// 设置头像
        /// </summary>
        public void SetHeadImage()
        {
            UserData localUser = GlobalManager.getUserData();
            // Nothing is set or sent when the local user has no image URL.
            if (!string.IsNullOrEmpty(localUser.HeadImgUrl))
            {
                Hashtable ht = new Hashtable();
                ht.Add("PLAYER_CUSTOM_HEAD_IMAGE", localUser.HeadImgUrl);
                SetCustomProperties(ht);
            }
        }
        /// <summary>
        /// 得到玩家头像地址
        /// </summary>
        /// <returns></returns>
        public string GetHeadUrl()
        {
            string url = string.Empty;
            if (this.CustomProperties["PLAYER_CUSTOM_HEAD_IMAGE"] != null)
            {
                url = (string)this.CustomProperties["PLAYER_CUSTOM_HEAD_IMAGE"];
            }
            return url;
        }
    }
}
