/*
 * Syncs only rotation. The owner pushes it as four floats, and on other clients FixedUpdate eases
 * the transform toward the last value received.
 */
using System.IO;
using UnityEngine;

namespace RangerNet
{
    public class RangerRotateView : RangerMonoBehaviour
    {
        private Quaternion PlayerRotation = Quaternion.identity;

        public void Start()
        {
        }

        private void FixedUpdate()
        {
            if (rangerView != null && !rangerView.isMine)
            {
                // With t = fixedDeltaTime * 5 and a 0.02 s fixed step, each step closes 10% of the
                // remaining gap.
                transform.rotation = Quaternion.Lerp(transform.rotation, this.PlayerRotation, Time.fixedDeltaTime * 5);
            }
        }

        public override void OnRangerSerializeRead(BinaryReader br)
        {
            // Reads in the same order OnRangerSerializePush writes: x, y, z, w.
            float x = br.ReadSingle();
            float y = br.ReadSingle();
            float z = br.ReadSingle();
            float w = br.ReadSingle();
            this.PlayerRotation = new Quaternion(x, y, z, w);
        }

        public override void OnRangerSerializePush(BaseLib.NetPacket pack)
        {
            pack.Push(transform.rotation.x);
            pack.Push(transform.rotation.y);
            pack.Push(transform.rotation.z);
            pack.Push(transform.rotation.w);
        }
    }
}
