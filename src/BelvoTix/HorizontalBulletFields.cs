using UnityEngine;

namespace BelvoTix
{
    public partial class HorizontalBullet
    {
        /// <summary>
        /// Where the shell was fired from; the shooter sets it.
        /// </summary>
        [System.NonSerialized]
        public Vector3 startPosition;
    }
}
