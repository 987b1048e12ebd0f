/*
 * Two positions, beginPoint and endPoint, kept by FirePanel.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class FirePanel
    {
        Vector3 beginPoint;
        Vector3 endPoint;
    }
}
