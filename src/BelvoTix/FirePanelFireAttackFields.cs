/*
 * Two positions, beginPoint and endPoint, kept by FirePanelFireAttack.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class FirePanelFireAttack
    {
        Vector3 beginPoint;
        Vector3 endPoint;
    }
}
