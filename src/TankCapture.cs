/*
 * Takes a full-screen picture from a dedicated camera and saves it as a PNG in persistent storage.
 * TakeCapture hides the ui and dust objects and enables the camera, then a coroutine renders one
 * frame into an offscreen texture, writes the file and restores the objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankCapture : MonoBehaviour {
    public Camera captureCamera;
    public GameObject ui;
    public GameObject dust;
    public void TakeCapture()
    {
        // Without a camera nothing is hidden or captured.
        if (captureCamera == null) return;

        ui.SetActive(false);
        dust.SetActive(false);
        captureCamera.gameObject.SetActive(true);

        StartCoroutine(CaptureCamera(captureCamera, new Rect(0, 0, Screen.width, Screen.height)));
    }

    IEnumerator CaptureCamera(Camera camera, Rect rect)
    {
        // Waits until the current frame has finished rendering before drawing the camera by hand.
        yield return new WaitForEndOfFrame();

        // 创建一个RenderTexture对象
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 0);
        // 临时设置相关相机的targetTexture为rt, 并手动渲染相关相机
        camera.targetTexture = rt;
        camera.Render();

        // 激活这个rt, 并从中中读取像素。
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);// 注：这个时候，它是从RenderTexture.active中读取像素
        screenShot.Apply();

        // 重置相关参数，以使用camera继续在屏幕上显示
        camera.targetTexture = null;
        RenderTexture.active = null; // added to avoid errors
        Destroy(rt);

        // 最后将这些纹理数据，成一个png图片文件
        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        // The file name is fixed, so each capture overwrites the previous one.
        string filename = Application.persistentDataPath + "/Screenshot.png";
        System.IO.File.WriteAllBytes(filename, bytes);
        Debug.Log(string.Format("截屏了一张照片: {0}", filename));

        ui.SetActive(true);
        dust.SetActive(true);
        captureCamera.gameObject.SetActive(false);
    }
}
