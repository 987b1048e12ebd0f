/*
 * Hides its object once more than five seconds of game time have passed since showTime.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TankExpressionPanel : MonoBehaviour
{
    [NonSerialized]
    public float showTime;

    void Update()
    {
        if (Time.time - showTime > 5)
        {
            gameObject.SetActive(false);
        }
    }
}
