using UnityEngine;

namespace RamgerGame
{
    // Token: 0x0200022E RID: 558
    public class DefensePowerProp : MonoBehaviour
    {
    }
}
