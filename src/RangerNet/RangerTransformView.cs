/*
 * Syncs position and/or rotation, as chosen by the two flags. IsSendSerialize asks for a send only
 * after a move of more than one unit or any rotation change since the last push.
 * OnRangerSerializePush records what it sent, and on non-owning clients the received values are
 * eased into the transform each fixed step.
 */
using UnityEngine;
using System.IO;

namespace RangerNet
{
    public partial class RangerTransformView : RangerMonoBehaviour
    {

        /// <summary>
        /// 最小间隔发送距离
        /// </summary>
        private const float MIN_SERIALIZE_DISTANCE = 1f;
        /// <summary>
        /// 是否发送位置信息
        /// </summary>
        public bool position;
        /// <summary>
        /// 是否发送角度
        /// </summary>
        public bool rotation;

        private Quaternion playerRotation;
        private int lerpPositonStep = 1;
        private int lerpRotationStep = 1;

        /// <summary>
        /// Defaults that Start replaces with the transform's actual pose.
        /// </summary>
        public RangerTransformView()
        {
            playerPosition = Vector3.zero;
            playerRotation= Quaternion.identity;
            lastSendPosition = Vector3.zero;
        }
        public void Start()
        {
            playerPosition = transform.position;
            lastSendPosition = transform.position;
            lastSendRotation = transform.rotation;
        }

        public override bool IsSendSerialize()
        {
            // The move must be strictly greater than 1 unit, so a move of 0.8 sends nothing unless
            // rotation is also synced and has changed.
            var distance = Vector3.Distance(lastSendPosition, transform.position);
            if (position && distance > MIN_SERIALIZE_DISTANCE)
            {
                return true;
            }
            // Unity's Quaternion != is approximate, so tiny rotation changes may not trigger a
            // send.
            if (rotation && transform.rotation != lastSendRotation)
            {
                return true;
            }
            return false;
        }

        private void FixedUpdate()
        {
            if (rangerView != null && !rangerView.isMine)
            {
                if (position)
                {
                    // Same easing as the rotation: about 10% of the gap per 0.02 s fixed step.
                    transform.position = Vector3.Lerp(transform.position, this.playerPosition, Time.fixedDeltaTime * 5);
                }
                if (rotation)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, this.playerRotation, Time.fixedDeltaTime * 5);
                }
            }
        }

        public override void OnRangerSerializeRead(BinaryReader br)
        {
            // Values are read in push order with no markers, so the position and rotation flags
            // must match the sender's or the floats are misread.
            if (position)
            {
                float x = br.ReadSingle();
                float y = br.ReadSingle();
                float z = br.ReadSingle();
                this.playerPosition = new Vector3(x, y, z);
            }
            if (rotation)
            {
                float x = br.ReadSingle();
                float y = br.ReadSingle();
                float z = br.ReadSingle();
                float w = br.ReadSingle();
                this.playerRotation = new Quaternion(x, y, z, w);
            }
        }

        public override void OnRangerSerializePush(BaseLib.NetPacket pack)
        {
            if (position)
            {
                pack.Push(transform.position.x);
                pack.Push(transform.position.y);
                pack.Push(transform.position.z);
                // The last-sent values are updated only when pushed, so IsSendSerialize measures
                // change since the last actual send.
                lastSendPosition = transform.position;
            }

            if (rotation)
            {
                pack.Push(transform.rotation.x);
                pack.Push(transform.rotation.y);
                pack.Push(transform.rotation.z);
                pack.Push(transform.rotation.w);
                lastSendRotation = transform.rotation;
            }
        }
    }

    /// <summary>
    /// Plain holder pairing a position with a rotation.
    /// </summary>
    public class SyncTransform
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }
}
