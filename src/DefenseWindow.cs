using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Entry window of Defense mode: five plays a day (MainUIController resets the count each day), one
/// more after a video.
/// </summary>
public class DefenseWindow : UIPanelBase
{
    public const int MAX_PLAY_COUNT = 5;

    public Text txtPlayCount;
    public Button btnStart;
    public Button btnAds;

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        int left = MAX_PLAY_COUNT - GlobalManager.getUserData().DefensePlayCount;
        if (left < 0)
        {
            left = 0;
        }
        txtPlayCount.text = left + "/" + MAX_PLAY_COUNT;
        btnStart.gameObject.SetActive(left > 0);
        btnAds.gameObject.SetActive(left == 0 && AdsMain.isLoadVideo);
    }

    /// <summary>
    /// Start button; AdsMain calls it after a video, having given a play back.
    /// </summary>
    public void StartDefenseHandle()
    {
        UserData user = GlobalManager.getUserData();
        if (user.DefensePlayCount >= MAX_PLAY_COUNT)
        {
            Refresh();
            return;
        }
        user.DefensePlayCount++;
        GlobalManager.saveUserData(user);
        FindObjectOfType<MainUIController>().startDefense();
    }

    public void PlayAdsClick()
    {
        AdsMain.adsCategory = ADSSceneCategory.Customs;
        AdsMain.PlayAdvertising(AdvertisementType.视频);
    }
}
