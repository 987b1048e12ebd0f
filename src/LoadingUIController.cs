using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Script of the Loading scene: fills the progress bar, then loads GlobalManager.loadingSceneName.
/// </summary>
public class LoadingUIController : MonoBehaviour
{
    public Slider progressSlider;
    public float loadTime = 0.5f;

    private float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        progressSlider.value = Mathf.Clamp01(elapsed / loadTime);
        if (elapsed >= loadTime)
        {
            enabled = false;
            // an offline match gets its local room again (the last match's end left it, and "again" skips the menu)
            if (RangerNet.RangerNetwork.OffLine) RangerNet.RangerNetwork.OffLine = true;
            SceneManager.LoadScene(GlobalManager.loadingSceneName);
        }
    }
}
