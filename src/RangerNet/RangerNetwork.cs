/*
 * Holds the process-wide network state, namely the local user, current room, master client and
 * friend list. It wraps every request to NetWorkSend.Instance behind one guard: the sender must
 * exist and offline mode must be off. Turning OffLine on builds a one-player local room so that
 * gameplay code can use the same room and player lookups without a server. Instantiate and destroy
 * calls act locally through RangerHandle first or alongside the send, so the calling client sees
 * the effect whatever the connection state.
 */
using System.Collections.Generic;
using BaseLib;
using BaseLib.MSG;
using UnityEngine;

namespace RangerNet
{
    public class RangerNetwork : MonoBehaviour
    {
        /// <summary>
        /// The current local player and room; SetOffLine fills both, and LeaveRoom sets them back
        /// to null.
        /// </summary>
        public static RangerPlayer player;
        public static RangerRoom room;

        /// <summary>   Identifier for the master client. </summary>
        public static string masterClientID;

        /// <summary>   本地用户ID </summary>
        public static string userID;

        public static string playerName;

        /// <summary>
        /// 好友列表,本地储存
        /// </summary>
        public static List<RangerFriend> FriendList;

        /// <summary>
        /// Checked by every wrapper below, so no request reaches the sender while offline.
        /// </summary>
        private static bool offLine = false;

        /// <summary>
        /// 是否已连接
        /// </summary>
        public static bool Connected
        {
            get
            {
                // Reports false while offline, even if the sender itself holds a connection.
                bool con = false;
                if (NetWorkSend.Instance != null && !offLine)
                {
                    con = NetWorkSend.Instance.Connected();
                }
                return con;
            }
        }

        public static bool OffLine
        {
            get
            {
                return offLine;
            }
            set
            {
                // back online: the local room of offline play is gone
                if (offLine && !value) room = null;
                offLine = value;
                // Each switch into offline mode builds a fresh room, replacing any current one.
                if (value)
                {
                    SetOffLine();
                }
            }
        }

        /// <summary>
        /// 判断masterClientID等于userID
        /// </summary>
        public static bool IsMasterClient
        {
            get
            {
                // Plain string equality, so it is also true while both IDs are null. After
                // LeaveRoom, masterClientID is empty, so the result is false for any non-empty
                // userID.
                if (userID == masterClientID)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 房间主人
        /// </summary>
        public static RangerPlayer Master
        {
            // Null when the master's ID is not in the current room's player list.
            get { return RangerHandle.GetPlayer(masterClientID); }
        }

        static void SetOffLine()
        {
            // The offline room has ID 1 and holds only the local player, who is also made master,
            // so IsMasterClient reports true.
            RangerRoom rr = new RangerRoom();
            rr.ID = 1;
            rr.playerList = new List<RangerPlayer>();

            RangerPlayer rp = new RangerPlayer();
            rp.ID = userID;
            rp.NickName = playerName;
            rr.playerList.Add(rp);
            player = rp;
            room = rr;
            masterClientID = userID;
            // In team mode the lone player is put in the Red camp; other modes leave Camp at its
            // default.
            if (GlobalManager.modeCategory == ModeCategory.Team)
            {
                rp.Camp = Camp.Red;
            }
        }

        public static void Connect()
        {
            // With no network reachable, it returns without changing the offline state.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }
            // Going through the property clears the room left over from offline play before
            // connecting.
            OffLine = false;
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.Connect();
            }
        }

        public static void DisConnect()
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.DisConnect();
            }
        }

