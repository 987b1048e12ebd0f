using UnityEngine;
using System.IO;

namespace RangerNet
{
    public class RangerMonoBehaviour : MonoBehaviour, IRunObservable
    {

        private RangerView rvCache;

        /// <summary>
        /// Returns the RangerView of this GameObject. Saves to look it up by itself.
        /// </summary>
        public RangerView rangerView
        {
            get
            {
                // Unity's null check also covers a destroyed view. While RangerView.Get returns
                // null, every access repeats the lookup.
                if (this.rvCache == null)
                {

                    this.rvCache = RangerView.Get(this);
                }
                return this.rvCache;
            }
        }

        /// <summary>
        /// 序列化读取数据
        /// </summary>
        /// <param name="br"></param>
        public virtual void OnRangerSerializeRead(BinaryReader br) { }

        /// <summary>
        /// 序列化写入数据
        /// </summary>
        /// <param name="pack"></param>
        public virtual void OnRangerSerializePush(BaseLib.NetPacket pack) { }

        /// <summary>
        /// 是否序列化
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSendSerialize()
        {
            return true;
        }
    }
}
