using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Darkens the screen over fadeTime, then loads the scene.
/// </summary>
public class SceneFader : MonoBehaviour
{
    public Image img;
    public float fadeTime = 0.1f;

    public void FadeTo(string scene)
    {
        StartCoroutine(FadeOut(scene));
    }

    IEnumerator FadeOut(string scene)
    {
        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / fadeTime;
            if (img != null)
            {
                img.color = new Color(0f, 0f, 0f, Mathf.Clamp01(t));
            }
            yield return null;
        }
        SceneManager.LoadScene(scene);
    }
}
