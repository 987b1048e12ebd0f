using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the number on its Text up from 0 to the target over duration seconds.
/// </summary>
public class CountTo : MonoBehaviour
{
    public float duration = 1f;

    private int target;
    private float elapsed;
    private bool counting;

    public void countTo(int target)
    {
        this.target = target;
        elapsed = 0f;
        counting = true;
        GetComponent<Text>().text = "0";
    }

    void Update()
    {
        if (!counting)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        GetComponent<Text>().text = ((int)(target * t)).ToString();
        counting = t < 1f;
    }
}
