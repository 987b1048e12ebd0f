using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    // Token: 0x0200022E RID: 558
    public class RoyaleProp : MonoBehaviour
    {
        /// <summary>
        /// Key under which pickups are added to the tank's royale props.
        /// </summary>
        public int ID;
    }
}
