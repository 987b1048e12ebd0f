/*
 * Draws a circle of radius r, 120 if left at 0, on the ground around this object with a
 * LineRenderer, placing its points at height 0.1.
 */
using UnityEngine;

public class SafePlace : MonoBehaviour
{
    public LineRenderer LR;
    [System.NonSerialized]
    public float r;
    [System.NonSerialized]
    private int n = 36;

    void Start()
    {
        if (r == 0)
            r = 120.0f;
        LR = GetComponent<LineRenderer>();
        // n + 1 points: the last one, i = 36 at 360°, lands on the first and closes the ring.
        LR.SetVertexCount(n + 1);
        for (int i = 0; i < (n + 1); i++)
        {
            // With n = 36 each step is 10 degrees.
            float x = Mathf.Sin((360.0f * i / n) * Mathf.Deg2Rad) * r;
            float y = Mathf.Cos((360.0f * i / n) * Mathf.Deg2Rad) * r;
            // Sine feeds x and cosine feeds z, so i = 0 sits at +z and i = 9 at +x, each offset
            // from the object's position.
            LR.SetPosition(i, new Vector3(transform.position.x + x, 0.1f, transform.position.z + y));
        }
    }
}
