/*
 * Holds a networked object's identity (an ID, an owning user and a category) and two component
 * lists. isMine compares that owner with the local network user, or treats every object as local
 * while offline. RPC hands a call to the send singleton, but only while online.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RangerNet
{
    public class RangerView : MonoBehaviour
    {
        public int ID { get; set; }
        public string UserID { get; set; }
        public ViewCategory ViewCategory { get; set; }

        public List<Component> components = new List<Component>();
        public List<Component> stateComponents = new List<Component>();

        public static RangerView Get(Component com)
        {
            return com.GetComponent<RangerView>();
        }

        // 当前项目是否属于发送者
        public bool isMine
        {
            get {
                // Both IDs must be non-empty, so two empty owner strings never count as a match.
                if(!string.IsNullOrEmpty(UserID) && !string.IsNullOrEmpty(RangerNetwork.userID) && UserID==RangerNetwork.userID) {
                    return true;
                }
                if (RangerNetwork.OffLine)
                {
                    return true;
                }

                return false;
            }
        }

        public void RPC(string method , CustomTarget target, params object[] param)
        {
            if (NetWorkSend.Instance != null && !RangerNetwork.OffLine)
            {
                NetWorkSend.Instance.SendOpCustomRpc(this, method, target, param);
            }
        }
    }
}
