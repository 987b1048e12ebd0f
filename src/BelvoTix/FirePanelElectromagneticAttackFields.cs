/*
 * Two positions, beginPoint and endPoint, kept by FirePanelElectromagneticAttack.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class FirePanelElectromagneticAttack
    {
        Vector3 beginPoint;
        Vector3 endPoint;
    }
}
