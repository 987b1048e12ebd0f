/*
 * An empty MonoBehaviour; attaching it adds no fields or behaviour.
 */
using UnityEngine;

namespace DorneNor
{
    public class DefenseLifeProp : MonoBehaviour
    {
    }
}