        public static void LeaveQueue()
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendLeaveQueue();
            }
        }

        /// <summary>
        /// 激活所有网络实例对象
        /// </summary>
        public static void JoinBattleScene()
        {
            // The queued events are replayed only when online.
            if (NetWorkSend.Instance != null && !offLine)
            {
                RangerHandle.JoinBattleScence();
            }
        }

        #region 网络消息 NetMsg
        /// <summary>
        /// 网络实例化对象
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static GameObject Instantiate(string objName, Vector3 position)
        {
            // The object is spawned locally as a Player view owned by userID, then the request is
            // sent for the other clients. Offline, only the local object is created.
            InstantiateEvent ins = new InstantiateEvent();
            ins.UserID = userID;
            ins.ObjectName = objName;
            ins.Position = position;
            ins.ViewCategory = ViewCategory.Player;
            GameObject go = RangerHandle.Instantiate(ins);
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendOpCustomInstantiate(objName, position, ViewCategory.Player);
            }
            return go;
        }

        /// <summary>
        /// 网络在场景上实例化
        /// </summary>
        /// <param name="objName"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static GameObject InstantiateSceneObject(string objName, Vector3 position)
        {
            // Same as Instantiate but with the Scene category, so RemovePlayer does not destroy
            // the object when its owner leaves.
            InstantiateEvent ins = new InstantiateEvent();
            ins.UserID = userID;
            ins.ObjectName = objName;
            ins.Position = position;
            ins.ViewCategory = ViewCategory.Scene;
            GameObject go = RangerHandle.Instantiate(ins);
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendOpCustomInstantiate(objName, position, ViewCategory.Scene);
            }
            return go;
        }

        /// <summary>
        /// 网络删除物体
        /// </summary>
        /// <param name="obj"></param>
        public static void Destory(GameObject obj)
        {
            if (obj != null)
            {
                RangerView rv = obj.GetComponent<RangerView>();
                if (rv != null)
                {
                    // The destroy request is sent before RangerDestroy, while the view is still
                    // listed under its owner.
                    if (NetWorkSend.Instance != null && !offLine)
                    {
                        NetWorkSend.Instance.SendOpCustomDestory(rv);
                    }
                    RangerHandle.RangerDestroy(rv);
                }
            }
        }

        /// <summary>
        /// 网络删除物体
        /// </summary>
        /// <param name="obj"></param>
        public static void DestoryLocal(GameObject obj)
        {
            if (obj != null)
            {
                // Removes the object only on this client; no request is sent.
                RangerView rv = obj.GetComponent<RangerView>();
                if (rv != null)
                {
                    RangerHandle.RangerDestroy(rv);
                }
            }
        }

        /// <summary>
        /// 离开房间
        /// </summary>
        public static void LeaveRoom()
        {
            // Local room state is cleared even when offline or when there is no sender to tell.
            player = null;
            room = null;
            masterClientID = string.Empty;
            RangerHandle.isInBattleScene = false;
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendLeaveRoom();
            }
        }

        /// <summary>
        /// 切换房主
        /// </summary>
        public static void SwitchMaster()
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendSwitchMaster();
            }
        }

        /// <summary>
        /// 通知房间开始游戏
        /// </summary>
        public static void StartBattle()
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendRoomToBattle();
            }
        }
        /// <summary>
        /// 获取本地的网络延迟
        /// </summary>
        /// <returns></returns>
        public static int GetPing()
        {
            // Returns 0 when offline or when there is no sender.
            int ping = 0;

            if (NetWorkSend.Instance != null && !offLine)
            {
                ping = NetWorkSend.Instance.GetPing();
            }
            return ping;
        }
        /// <summary>
        /// 添加玩家到队列
        /// </summary>
        public static void SendQueueMelee(short rank)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendQueueMelee(rank);
            }
        }

        public static void SendQueueTeam(short rank)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendQueueTeam(rank);
            }
        }

        public static void SendQueueRoyale(short rank)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendQueueRoyale(rank);
            }
        }

        /// <summary>
        /// 创建一个room
        /// </summary>
        public static void SendCreateRoom(short playerCount)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendCreateRoom(playerCount);
            }
        }

        public static void SendJoinRoom(int roomID)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendJoinRoom(roomID);
            }
        }

        public static void SendAskFriendListState(List<RangerFriend> friendList)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendAskFriendListState(friendList);
            }
        }

        public static void SendPlayerInteractMatchInvite(string userID, int roomID)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendPlayerInteractMatchInvite(userID, roomID);
            }
        }

        public static void SendPlayerInteractFriendMessageNotify(string userID)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendPlayerInteractFriendMessageNotify(userID);
            }
        }

        public static void StartTeamQueueUp(List<RangerPlayer> players)
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.StartTeamQueueUp(players);
            }
        }

        public static void SendUserRegistration()
        {
            if (NetWorkSend.Instance != null && !offLine)
            {
                NetWorkSend.Instance.SendUserRegistration();
            }
        }

        /// <summary>
        /// 全局RPC调用
        /// </summary>
        /// <param name="method"></param>
        /// <param name="target"></param>
        /// <param name="param"></param>
        public static void SendGlobalRPC(string method, CustomTarget target, params object[] param)
        {
            // Reads the OffLine property, which returns the same flag the other wrappers test
            // directly.
            if (NetWorkSend.Instance != null && !OffLine)
            {
                NetWorkSend.Instance.SendOpCustomGlobalRpc(method, target, param);
            }
        }

        #endregion
    }
}
