using UnityEngine;

namespace BelvoTix
{
    public partial class LaserBullet
    {
        /// <summary>
        /// Where the laser ends; the shooter sets it.
        /// </summary>
        [System.NonSerialized]
        public Vector3 endPosition;
    }
}
