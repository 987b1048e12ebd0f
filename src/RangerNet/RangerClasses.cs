/*
 * Provides the static glue of the RangerNet layer: RangerHandle looks players, friends and views
 * up in RangerNetwork.room and RangerNetwork.FriendList, spawns prefabs and gives each RangerView
 * a per-player ID, and removes players and views again. It also applies incoming room and player
 * properties and dispatches RPCs to views by name through SendMessage. Events held in the static
 * queues are replayed in JoinBattleScence: instantiations first, then global RPCs, then view RPCs.
 * SVector3 and the small model classes carry the data these handlers consume.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;

namespace RangerNet
{
    public class RangerClasses
    {
        
    }

    /// <summary>
    /// Serializable holder for a Vector3; VToSV and SVtoV copy the three components in each
    /// direction.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct SVector3
    {
        public float x { get; set; }
        public float y { get; set; }
        public float z { get; set; }

        public static SVector3 VToSV(Vector3 vector3)
        {
            return new SVector3() { x = vector3.x, y = vector3.y, z = vector3.z };
        }

        public static Vector3 SVtoV(SVector3 sv)
        {
            // Vector3 is a struct, so assigning all three fields makes it fully assigned without
            // calling a constructor.
            Vector3 v;
            v.x = sv.x;
            v.y = sv.y;
            v.z = sv.z;

            return v;
        }
    }

    public class RunRPC : System.Attribute
    {

    }

    public class RangerHandle : MonoBehaviour
    {
        /// <summary>
        /// Set to true by JoinBattleScence and cleared by RangerNetwork.LeaveRoom; the three queues
        /// below hold the events that JoinBattleScence replays.
        /// </summary>
        public static bool isInBattleScene = false;
        public static List<InstantiateEvent> instantiateQueue = new List<InstantiateEvent>();
        public static List<GlobalRPCEventModel> globalRpcEventModelQueue = new List<GlobalRPCEventModel>();
        public static List<RPCEventModel> rpcEventModelQueue = new List<RPCEventModel>();
        /// <summary>
        /// 获取MATCH中的玩家
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static RangerPlayer GetPlayer(string userID)
        {
            // Returns null when there is no room or player list; otherwise the first player whose
            // ID equals userID.
            RangerPlayer rp = null;
            if (RangerNetwork.room != null && RangerNetwork.room.playerList != null)
            {
                rp = RangerNetwork.room.playerList.FirstOrDefault(a => a.ID == userID);
            }
            return rp;
        }
        public static RangerFriend GetFriend(string userID)
        {
            RangerFriend rp = null;
            // Null when the friend list has not been set or holds no friend with this ID.
            if (RangerNetwork.FriendList != null)
            {
                rp = RangerNetwork.FriendList.FirstOrDefault(a => a.ID == userID);
            }
            return rp;
        }
        public static RangerView GetView(string userID, int viewID)
        {
            RangerView rv = null;
            // View IDs are only unique within one player, so the view is looked up in the owner's
            // list; an unknown user gives null.
            RangerPlayer rp = GetPlayer(userID);
            if (rp != null && rp.views != null)
            {
                rv = rp.views.FirstOrDefault(a => a.ID == viewID);
            }
            return rv;
        }
        public static RangerView GetView(RangerPlayer player, int viewID)
        {
            // Same lookup as the overload above, but for a player the caller already holds.
            RangerView rv = null;
            if (player != null && player.views != null)
            {
                rv = player.views.FirstOrDefault(a => a.ID == viewID);
            }
            return rv;
        }

        public static void RemovePlayer(string userID)
        {
            if (RangerNetwork.room != null && RangerNetwork.room.playerList != null)
            {
                RangerPlayer rp = RangerNetwork.room.playerList.FirstOrDefault(a => a.ID == userID);
                if (rp != null && rp.views != null)
                {
                    for (int i = 0; i < rp.views.Count; i++)
                    {
                        RangerView rv = rp.views[i];
                        // Only Player-category views are destroyed with their owner;
                        // Scene-category views stay in the scene.
                        if (rv.ViewCategory == ViewCategory.Player)
                        {
                            rp.views.Remove(rv);
                            // Stepping i back after Remove keeps the loop on the element that
                            // shifted down. For views [A(Player), B], removing A at i=0 moves B to
                            // index 0; i goes to -1 and then back to 0, so B is still checked.
                            i--;
                            UnityEngine.Object.Destroy(rv.gameObject);
                        }
                    }
                }
                // The player is removed from the room list after its views have been handled.
                RangerNetwork.room.playerList.Remove(rp);
            }
        }

        /// <summary>
        /// 网络实例化
        /// </summary>
        /// <param name="insEvent"></param>
        /// <returns></returns>
        public static GameObject Instantiate(InstantiateEvent insEvent)
        {
            MonoBehaviour.print("Instantiate " + insEvent.ViewCategory.ToString() + " object");

            // ObjectName is a path under a Resources folder.
            UnityEngine.Object prefab = Resources.Load(insEvent.ObjectName);
            GameObject go = UnityEngine.Object.Instantiate(prefab, insEvent.Position, Quaternion.identity) as GameObject;
            RangerView rv = go.GetComponent<RangerView>();
            if (rv != null)
            {
                // Includes the root and its active children. Each view gets the next ID in turn:
                // with maxID 4, a root plus one child get IDs 5 and 6.
                RangerView[] views = go.transform.GetComponentsInChildren<RangerView>();
                foreach (var view in views)
                {
                    view.ID = GetNextID(insEvent.UserID);
                    view.UserID = insEvent.UserID;
                    view.ViewCategory = insEvent.ViewCategory;
                }
                // If the owner is not in the room, GetNextID gave every view 0 and the views are
                // not recorded, but the object is still returned.
                RangerPlayer rp = GetPlayer(insEvent.UserID);

                if (rp != null)
                {
                    rp.views.AddRange(views);
                    if (insEvent.ViewCategory == ViewCategory.Player)
                    {
                        // A Player-category spawn becomes the owner's playerObject.
                        rp.playerObject = go;
                    }
                }
            }
            else
            {
                // Without a RangerView on the root, no IDs are assigned, not even to child views.
                Debug.Log("Instantiate object's view null!");
            }
            return go;
        }

        /// <summary>
        /// 返回当前用户的下一个viewID
        /// </summary>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static int GetNextID(string userID)
        {
            int viewId = 0;
            RangerPlayer player = GetPlayer(userID);
            if (player != null)
            {
                // Pre-increments the player's counter: maxID 4 returns 5 and leaves maxID at 5. An
                // unknown user returns 0 and nothing is stored.
                viewId = player.maxID + 1;
                player.maxID++;
            }
            return viewId;
        }

        /// <summary>
        /// 删除网络实例对象
        /// </summary>
        /// <param name="view"></param>
        public static void RangerDestroy(RangerView view)
        {
            // The ?. lets the log line run even when view is null.
            MonoBehaviour.print("Destory " + view?.ID);
            if (view != null)
            {
                RangerPlayer rp = GetPlayer(view.UserID);
                if (rp != null)
                {
                    // Passing true includes inactive children, so every sub-view is taken out of
                    // the owner's list before the object goes.
                    foreach (var child in view.GetComponentsInChildren<RangerView>(true))
                    {
                        rp.views.Remove(child);
                    }
                }
                // Unity's Destroy takes effect at the end of the current frame, not immediately.
                Destroy(view.gameObject);
            }
        }

        /// <summary>
        /// 设置房间自定义属性
        /// </summary>
        /// <param name="ht"></param>
        public static void SetMessageRoomProperties(Hashtable ht)
        {
            MonoBehaviour.print("SetProperties room! ");
            if (RangerNetwork.room != null)
            {
                // Merges into the local room properties only; nothing is sent from here.
                RangerNetwork.room.SetMessageCustomProperities(ht);
            }
        }
        /// <summary>
        /// 设置玩家自定义属性
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="player"></param>
        public static void SetMessagePlayerProperties(Hashtable ht, RangerPlayer player)
        {
            MonoBehaviour.print("SetProperties player! ");
            if (player != null)
            {
                player.SetMessageCustomProperities(ht);
            }
        }


        /// <summary>
        /// 激活所有网络实例对象
        /// </summary>
        public static void JoinBattleScence()
        {
            // The flag is set before the queues are replayed.
            isInBattleScene = true;
            // Instantiations run first so that the views targeted by the RPCs below already exist
            // when GetView looks them up.
            foreach (var ins in instantiateQueue)
            {
                Instantiate(ins);
            }
            foreach (var rpc in globalRpcEventModelQueue)
            {
                GlobalRPCHandle(rpc);
            }
            foreach (var rpc in rpcEventModelQueue)
            {
                RPCHandle(rpc);
            }
        }

        public static void GlobalRPCHandle(GlobalRPCEventModel rpcModel)
        {
            // Unity's == null also treats a destroyed component as null, so RPCs aimed at
            // destroyed targets are skipped.
            if (rpcModel.mono != null)
            {
                if (rpcModel.MethodParam != null)
                {
                    // SendMessage takes a single object argument, so the whole array arrives as
                    // one parameter; the receiving method must accept object[].
                    rpcModel.mono.SendMessage(rpcModel.Method, (object[])rpcModel.MethodParam);
                }
                else
                {
                    rpcModel.mono.SendMessage(rpcModel.Method);
                }
            }
        }

        /// <summary>
        /// RPC调用
        /// </summary>
        /// <param name="rpcModel"></param>
        public static void RPCHandle(RPCEventModel rpcModel)
        {
            RangerView view = GetView(rpcModel.UserID, rpcModel.ViewID);
            if (view != null)
            {
                // This method is reactivated first, because the activeInHierarchy check below
                // would otherwise drop it for a disabled player object.
                if (rpcModel.Method == "ResetPlayerRPC")
                {
                    view.gameObject.SetActive(true);
                }
                
                // RPCs for views whose object is inactive in the hierarchy are ignored.
                if (view.gameObject.activeInHierarchy)
                {
                    if (rpcModel.MethodParam != null)
                    {
                        view.SendMessage(rpcModel.Method, (object[])rpcModel.MethodParam);
                    }
                    else
                    {
                        view.SendMessage(rpcModel.Method);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base class with a virtual hook for camp changes; by default it does nothing.
    /// </summary>
    public class RangerEventkMonoBehaviour : MonoBehaviour
    {
        /// <summary>
        /// called when camp change
        /// </summary>
        public virtual void OnCampChanged() { }
    }

    /// <summary>
    /// Targets a view by owner UserID plus ViewID. MethodParam must be null or an object[], because
    /// RPCHandle casts it.
    /// </summary>
    public class RPCEventModel
    {
        public string UserID { get; set; }
        public int ViewID { get; set; }
        public string Method { get; set; }
        public object MethodParam { get; set; }
    }

    /// <summary>
    /// Targets a MonoBehaviour directly instead of going through a view lookup.
    /// </summary>
    public class GlobalRPCEventModel
    {
        public UnityEngine.MonoBehaviour mono;
        public string Method { get; set; }
        public object MethodParam { get; set; }
    }

    /// <summary>
    /// Input to RangerHandle.Instantiate; ObjectName is a Resources path, and ViewCategory decides
    /// whether RemovePlayer later destroys the object.
    /// </summary>
    public class InstantiateEvent
    {
        public string UserID { get; set; }
        public string ObjectName { get; set; }
        public Vector3 Position { get; set; }
        public ViewCategory ViewCategory { get; set; }
    }

    public class RPCEvent
    {

    }
}
