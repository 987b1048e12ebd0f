/*
 * Networked base for pickups; ID is copied into granted buffs' PropID.
 */
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class Prop : RangerMonoBehaviour
    {
        public int ID;
    }
}
