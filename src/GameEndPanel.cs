/*
 * First end-of-match screen, showing gold, experience and shard rewards. It has an optional ad
 * button and a next button that opens the data panel.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class GameEndPanel : MonoBehaviour
{
    public Text txtTitle;
    public Text txtGoldCount;
    public Text txtExpCount;
    public Text txtShardCount;
    public int goldCount;
    public int expCount;
    public int shardCount;
    public Text labGet;
    public Button btnKnow;
    public GameObject gameEndRankPanel;
    public GameObject gameEndDataPanel;
    public Text labVip;
    public Button btnAds;

    void Start()
    {
        labGet.text = GameData.getText("114");
        btnKnow.transform.GetComponentInChildren<Text>().text = GameData.getText("115");
    }

    void OnEnable()
    {
        // Each time the panel opens, a 横幅 ad is played. The ad button is offered only when AdsMain
        // reports a loaded video.
        AdsMain.PlayAdvertising(AdvertisementType.横幅);
        if (AdsMain.isLoadVideo)
        {
            btnAds.gameObject.SetActive(true);
        }
        else
        {
            btnAds.gameObject.SetActive(false);
        }
    }

    public void ButtonNextClick()
    {
        this.gameObject.SetActive(false);
        this.gameEndDataPanel.GetComponent<UIPanelBase>().Show();
    }

    public void ButtonAdsClick(int isads)
    {
        btnAds.gameObject.SetActive(false);
        // The int from the button becomes the ADSSceneCategory, set before the 视频 ad plays. The
        // button is hidden first, so it works once per opening.
        AdsMain.adsCategory = (ADSSceneCategory)isads;
        AdsMain.PlayAdvertising(AdvertisementType.视频);
        GlobalManager.isAdvertisement = true;
    }

    public void AdsMeleeFinished()
    {
        // Each reward is added once more and the texts show double the stored count, so goldCount
        // 50 adds 50 and displays 100.
        GlobalManager.AddGold(goldCount);
        GlobalManager.AddShareCount(shardCount);
        GlobalManager.AddLevelExperience(expCount);
        txtGoldCount.text = (this.goldCount * 2).ToString();
        txtShardCount.text = (this.shardCount * 2).ToString();
        txtExpCount.text = (this.expCount * 2).ToString();
    }

    public void AdsTeamFinished()
    {
        GlobalManager.AddGold(goldCount);
        // The team variant leaves shards untouched.
        GlobalManager.AddLevelExperience(expCount);
        txtGoldCount.text = (this.goldCount * 2).ToString();
        txtExpCount.text = (this.expCount * 2).ToString();
    }
}
