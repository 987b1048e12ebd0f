/*
 * An empty component in RamgerGame; it defines no fields or behaviour.
 */
using UnityEngine;

namespace RamgerGame
{
    public class DefensePowerProp : MonoBehaviour
    {
    }
}
