/*
 * Two positions, beginPoint and endPoint, kept by FirePanelArmorPiercing.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class FirePanelArmorPiercing
    {
        Vector3 beginPoint;
        Vector3 endPoint;
    }
}
