using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement row: progress, and the gold reward to claim once cleared (double after an ad).
/// </summary>
public class AchievementPanelItem : MonoBehaviour
{
    public Text txtTitle;
    public Text txtDescription;
    public Text txtProgress;
    public Text txtReward;
    public Slider progressSlider;
    public Button rewardButton;
    public Button adButton;

    public event Action<int> onRewardReceived;

    [NonSerialized] public AchievementPanelController apc;
    [NonSerialized] public AchievementProgress progress;
    [NonSerialized] public bool isRewardReceived;
    /// <summary>
    /// Reward multiplier; set to 2 after a finished ad.
    /// </summary>
    [NonSerialized] public int ads = 1;

    private AchievementData data;

    void Start()
    {
        rewardButton.onClick.AddListener(onBtnRewardReceiveClicked);
        adButton.onClick.AddListener(onBtnAdsClicked);
    }

    public void setData(AchievementData data, AchievementProgress progress, bool isRewardReceived)
    {
        this.data = data;
        txtTitle.text = data.Title;
        txtDescription.text = data.Description;
        txtProgress.text = progress.ProgressDisplay;
        progressSlider.value = progress.Progress;
        txtReward.text = data.RewardGoldCoins.ToString();
        rewardButton.interactable = progress.IsCleared && !isRewardReceived;
    }

    public void onBtnRewardReceiveClicked()
    {
        if (!progress.IsCleared || isRewardReceived)
        {
            return;
        }
        int gold = data.RewardGoldCoins * ads;
        ads = 1;
        isRewardReceived = true;
        // AddGold saves the profile with the claimed id.
        GlobalManager.getUserData().RewardedAchievements.Add(data.ID);
        GlobalManager.AddGold(gold);
        rewardButton.interactable = false;
        adButton.gameObject.SetActive(false);
        if (onRewardReceived != null)
        {
            onRewardReceived(gold);
        }
    }

    /// <summary>
    /// Plays a video; AdsMain then claims this row with double gold.
    /// </summary>
    public void onBtnAdsClicked()
    {
        if (!progress.IsCleared || isRewardReceived)
        {
            return;
        }
        apc.adsItem = this;
        AdsMain.adsCategory = ADSSceneCategory.Success;
        AdsMain.PlayAdvertising(AdvertisementType.视频);
    }
}
