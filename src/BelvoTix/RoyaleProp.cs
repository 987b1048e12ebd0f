/*
 * Non-networked base for pickups; ID selects the item added to inventory.
 */
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class RoyaleProp : MonoBehaviour
    {
        public int ID;
    }
}
