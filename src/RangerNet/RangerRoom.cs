/*
 * Keeps a room's ID, its player list and its custom properties. SetCustomProperties updates the
 * local table and sends the change when online, while SetMessageCustomProperities applies a
 * received change locally only. GetCustomModeCategory reads the mode back from those properties.
 */
using System.Collections;
using System.Collections.Generic;
using BaseLib;
using BaseLib.MSG;
using UnityEngine;

namespace RangerNet
{
    public class RangerRoom
    {
        /// <summary>
        /// 房间ID,为MATCH服务器下发的match的唯一ID(细化到小于1s产生的match),不会发生改变
        /// </summary>
        public int ID;

        /// <summary>
        /// 房间玩家
        /// </summary>
        public List<RangerPlayer> playerList;

        /// <summary>
        /// 当前房间人数
        /// </summary>
        public int PlayerCount
        {
            get
            {
                // Returns 0 when the player list has not been set.
                if (playerList != null)
                {
                    return playerList.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// 房间自定义属性
        /// </summary>
        public Hashtable CustomProperties = new Hashtable();

        /// <summary>
        /// 为房间设置属性.设置后房间所有客户端更新房间属性CustomProperties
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

            var customProps = propertiesToSet.StripToStringKeys();
            var customPropsToCheck = expectedValues.StripToStringKeys();

            // When expected values are supplied, the local merge is skipped, yet the change is
            // still sent below.
            bool checkForProblems = customPropsToCheck != null && customPropsToCheck.Count > 0;
            if (!checkForProblems)
            {
                this.CustomProperties.Merge(customProps);
                // remove all null values to clean up
                this.CustomProperties.StripKeysWithNullValues();
            }
            //Send properties
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                // The stripped properties are sent whether or not they were merged locally.
                NetWorkSend.Instance.SendOpCustomProperties(PropertiesChangedTarget.Room, customProps);
            }
        }

        /// <summary>
        /// 通过广播信息修改房间属性
        /// </summary>
        /// <param name="propertiesToSet"></param>
        public void SetMessageCustomProperities(Hashtable propertiesToSet)
        {
            if (propertiesToSet == null)
            {
                return;
            }
            // This path merges and strips null values but sends nothing.
            var customProps = propertiesToSet.StripToStringKeys();
            CustomProperties.Merge(customProps);
            CustomProperties.StripKeysWithNullValues();

        }

        /// <summary>
        ///  得到自定义属性里储存的游戏模式
        ///  未找到返回None
        /// </summary>
        /// <returns></returns>
        public ModeCategory GetCustomModeCategory()
        {
            ModeCategory modeCatg = ModeCategory.None;
            Hashtable ht = this.CustomProperties;
            if (ht != null && ht["ROOM_CUSTOM_MODE"] != null)
            {
                // The stored value must unbox as a ModeCategory; a missing key gives None.
                modeCatg = (ModeCategory)ht["ROOM_CUSTOM_MODE"];
            }
            return modeCatg;
        }
    }
}
