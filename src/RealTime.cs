/*
 * Exposes Unity's unscaled clock, so timing read here ignores Time.timeScale, including a pause at
 * zero.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float time
    {
        get
        {
            return Time.unscaledTime;
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.unscaledDeltaTime;
        }
    }
}
