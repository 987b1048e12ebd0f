/*
 * Share screen for the end of a match: showCapture fills the player's name and rank title. DoShare
 * hides the listed UI objects and captures part of the screen. The coroutine then sends a PNG and
 * a 100x100 thumbnail to an Android plugin before showing the objects again. Close hides this
 * panel and shows the score board.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameEndSharePanel : MonoBehaviour
{

    private string className = "com.belvotix.tankbattle2.MyPluginClass";
    AndroidJavaClass unity = null;
    AndroidJavaObject pluginObject;

    public RawImage capture;
    public Text nickNameText;
    public Text levelText;
    public List<GameObject> uiObjs;
    public GameObject scoreBoard;

    public void showCapture()
    {
        UserData ud = GlobalManager.getUserData();
        nickNameText.text = ud.Name;
        levelText.text = GlobalManager.GetRankTitle(ud.Rank);

    }

    public void Close()
    {
        gameObject.SetActive(false);
        scoreBoard.SetActive(true);

    }

    public void DoShare(int type)
    {

        uiObjs.ForEach(ui => ui.SetActive(false));

        // Screen reads use a bottom-left origin, so this rect skips 105 pixels at the bottom and
        // 90 at the top. On a 1080-high screen it covers rows 105 to 990.
        Rect mRect = new Rect(0, 105, Screen.width, Screen.height - 195);
        if (type == 1)
        {
            StartCoroutine(CaptureByRect(mRect, WXScene.WXSceneSession));
        }
        else if (type == 2)
        {
            StartCoroutine(CaptureByRect(mRect, WXScene.WXSceneTimeline));
        }
    }


    IEnumerator CaptureByRect(Rect mRect, WXScene scene)
    {
        // Waiting for the end of the frame lets the hidden objects drop out of the rendered image
        // before ReadPixels runs.
        yield return new WaitForEndOfFrame();
        Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
        byte[] originBytes = mTexture.EncodeToPNG();
        Texture2D thumbTexture = ScaleTexture(mTexture, 100, 100);
        byte[] thumbBytes = thumbTexture.EncodeToPNG();
        Destroy(mTexture);
        Destroy(thumbTexture);
        pluginObject = new AndroidJavaClass(className).CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);
        pluginObject.Call("ShareImage", (int)scene, originBytes, thumbBytes);
        uiObjs.ForEach(ui => ui.SetActive(true));
    }

    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // Both increments reduce to one over the target size, so each thumbnail pixel samples the
        // source at its normalized column and row.
        float incX = ((1.0f / source.width) * ((float)source.width / targetWidth));
        float incY = ((1.0f / source.height) * ((float)source.height / targetHeight));
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }



}
