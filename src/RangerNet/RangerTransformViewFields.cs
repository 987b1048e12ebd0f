using UnityEngine;

namespace RangerNet
{
    public partial class RangerTransformView
    {
        private Vector3 playerPosition;
        private Vector3 lastSendPosition;
        private Quaternion lastSendRotation;
    }
}
