/*
 * Two positions, beginPoint and endPoint, kept by FirePanelTacticalBomb.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class FirePanelTacticalBomb
    {
        Vector3 beginPoint;
        Vector3 endPoint;
    }
}
