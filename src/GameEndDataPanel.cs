/*
 * Shows the end-of-match score table and lets the player return, play again or share a screenshot.
 * ShowSettle instantiates one row per sorted player under contentPanel and fills its texts, medal
 * icon, own-player highlight and MVP label. Sharing hides uiPanel and waits for the end of the
 * frame. It then captures the whole screen into a PNG plus a 100x100 thumbnail and passes both to
 * an Android plugin before restoring uiPanel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class GameEndDataPanel : MonoBehaviourBase
{
    public Text txtTitle;
    public GameObject contentPanel;
    public GameObject contentPanel2;
    public GameObject gameEndDataPanelItemPerfab;
    MeleeUIController muc;
    public Text labRank;
    public Text labName;
    public Text labKill;
    public Text labDead;
    public Text labScore;

    public Button btnCancel;
    public Button btnAgain;
    public Button btnShare1;
    public Button btnShare2;
    public GameObject uiPanel;

    void Start()
    {
        txtTitle.text = GameData.getText("47");
        labRank.text = GameData.getText("47");
        labName.text = GameData.getText("48");
        labKill.text = GameData.getText("45");
        labDead.text = GameData.getText("116");
        labScore.text = GameData.getText("117");
        btnCancel.transform.GetComponentInChildren<Text>().text = GameData.getText("118");
        btnAgain.transform.GetComponentInChildren<Text>().text = GameData.getText("119");

        // Custom rooms hide the play-again button, so only the return button leaves the screen.
        if (GlobalManager.CustomRoomEvent != RangerNet.CustomRoomEvent.None)
        {
            btnAgain.gameObject.SetActive(false);
        }
    }

    public void ShowSettle(List<TopItem> sortPlayers)
    {
        int mySort = 0;
        TopItem currentPlayer = sortPlayers.FirstOrDefault(a => a.IsMine);
        if (currentPlayer != null)
        {
            mySort = currentPlayer.Sort;
        }

        foreach (var sd in sortPlayers)
        {
            var sp = GameObject.Instantiate(gameEndDataPanelItemPerfab, contentPanel.transform);
            sp.transform.localScale = new Vector2(1, 1);

            var item = sp.GetComponent<GameEndDataPanelItem>();

            item.txtName.text = sd.Name;

            item.txtScore.text = sd.Score.ToString();
            item.txtSort.text = string.Empty;
            item.txtKill.text = sd.KillCount.ToString();
            item.txtDead.text = sd.DeadCount.ToString();
            item.txtSort.text = sd.Sort.ToString();

            // This is integer arithmetic. Score 500 with 5 kills and 2 deaths gives (500 - 200 +
            // 160) / 10 = 46. Score 100 with 5 kills gives -10, which is shown as 0, and division
            // truncates toward zero, so -5 / 10 is already 0.
            int cubeValue = (sd.Score - sd.KillCount * 40 + sd.DeadCount * 80) / 10;
            item.txtCube.text = (cubeValue >= 0 ? cubeValue : 0).ToString();

            // Places 1 to 3 get a medal sprite loaded from Resources; every other place hides the
            // icon.
            if (sd.Sort == 1)
            {
                var icon = Resources.Load<Sprite>("Graphics/UI/ui-top-one");
                item.imgSort.sprite = icon;
            }
            else if (sd.Sort == 2)
            {
                var icon = Resources.Load<Sprite>("Graphics/UI/ui-top-two");
                item.imgSort.sprite = icon;
            }
            else if (sd.Sort == 3)
            {
                var icon = Resources.Load<Sprite>("Graphics/UI/ui-top-three");
                item.imgSort.sprite = icon;
            }
            else
            {
                item.imgSort.gameObject.SetActive(false);
            }

            // The highlight and the MVP label are only switched on here, never off, so each row
            // otherwise keeps the prefab's state.
            if (sd.IsMine)
            {
                item.currentImage.gameObject.SetActive(true);
            }

            if (sd.IsMVP)
            {
                item.labMVP.gameObject.SetActive(true);
            }
        }
    }

    public void ButtonReturnClick()
    {
        GlobalManager.loadScene("Main");
        playSoundEffect("sound-ui-opera");
    }

    public void ButtonAgainClick()
    {
        GlobalManager.loadScene("Loading");
        playSoundEffect("sound-ui-opera");
    }

    public void OnShareButtonClick(int type)
    {
        uiPanel.SetActive(false);
        Rect mRect =new Rect(0,0,Screen.width,Screen.height);

        // Type 1 shares to WXSceneSession and type 2 to WXSceneTimeline.
        if (type == 1)
        {
            StartCoroutine(CaptureByRect(mRect, WXScene.WXSceneSession));
        }
        else if (type == 2)
        {
            StartCoroutine(CaptureByRect(mRect, WXScene.WXSceneTimeline));
        }
    }

    private string className = "com.belvotix.tankbattle2.MyPluginClass";
    AndroidJavaClass unity = null;
    AndroidJavaObject pluginObject;

    IEnumerator CaptureByRect(Rect mRect, WXScene scene)
    {
        // Pixels are read only after rendering finishes, so the captured frame is the one without
        // uiPanel.
        yield return new WaitForEndOfFrame();
        Texture2D mTexture = new Texture2D((int)mRect.width, (int)mRect.height, TextureFormat.RGB24, false);
        mTexture.ReadPixels(mRect, 0, 0);
        mTexture.Apply();
        // Both textures are encoded before being destroyed; the byte arrays are all the plugin
        // receives.
        byte[] originBytes = mTexture.EncodeToPNG();
        Texture2D thumbTexture = ScaleTexture(mTexture, 100, 100);
        byte[] thumbBytes = thumbTexture.EncodeToPNG();
        Destroy(mTexture);
        Destroy(thumbTexture);
        // The plugin instance is fetched from the Android class with this GameObject's name.
        // ShareImage then gets the scene as an int, the full PNG and the thumbnail.
        pluginObject = new AndroidJavaClass(className).CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);
        pluginObject.Call("ShareImage", (int)scene, originBytes, thumbBytes);
        uiPanel.SetActive(true);
    }

    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // incX reduces to 1 / targetWidth, so a 1920-wide source at width 100 gives (1/1920) *
        // (1920/100) = 0.01. Pixel index 250 maps to column 250 % 100 = 50 and row 250 / 100 = 2.
        // It is sampled bilinearly at UV (0.5, 0.02).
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
