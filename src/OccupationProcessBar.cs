using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Capture progress of the resource point the player stands in: fills over the capture time, hidden
/// when stopped.
/// </summary>
public class OccupationProcessBar : MonoBehaviour
{
    public Slider slider;

    private ResourcePoint point;
    private float duration;
    private float elapsed;

    public void StartProcess(float seconds, ResourcePoint resourcePoint)
    {
        point = resourcePoint;
        duration = seconds;
        elapsed = 0f;
        slider.value = 0f;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the point that started the bar stops it.
    /// </summary>
    public void StopProcess(ResourcePoint resourcePoint)
    {
        if (point != resourcePoint)
        {
            return;
        }
        point = null;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (point != null)
        {
            elapsed += Time.deltaTime;
            slider.value = Mathf.Clamp01(elapsed / duration);
        }
    }
}
