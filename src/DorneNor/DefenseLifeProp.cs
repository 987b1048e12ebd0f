using UnityEngine;

namespace DorneNor
{
    // Token: 0x0200022E RID: 558
    public class DefenseLifeProp : MonoBehaviour
    {
    }
}
