/*
 * Routes ad requests and ad-event messages between game screens and the ad back end chosen at
 * startup. Start stores this component in onam and asks Facatory for an AdvertisementInterface;
 * the static Play, Close and Cache methods forward to it only when one exists. AcceptanceMessage
 * takes status strings, updates the loaded flags and, when an ad finishes, calls adsOnClose, which
 * grants the reward matching adsCategory and chargePointID. Callers must set those two statics
 * before showing the ad, because adsOnClose reads them only when the close message arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BelvoTix;
using AdUnion;

public class AdsMain : MonoBehaviour
{
    /// <summary>
    /// Shows each incoming message, plus any exception text caught in adsOnClose.
    /// </summary>
    public Text t;
    /// <summary>
    /// Panels during which a banner may stay up; see the 展示横幅 case in AcceptanceMessage.
    /// </summary>
    public List<GameObject> adsRangePanel = new List<GameObject>();

    /// <summary>
    /// Purchase point passed to Purchaser.AdsFinished for a Store reward; it must be set before the
    /// ad is shown.
    /// </summary>
    public static int chargePointID;
    //视频广告是否初始化成功 
    public static bool isLoad;

    public static bool isLoadVideo;
    public static bool isLoadScreen;
    public static bool isLoadBanner;
    /// <summary>
    /// Picks the reward branch in adsOnClose; it is not reset there, so it keeps its value for
    /// later close messages until a caller changes it.
    /// </summary>
    public static ADSSceneCategory adsCategory;

    /// <summary>
    /// Set to the most recently started instance in Start; static callers reach this component
    /// through it.
    /// </summary>
    public static AdsMain onam;
    public static AdvertisementInterface currentAD;

    // Start is called before the first frame update
    void Start()
    {
        onam = this;
        // Null when GlobalManager.SHOW_AD_ADVERTISEMENTS is neither 1 nor 2, which turns every
        // static ad call below into a no-op.
        currentAD = Facatory.GetInstence();
        if(currentAD != null)
        {
            // Reflects only whether a back end exists, not whether a video is cached; the
            // 缓存广告成功+视频 message also sets it.
            isLoadVideo = true;
        }
        else
        {
            isLoadVideo = false;
        }
    }

    /// <summary>
    /// Every case is empty, so caching does nothing for any type, with or without a back end.
    /// </summary>
    public static void CacheAdvertising(AdvertisementType advertisingType)
    {
        if (currentAD != null)
        {
            switch (advertisingType)
            {
                case AdvertisementType.激励视频:
                    break;
                case AdvertisementType.横幅:
                    break;
                case AdvertisementType.插屏:
                    break;
                case AdvertisementType.幕布:
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Maps 横幅 to banner, 插屏 to interstitial and 幕布 to video on the back end; 激励视频 and any other
    /// type do nothing.
    /// </summary>
    public static void PlayAdvertising(AdvertisementType advertisingType)
    {
        if (currentAD != null)
        {
            switch (advertisingType)
            {
                case AdvertisementType.激励视频:
                    break;
                case AdvertisementType.横幅:
                    currentAD.PlayAdvertisementBanner();
                    break;
                case AdvertisementType.插屏:
                    currentAD.PlayAdvertisementInter();
                    break;
                case AdvertisementType.幕布:
                    currentAD.PlayAdvertisementVideo();
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Only the banner can be closed through here; every other type is ignored.
    /// </summary>
    public static void CloseAdvertising(AdvertisementType advertisingType)
    {
        if (currentAD != null)
        {
            switch (advertisingType)
            {
                case AdvertisementType.激励视频:
                    break;
                case AdvertisementType.横幅:
                    currentAD.ClosAdvertisementBanner();
                    break;
                case AdvertisementType.插屏:
                    break;
                case AdvertisementType.幕布:
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// The display shows the message followed by isLoadScreen, for example 完成广告False. Messages are
    /// acted on only when running on Android; elsewhere they are just displayed.
    /// </summary>
    public void AcceptanceMessage(string message)
    {
        t.text = message + isLoadScreen;
        if (Application.platform == RuntimePlatform.Android)
        {
            switch (message)
            {
                case "广告初始化成功":
                    break;
                case "缓存广告成功+视频":
                    isLoadVideo = true;
                    break;
                case "缓存广告成功+横幅":
                    break;
                case "缓存广告成功+插屏":
                    isLoadScreen = true;
                    break;
                // Completion and 消失视频 both lead to adsOnClose, which grants the reward for the
                // current adsCategory.
                case "完成广告":
                    adsOnClose("关闭广告");
                    break;
                case "关闭广告+插屏":
                    break;
                case "关闭广告+横幅":
                    break;
                case "关闭广告+视频":
                    break;
                case "消失视频":
                    adsOnClose(message);
                    break;
                case "展示横幅":
                    // The banner stays only while at least one listed panel is active in the
                    // hierarchy: the first active panel returns early, while if none is active,
                    // for example two listed panels both hidden, the banner is closed. An empty
                    // list always closes it.
                    foreach (GameObject item in adsRangePanel)
                    {
                        if (item.activeInHierarchy)
                        {
                            return;
                        }
                    }
                    CloseAdvertising(AdvertisementType.横幅);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Grants the reward for adsCategory, logs an analytics event and saves the user data. Branches
    /// that look up an object without a null check throw when it is missing; the catch then appends
    /// the exception to t, and the save is skipped.
    /// </summary>
    public void adsOnClose(string state)
    {
        try
        {
            UserData ud = GlobalManager.getUserData();
            switch (adsCategory)
            {
                case ADSSceneCategory.None:
                    break;
                case ADSSceneCategory.Store:
                    Purchaser purchaser = FindObjectOfType<Purchaser>();
                    if (purchaser != null)
                    {
                        purchaser.AdsFinished(chargePointID);
                        if (chargePointID == 23)
                        {
                            Umeng.Analytics.Event("04");
                        }
                        else if (chargePointID == 24)
                        {
                            Umeng.Analytics.Event("05");
                        }
                    }
                    break;
                case ADSSceneCategory.Melee:
                    GameEndPanel gep2 = FindObjectOfType<GameEndPanel>();
                    if (gep2 != null)
                    {
                        gep2.AdsMeleeFinished();
                        Umeng.Analytics.Event("07");
                    }
                    break;
                case ADSSceneCategory.Team:
                    GameEndPanel gep = FindObjectOfType<GameEndPanel>();
                    if (gep != null)
                    {
                        gep.AdsTeamFinished();
                        Umeng.Analytics.Event("07");
                    }
                    break;
                case ADSSceneCategory.Supplies:
                    SuppliesLuckPanel slp = FindObjectOfType<SuppliesLuckPanel>();
                    slp.AdsFinished();
                    Umeng.Analytics.Event("06");
                    break;
                case ADSSceneCategory.Sign:
                    SigninPanel sign = FindObjectOfType<SigninPanel>();
                    sign.Signin(2);
                    Umeng.Analytics.Event("02");
                    break;
                case ADSSceneCategory.Customs:
                    DefenseWindow dw = FindObjectOfType<DefenseWindow>();
                    // The decremented play count is persisted by the save after the switch.
                    ud.DefensePlayCount--;
                    dw.StartDefenseHandle();
                    Umeng.Analytics.Event("09");
                    break;
                case ADSSceneCategory.Success:
                    AchievementPanelController apc = FindObjectOfType<AchievementPanelController>();
                    // Sets the item's ads value before invoking its reward handler, so the handler
                    // runs with that value in place.
                    apc.adsItem.ads = 2;
                    apc.adsItem.onBtnRewardReceiveClicked();
                    Umeng.Analytics.Event("08");
                    break;
                case ADSSceneCategory.Limited:
                    MainUIController muc = FindObjectOfType<MainUIController>();
                    muc.LimitedCloas();
                    Umeng.Analytics.Event("03");
                    break;
                case ADSSceneCategory.Force:
                    // Records on the user data that the forced ad was shown; the save below
                    // persists it.
                    ud.IsAdsShow = true;
                    Umeng.Analytics.Event("01");
                    break;
                default:
                    break;
            }
            // Runs for every category, None included, so the user data is saved even when nothing
            // changed.
            GlobalManager.saveUserData(ud);
        }
        catch (Exception e)
        {
            t.text += e.ToString();
        }
    }

    public static void LoadAds()
    {
        // Cleared before requesting a reload; the native load itself runs only on iOS, see
        // AdsManager.LoadAds.
        isLoad = false;
        AdsManager.LoadAds();
    }
}
