/*
 * Holds a line renderer and radius r; Start defaults r to 100 when it is zero.
 */
using UnityEngine;

public class BombPlace : MonoBehaviour
{
    public LineRenderer LR;
    [System.NonSerialized]
    public float r;
    [System.NonSerialized]
    int n = 36;

    void Start()
    {
        if (r == 0) r = 100;
    }
}
