/*
 * Runs the main menu scene. Start fills the player header (name, level, VIP badge, avatar, rank
 * icon, currencies), slides the menu widgets in, makes sure a persistent NetManager object exists,
 * and does date bookkeeping against GlobalManager.serverDateStr: a check-in prompt, the daily
 * defense reset, the weekly rank gold, and the inactivity star loss. It stamps LastPlayTime only
 * after those checks have read it. The public methods are button handlers that either show a panel
 * through UIPanelBase or pick a game mode, which means loading a scene offline through the Loading
 * scene or opening the match panel and connecting. Update polls the limited-time gift state,
 * handles the back key, and finishes the user registration that ShowRankPanel starts on a
 * background delegate. Hand-off uses the isDone and createUserResult fields, and AdsTimeDown,
 * repeated every second, drives the gift countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GemTD_API.Communication.Response;
using System.Text;
using BelvoTix;

/// <summary>
/// The panels and widgets are set in the inspector. Most handlers dereference them with no null
/// check; only txtName and previewPanel are tested before use.
/// </summary>
public class MainUIController : MonoBehaviourBase
{
    /// <summary>
    /// 广告开放时间间隔
    /// </summary>
    private const int AD_INTERVAL_TIME = 600;

    public AudioClip bgmClip;
    public SceneFader sceneFader;
    public GameObject mainSetPanel;
    public GameObject tankFactoryPanel;
    public GameObject rankPanel;
    public GameObject loadingPanel;
    public Text labRank;
    public Image iconRank;
    public Image iconRankStar;
    public GameObject verInvitePanel;

    public GameObject invitePanel;
    public GameObject runePanel;
    public GameObject achievmentPanel;
    public GameObject gemBuyPanel;
    public GameObject goldBuyPanel;
    public Text txtName;
    public Text txtLevel;
    public Image avatar;
    public Image imageVip;
    public Text txtGold;
    public Text txtGem;
    public Text txtShard;
    public GameObject btnAds;
    public Button btnGoldAds;
    public Text txtAdTime;
    public Button btnVer;
    public Image progressImage;
    public Text newFriendRequestCountText;

    public GameObject previewPanel;
    public GameObject moreButtonPanel;
    public GameObject matchBattlePanel;
    public GameObject tank1Obj;
    public GameObject trainButton;
    public GameObject defenseButton;
    public GameObject teamButton;
    public GameObject royaleButton;
    public GameObject bottomPanel;
    public GameObject customRoomPanel;
    public GameObject joinRoomPanel;
    public GameObject customSelectPanel;
    public GameObject signinPanel;
    public GameObject defenseWindow;
    public GameObject friendPanel;
    public GameObject suppliesPanel;
    public GameObject storePanel;
    public GameObject defenseModeTip;
    public GameObject teamModeTip;
    public GameObject royaleModeTip;
    const string RewardedPlacementId = "rewardedVideo";
    private ShowADCategory adCategory;

    public Text labDefenseTips;
    public Text labTeamTips;
    public Text labRoyaleTips;

    public GameObject mleeIntroduction;
    public GameObject teamIntroduction;
    public GameObject royaleIntroduction;

    /// <summary>
    /// Used only once in Start, for the EnterGame event, guarded by GlobalManager.isUploadData.
    /// </summary>
    public EventHandle eh;//埋点事件处理逻辑

    /// <summary>
    /// Set once ADHandle has worked out the gift state; while it is true, ADHandle does nothing in
    /// later frames. LimitedCloas clears it so the next frame recomputes the wait.
    /// </summary>
    bool isShowedAd;
    /// <summary>
    /// Seconds left in the gift countdown. ADHandle sets it and AdsTimeDown decrements it once per
    /// second.
    /// </summary>
    private int RemainingSecond;
    List<FriendMessageInfo> friendRequests = new List<FriendMessageInfo>();
    /// <summary>
    /// True while AdsTimeDown should count down. ADHandle sets it from the elapsed time, and
    /// AdsTimeDown clears it when the count reaches zero.
    /// </summary>
    private bool IsStartADTime = true;
    /// <summary>
    /// HideMoreButtonPanel only runs its slide animation while this is true.
    /// </summary>
    private bool isMoreButtonsPanelShown;
    /// <summary>
    /// Disabled while the gift countdown runs and enabled when the wait is over; lptm below is the
    /// label that shows either the mm:ss countdown or the ready text.
    /// </summary>
    public Button lp;
    public Text lptm;

    /// <summary>
    /// Written by UpdateUser on the thread the delegate's BeginInvoke uses and polled by Update on
    /// the main thread. It is volatile so that write is seen; createUserResult is written before
    /// it, so Update reads a settled result once isDone is true.
    /// </summary>
    private volatile bool isDone;
    private bool createUserResult;
    private bool isPaused;

    private void Start()
    {
        // Hidden until ADHandle finds a loaded video and decides whether the gift is ready or
        // still counting down.
        lp.gameObject.SetActive(false);
        var user = GlobalManager.getUserData();
        // txtLevel is set inside the same guard, so it is only touched when txtName is assigned.
        if (txtName != null)
        {
            txtName.text = user.Name;
            txtLevel.text = "Lv" + user.Level.ToString();
        }

        if (user.IsVip == 1)
            imageVip.gameObject.SetActive(true);
        else
            imageVip.gameObject.SetActive(false);
        // An empty or null URL skips the download and leaves the avatar image as it is.
        if (!String.IsNullOrEmpty(user.HeadImgUrl))
        {
            AsyncImageDownload.Instance.SetAsyncImage(user.HeadImgUrl, avatar);
        }
        // Fills the rank title, rank and star sprites, and the gold, gem and shard texts from the
        // saved user.
        InitUserInfo();

        List<TankData> tankDatas = GameData.getAllData<TankData>();

        playBackGroundMusic(bgmClip);
        btnGoldAds.gameObject.SetActive(false);

        // Each mode button slides from x=1207 to x=627 over 0.5 s; the delays 0, 0.2 and 0.4 make
        // the three buttons arrive one after another.
        AnimSystem.UguiMove(trainButton, new Vector3(1207f, 201.85f, 0f), new Vector3(627f, 201.85f, 0f), 0.5f, 0f, InterpType.OutQuart, false, RepeatType.Once, -1, null, null);
        AnimSystem.UguiMove(teamButton, new Vector3(1207f, 0.2503052f, 0f), new Vector3(627f, -0.2503052f, 0f), 0.5f, 0.2f, InterpType.OutQuart, false, RepeatType.Once, -1, null, null);
        AnimSystem.UguiMove(royaleButton, new Vector3(1207f, -202.35f, 0f), new Vector3(627f, -202.35f, 0f), 0.5f, 0.4f, InterpType.OutQuart, false, RepeatType.Once, -1, null, null);
        // The bottom bar rises from y=-140 to 0 while the tank model moves in from the left.
        AnimSystem.UguiMove(bottomPanel, new Vector3(0f, -140f, 0f), new Vector3(0f, 0f, 0f), 0.5f, 0f, InterpType.Default, false, RepeatType.Once, -1, null, null);
        AnimSystem.UguiMove(tank1Obj, new Vector3(-300f, 83f, 0f), new Vector3(-83f, 53f, 0f), 0.5f, 0f, InterpType.OutQuart, false, RepeatType.Once, -1, null, null);

        showLevelProgress();

        showFriendRequest();

        // Reuses a NetManager object (found by tag) that survived an earlier scene load. The
        // prefab is only instantiated and marked DontDestroyOnLoad when none exists, so coming
        // back to the menu does not make duplicates.
        var NetManager = GameObject.FindGameObjectWithTag("NetManager");
        if (NetManager == null)
        {
            var NetManagerPrefab = Resources.Load<GameObject>("NetManager");
            var newNetManager = GameObject.Instantiate(NetManagerPrefab);
            DontDestroyOnLoad(newNetManager);
        }

        // The network layer is identified by the device's unique id and the saved player name;
        // isInBattleScene is cleared because this is the menu scene.
        RangerNet.RangerNetwork.userID = SystemInfo.deviceUniqueIdentifier;
        RangerNet.RangerNetwork.playerName = user.Name;
        RangerNet.RangerHandle.isInBattleScene = false;

        // Keep this order: RefreshDefensePlayCount and SegmentTimeReduced compare against
        // user.LastPlayTime, which is overwritten with today's date further down only after they
        // have run.
        CheckinHandel();
        RefreshDefensePlayCount();
        // Clears the selected mode so that only a start button below chooses one.
        GlobalManager.modeCategory = ModeCategory.None;

        SegmentReward();

        SegmentTimeReduced();

        // Stamped after the date checks so the next launch compares against today.
        user.LastPlayTime = GlobalManager.serverDateStr;
        GlobalManager.saveUserData(user);

        // Clears the offline flag that the offline branches of StartMelee, startTeam and
        // startRoyale set before leaving the scene.
        RangerNet.RangerNetwork.OffLine = false;
        // A forced video is only played when a video is loaded, the global isAdvertisement flag is
        // false, the user has at least 2 total plays and IsAdsShow is false. The flag is reset
        // afterwards whether or not the ad played.
        if (AdsMain.isLoadVideo)
        {
            //handel ad logic
            if (GlobalManager.isAdvertisement == false && user.TotalPlayCount % 1 == 0 && user.TotalPlayCount >= 2 && !user.IsAdsShow)
            {
                AdsMain.adsCategory = ADSSceneCategory.Force;
                AdsMain.PlayAdvertising(AdvertisementType.视频);
            }
            GlobalManager.isAdvertisement = false;
        }

        // From now on AdsTimeDown runs every second, starting at once.
        InvokeRepeating("AdsTimeDown", 0, 1);

        // The flag is set right after sending, so later Start calls skip EnterGame while
        // GlobalManager.isUploadData stays true.
        if (!GlobalManager.isUploadData)
        {
            eh.EnterGame(user.OpenId.ToString(), user.Name);
            GlobalManager.isUploadData = true;
        }
    }

    /// <summary>
    /// 防守模式每日5局重置处理
    /// </summary>
    void RefreshDefensePlayCount()
    {
        // The dates are compared as plain strings, so any change of day resets the daily defense
        // count to 0. This relies on Start not having stamped LastPlayTime yet.
        var user = GlobalManager.getUserData();
        string dateNow = GlobalManager.serverDateStr;
        if (user.LastPlayTime != dateNow)
        {
            user.DefensePlayCount = 0;
            GlobalManager.saveUserData(user);
        }
    }

    /// <summary>
    /// 段位每周奖励
    /// </summary>
    void SegmentReward()
    {
        // When SegmentRewardDate is empty, only today's date is recorded and nothing is granted.
        // Later, the gold is offered once elapsed.Days, which counts whole days, reaches 7; a
        // stamp 6 days old gives nothing.
        var user = GlobalManager.getUserData();
        if (!String.IsNullOrEmpty(user.SegmentRewardDate))
        {
            DateTime timeNow = DateTime.ParseExact(GlobalManager.serverDateStr, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            DateTime oldTime = DateTime.ParseExact(user.SegmentRewardDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan elapsed = timeNow.Subtract(oldTime);
            if (elapsed.Days >= 7)
            {
                var addGold = GetSegmentRewardByRank();
                string messageText = string.Format("段位[{0}]奖励，金币{1}个！", GlobalManager.GetRankTitle(user.Rank), addGold);
                TipsUtils.ShowConifrmPanel(messageText,
                    () =>
                    {
                        // Gold and the new stamp are saved only on confirm. Cancelling keeps the
                        // old date, so the offer comes back on the next Start.
                        GlobalManager.AddGold(addGold);
                        user.SegmentRewardDate = GlobalManager.serverDateStr;
                        GlobalManager.saveUserData(user);
                        return;
                    },
                    () =>
                    {
                        return;
                    },
                    false);
            }
        }
        else
        {
            user.SegmentRewardDate = GlobalManager.serverDateStr;
            GlobalManager.saveUserData(user);
        }
    }
    /// <summary>
    /// 礼包装饰领取
    /// </summary>
    public void GetGiftBag()
    {
        TipsUtils.ShowConifrmPanel("确定领取500金币、200能量碎片,獠牙、气球、头盔装饰？",
                        () =>
                        {
                            // Sets isGetGiftBag to 2 and hides the claim button in the
                            // more-buttons panel. It then grants 500 gold and 200 shards, passes
                            // the id "16" to the store Purchaser's purchase-success method for the
                            // decorations, and shows a toast.
                            var user = GlobalManager.getUserData();
                            user.isGetGiftBag = 2;
                            moreButtonPanel.GetComponent<MoreButtonsPanelViewModel>().getGiftBagButton.gameObject.SetActive(false);
                            GlobalManager.AddGold(500);
                            GlobalManager.AddShareCount(200);
                            Purchaser purchaser = storePanel.GetComponent<Purchaser>();
                            purchaser.MiGuBuySuccess("16");
                            TipsManager.Show("已领取!", null);
                            return;
                        },
                        () =>
                        {
                            return;
                        },
                        true);
    }

    /// <summary>
    /// 根据等级获取段位奖励数量
    /// </summary>
    /// <returns></returns>
    int GetSegmentRewardByRank()
    {
        // Each rank band is 12 wide, except the last. Ranks 0–11 give 20 gold, 12–23 give 40,
        // 24–35 give 60, 36–47 give 80 and 48–56 give 100; for example rank 30 gives 60. A rank
        // outside 0–56 yields 0.
        var user = GlobalManager.getUserData();
        int gold = 0;
        int rank = user.Rank;
        if (rank >= 0 && rank <= 11)//青铜
        {
            gold = 20;
        }
        else if (rank >= 12 && rank <= 23)//白银
        {
            gold = 40;
        }
        else if (rank >= 24 && rank <= 35)//黄金
        {
            gold = 60;
        }
        else if (rank >= 36 && rank <= 47)//钻石
        {
            gold = 80;
        }
        else if (rank >= 48 && rank <= 56)//至尊
        {
            gold = 100;
        }
        return gold;
    }

    /// <summary>
    /// 段位每两周减段位星
    /// </summary>
    void SegmentTimeReduced()
    {
        // Reads LastPlayTime before Start overwrites it. The notice appears when 14 or more whole
        // days have passed since the last play, and an empty LastPlayTime skips the check.
        var user = GlobalManager.getUserData();
        string lastTime = user.LastPlayTime;
        if (!String.IsNullOrEmpty(lastTime))
        {
            DateTime timeNow = DateTime.ParseExact(GlobalManager.serverDateStr, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            DateTime oldTime = DateTime.ParseExact(lastTime, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
            TimeSpan elapsed = timeNow.Subtract(oldTime);
            if (elapsed.Days >= 14)
            {
                string messageText = "由于长时间没有登陆，段位下降！";
                TipsUtils.ShowConifrmPanel(messageText,
                    () =>
                    {
                        // The 12 stars are only taken when the player confirms the notice; the
                        // cancel callback does nothing.
                        GlobalManager.AddStar(-12);
                        return;
                    },
                    () =>
                    {
                        return;
                    },
                    false);
            }
        }
    }

    void CheckinHandel()
    {
        // Both dates are yyyyMMdd strings, so as integers a later day is always larger; for
        // example, one day later gives a positive difference. The sign-in panel opens whenever the
        // server date is past CheckinTime. ParseExact throws if CheckinTime is missing or not in
        // that form.
        var user = GlobalManager.getUserData();
        int curtime = Convert.ToInt32(GlobalManager.serverDateStr);
        int lasttime = Convert.ToInt32(user.CheckinTime);
        DateTime curLoginTime = DateTime.ParseExact(GlobalManager.serverDateStr, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        DateTime lastLoginTime = DateTime.ParseExact(user.CheckinTime, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        TimeSpan sp = curLoginTime.Subtract(lastLoginTime);

        if (curtime - lasttime > 0)
        {
            showSigninPanel();
        }
    }

    public void showFriendRequest()
    {
        // Guests make no request, and the badge is left as it is.
        if (GlobalManager.getUserData().IsGuest)
        {

            return;
        }
        try
        {
            // The request returns its result directly, so it runs on the main thread before the
            // badge is updated. Any exception is caught and shown as the localized text with key
            // 78.
            Response<List<FriendMessageInfo>> response_FriendRequest = ApiManager.FriendRequestList();
            friendRequests = response_FriendRequest.Data;
            // The badge shows the count, or empty text for zero; the badge's parent object is only
            // active when the count is above 0.
            newFriendRequestCountText.text = response_FriendRequest.Data.Count > 0 ? response_FriendRequest.Data.Count.ToString() : string.Empty;
            if (response_FriendRequest.Data.Count > 0)
                newFriendRequestCountText.transform.parent.gameObject.SetActive(true);
            else
                newFriendRequestCountText.transform.parent.gameObject.SetActive(false);
        }
        catch (Exception err)
        {
            TipsManager.Show(GameData.getText("78"));
            return;
        }
    }

    void showLevelProgress()
    {
        // Level 30 gets a full bar. Any other level scales the bar by current exp over that
        // level's Experience in GradeData, for example 150/600 = 0.25, clamped to 1. First throws
        // if no GradeData row has this level.
        var user = GlobalManager.getUserData();
        int level = user.Level;
        if (level == 30)//achevied the highist level, set the progress bar to be full
        {
            progressImage.transform.localScale = new Vector2(1, 1);
        }
        else
        {
            List<GradeData> gradeDatas = GameData.getAllData<GradeData>();
            var currentLevelData = gradeDatas.First(g => g.Level == level);
            int maxExp = currentLevelData.Experience;
            int curExp = user.Experience;
            float scale = (float)curExp / maxExp;
            if (scale > 1)
                scale = 1;
            progressImage.transform.localScale = new Vector2(scale, 1);
        }
    }

    void ADHandle()
    {

        // Called every frame from Update, but only works while isShowedAd is false. With no video
        // loaded it hides the gift widgets and checks again on the next frame.
        if (!isShowedAd)
        {
            try
            {
                if (AdsMain.isLoadVideo)
                {
                    lp.gameObject.SetActive(true);
                    lptm.gameObject.SetActive(true);
                    UserData user = GlobalManager.getUserData();
                    // AdsTime is parsed with the current culture, the same way LimitedCloas writes
                    // it with DateTime.Now.ToString(). An empty or unparsable value throws into
                    // the catch below, which leaves isShowedAd false, so the check runs again next
                    // frame.
                    DateTime oldTime = DateTime.Parse(user.AdsTime);
                    DateTime curTime = DateTime.Now;
                    // Time since the last gift; the remaining wait is AD_INTERVAL_TIME minus it, e.g.
                    // 600 - 450 = 150 seconds.
                    int elapsedSeconds = (int)(curTime - oldTime).TotalSeconds;
                    // Still waiting: the countdown starts from the remaining seconds and the
                    // button stays disabled until AdsTimeDown reaches zero.
                    if (elapsedSeconds < AD_INTERVAL_TIME)
                    {
                        IsStartADTime = true;
                        RemainingSecond = (AD_INTERVAL_TIME - elapsedSeconds);
                        lp.enabled = false;
                    }
                    else
                    {
                        // The interval is over, so no countdown is needed and the button is
                        // enabled with the ready label right away.
                        IsStartADTime = false;
                        lptm.text = "限时礼包";
                        lp.enabled = true;
                    }

                    // Marks the state as decided, so the work above is not repeated every frame.
                    isShowedAd = true;
                }
                else
                {
                    lp.gameObject.SetActive(false);
                    lptm.gameObject.SetActive(false);
                }
            }
            catch (Exception err)
            {

            }
        }
    }
    private void AdsTimeDown()
    {
        // Decrements first, then formats as two-digit minutes and seconds. For example, 150
        // becomes 149, which is 2 minutes and 29 seconds and shows as 02:29. Reaching 0 or below
        // stops the countdown and enables the button.
        if (IsStartADTime)
        {
            RemainingSecond--;
            if (RemainingSecond > 0)
            {
                int m = RemainingSecond / 60;
                int s = RemainingSecond % 60;
                lptm.text = String.Format("{0}:{1}", string.Format("{0:D2}", m), string.Format("{0:D2}", s));
            }
            else
            {
                IsStartADTime = false;
                lptm.text = "限时礼包";
                lp.enabled = true;
            }

        }
    }

    public void InitUserInfo()
    {
        // Looks for the ladder tier whose range holds the user's rank. Tier i covers ranks from
        // its Rank up to, but not including, the next tier's Rank; the last tier covers everything
        // from its Rank up. The loop reads the list in order, so it needs the tiers ascending by
        // Rank.
        var user = GlobalManager.getUserData();
        int rank = user.Rank;
        List<LadderLevelData> ladderLevelData = GameData.getAllData<LadderLevelData>();
        LadderLevelData _ladderLevelData = new LadderLevelData();
        int totalStarCount = 0;
        int currentStarCount = 0;
        for (int i = 0; i < ladderLevelData.Count; i++)
        {
            if (i != (ladderLevelData.Count - 1))
            {
                // Example: with tiers at 0, 12 and 24 and rank 14, the tier at 12 matches, and the
                // star count below is 14 - 12 = 2. If no tier matches, the new LadderLevelData
                // made above is used.
                if (rank >= ladderLevelData[i].Rank && rank < ladderLevelData[i + 1].Rank)
                {
                    _ladderLevelData = ladderLevelData[i];
                    totalStarCount = ladderLevelData[i + 1].Rank - ladderLevelData[i].Rank;
                    break;
                }
            }
            else
            {
                if (rank >= ladderLevelData[i].Rank)
                {
                    _ladderLevelData = ladderLevelData[i];
                }
            }
        }

        currentStarCount = user.Rank - _ladderLevelData.Rank;


        labRank.text = _ladderLevelData.Title;
        // The sprites are found by path: rank_0 followed by the tier ID, and star- followed by the
        // number of stars within the tier.
        iconRank.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/rank_0" + _ladderLevelData.ID);
        iconRankStar.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/star-" + currentStarCount);

        txtGold.text = user.Gold.ToString();
        txtGem.text = user.CurrencyGem.ToString();
        txtShard.text = user.ShardCount.ToString();
    }

    public void hideFactoryPanel()
    {
        tankFactoryPanel.gameObject.GetComponent<UIPanelBase>().Hide();
    }

    public void ShowRankPanel()
    {
        // With no stored DeviceID, the user is first registered on a background thread through the
        // delegate's BeginInvoke, and the loading panel stays up. When Update sees isDone after a
        // success, it saves the DeviceID and calls this method again, which then takes the else
        // branch.
        var user = GlobalManager.getUserData();
        string playerName = string.Empty;
        if (PlayerPrefs.HasKey(GlobalManager.playerNamePrefKey))
            playerName = PlayerPrefs.GetString(GlobalManager.playerNamePrefKey);

        string imageName = string.Empty;
        if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
            imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);

        if (String.IsNullOrEmpty(user.DeviceID))
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;
            AsyncEventHandler updateUserHandler = new AsyncEventHandler(UpdateUser);
            updateUserHandler.BeginInvoke(deviceID, playerName, imageName, null, null);
            loadingPanel.SetActive(true);
        }
        else
        {
            rankPanel.gameObject.GetComponent<UIPanelBase>().Show();
            RankPanel rankPanelController = rankPanel.GetComponent<RankPanel>();
            rankPanelController.showLadderRank();
        }
    }

    public void ShowVerInvitePanel()
    {
        verInvitePanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowInvitePanel()
    {
        invitePanel.GetComponent<UIPanelBase>().Show();
        invitePanel.GetComponent<InvitePanel>().InviteInit();
    }

    public void ShowRunePanel()
    {
        runePanel.GetComponent<UIPanelBase>().Show();
        runePanel.GetComponent<RunePanelController>().Init();
    }

    public void ShowConfigPanel()
    {
        mainSetPanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowMatchBattlePanel()
    {
        matchBattlePanel.GetComponent<UIPanelBase>().Show();
        MatchBattlePanel matchBattlePanelController = matchBattlePanel.GetComponent<MatchBattlePanel>();
        matchBattlePanelController.Refresh();
    }

    public void ShowCustomRoomPanel()
    {
        customRoomPanel.GetComponent<UIPanelBase>().Show();
        var customRoomPanelController = customRoomPanel.GetComponent<CustomRoom>();
        customRoomPanelController.Refresh();
    }

    public void ShowJoinCustomRoomPanel()
    {
        joinRoomPanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowCustomSelectPanel()
    {
        customSelectPanel.GetComponent<UIPanelBase>().Show();
    }

    public void CustomButtonClick()
    {
        ShowCustomSelectPanel();
    }

    public void ShowTankSelectPanel()
    {
        tankFactoryPanel.GetComponent<UIPanelBase>().Show();
        // This assigns the close callback rather than adding one, so each opening replaces it. On
        // close, the main tank preview is shown again if it exists.
        tankFactoryPanel.GetComponent<TankSelectPanelUIController>().onClose = () =>
        {
            if (previewPanel != null)
            {
                previewPanel.GetComponent<MainTankPreview>().showPeview(true);
            }
        };
    }

    public void showGemBuyPanel()
    {
        gemBuyPanel.GetComponent<UIPanelBase>().Show();
    }

    public void showGoldBuyPanel()
    {
        goldBuyPanel.GetComponent<UIPanelBase>().Show();
    }
    public void showSigninPanel()
    {
        signinPanel.GetComponent<UIPanelBase>().Show();
    }
    public void ShowSuppliesPanel()
    {
        suppliesPanel.GetComponent<UIPanelBase>().Show();
    }
    public void ShowStorePanel(int? id = null)
    {
        storePanel.GetComponent<UIPanelBase>().Show();
        // A null id lists all merchandise; a value shows only that category.
        if (id != null)
            storePanel.GetComponent<Purchaser>().PartialCategoryDisplayCommodities((int)id);
        else
            storePanel.GetComponent<Purchaser>().AllMerchandiseDisplayed();
    }

    public void ShowGivenStorePanel(int id)
    {
        storePanel.GetComponent<UIPanelBase>().Show();
        storePanel.GetComponent<Purchaser>().PartialCategoryDisplayCommodities(id);
    }

    public void ShowStorePanelAll()
    {
        // Shows the store without calling either Purchaser listing method, so nothing here changes
        // which goods are listed.
        storePanel.GetComponent<UIPanelBase>().Show();
    }
    public void ShowMorebuttonPanel()
    {
        moreButtonPanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowFriendPanel()
    {
        var user = GlobalManager.getUserData();
        if (user.IsGuest)
        {
            TipsManager.Show("游客不能使用好友功能~");
            return;
        }
        // The panel is activated, and the sound played, only when the panel is not already active.
        if (!friendPanel.activeInHierarchy)
        {
            friendPanel.gameObject.SetActive(true);
            playSoundEffect("sound-ui-opera");
        }
    }

    public void HideMoreButtonPanel()
    {
        if (!isMoreButtonsPanelShown)
            return;
        // Slides the panel from x=-432 to x=17 over 0.35 s, then clears the flag so a second call
        // does nothing.
        AnimSystem.UguiMove(moreButtonPanel, new Vector3(-432f, 0f, 0f), new Vector3(17f, 0f, 0f), 0.35f, 0f, InterpType.Default, false, RepeatType.Once, -1, null, null);
        isMoreButtonsPanelShown = false;
    }

    //广告
    public void CloseAdvertisement()
    {
        AdsMain.CloseAdvertising(AdvertisementType.横幅);
    }

    /// <summary>
    /// 限时礼包点击事件
    /// </summary>
    public void LimitedPackage()
    {
        // Sets adsCategory before playing the video, as Start does with Force for the forced ad.
        AdsMain.adsCategory = ADSSceneCategory.Limited;
        AdsMain.PlayAdvertising(AdvertisementType.视频);
    }

    /// <summary>
    /// 限时礼包发送奖励
    /// </summary>
    public void LimitedCloas()
    {

        // Stamps AdsTime with local time, the clock ADHandle compares against, so a new 600-second
        // wait starts. Clearing isShowedAd makes the next Update recompute the countdown. It then
        // grants 300 gold and 75 shards.
        var user = GlobalManager.getUserData();
        user.AdsTime = System.DateTime.Now.ToString();
        GlobalManager.saveUserData(user);
        isShowedAd = false;
        GlobalManager.AddGold(300);
        GlobalManager.AddShareCount(75);
        TipsManager.Show("+300金币  +75能量碎片");
    }
    //游戏内容

    public void StartMelee()
    {
        // Falls back to offline play when there is no network, the user is a guest, or the game
        // server is not connected. In that case the Loading scene is told to open Melee and the
        // offline flag is set. Otherwise the match panel opens with a Create room event for Melee
        // and a connection is started.
        if (Application.internetReachability == NetworkReachability.NotReachable || GlobalManager.getUserData().IsGuest || !RangerNet.RangerNetwork.Connected)
        {
            GlobalManager.loadingSceneName = "Melee";
            sceneFader.FadeTo("Loading");
            GlobalManager.modeCategory = ModeCategory.Melee;
            GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
            RangerNet.RangerNetwork.OffLine = true;
            playSoundEffect("sound-ui-opera");
        }
        else
        {
            GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.Create;
            GlobalManager.MatchBattleModeCategory = ModeCategory.Melee;
            ShowMatchBattlePanel();
            GlobalManager.modeCategory = ModeCategory.MatchCustom;
            RangerNet.RangerNetwork.Connect();

        }
        // The introduction panel is hidden in both branches.
        mleeIntroduction.gameObject.SetActive(false);
        playSoundEffect("sound-ui-opera");
    }

    public void IntroductionMlee()
    {
        mleeIntroduction.gameObject.SetActive(true);
    }
    public void IntroductionTeam()
    {
        teamIntroduction.gameObject.SetActive(true);
    }
    public void IntroductionRoyale()
    {
        royaleIntroduction.gameObject.SetActive(true);
    }

    public void startTraining()
    {
        // Training always goes through the Loading scene, with the target scene name set before
        // the fade.
        GlobalManager.loadingSceneName = "Training";
        sceneFader.FadeTo("Loading");
        GlobalManager.modeCategory = ModeCategory.Training;
        playSoundEffect("sound-ui-opera");
    }

    public void ShowDefenseWindow()
    {
        defenseWindow.GetComponent<UIPanelBase>().Show();
    }
    public void startDefense()
    {
        playSoundEffect("sound-ui-opera");
        // Defense always loads offline through the Loading scene and clears any custom room event.
        GlobalManager.loadingSceneName = "Defense";
        sceneFader.FadeTo("Loading");
        GlobalManager.modeCategory = ModeCategory.Defense;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
    }

    public void startTeam()
    {
        // Same fallback conditions as StartMelee: offline Team through the Loading scene, or a
        // Create room event for Team in the match panel with a new connection.
        if (Application.internetReachability == NetworkReachability.NotReachable || GlobalManager.getUserData().IsGuest || !RangerNet.RangerNetwork.Connected)
        {
            GlobalManager.modeCategory = ModeCategory.Team;
            GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
            RangerNet.RangerNetwork.OffLine = true;
            GlobalManager.loadingSceneName = "Team";
            sceneFader.FadeTo("Loading");
        }
        else
        {
            GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.Create;
            GlobalManager.MatchBattleModeCategory = ModeCategory.Team;
            ShowMatchBattlePanel();
            GlobalManager.modeCategory = ModeCategory.MatchCustom;
            RangerNet.RangerNetwork.Connect();

        }
        teamIntroduction.gameObject.SetActive(false);
        playSoundEffect("sound-ui-opera");
    }

    public void startRoyale()
    {
        playSoundEffect("sound-ui-opera");
        playSoundEffect("sound-ui-opera");
        // Royale always runs offline, with no network or guest check.
        GlobalManager.modeCategory = ModeCategory.Royale;
        GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.None;
        RangerNet.RangerNetwork.OffLine = true;
        GlobalManager.loadingSceneName = "Royale";
        sceneFader.FadeTo("Loading");
        royaleIntroduction.gameObject.SetActive(false);
    }

    public void UpdateUser(string deviceID, string name, string imageName)
    {
        // Runs on a background thread started by ShowRankPanel, and a DeviceID already stored on
        // the user takes precedence over the one passed in. An exception is swallowed and leaves
        // createUserResult as it was. isDone is set in every case, so Update always closes the
        // loading panel.
        try
        {
            var user = GlobalManager.getUserData();
            if (!String.IsNullOrEmpty(user.DeviceID))
                deviceID = user.DeviceID;
            createUserResult = ApiManager.Create(deviceID, name, imageName, 1, user.Rank, user.ChickenCount, user.Wave);
        }
        catch (Exception err)
        {
        }
        isDone = true;
    }

    private void Update()
    {
        ADHandle();
        // The back key is Escape on Android; the A key takes the same path on every platform.
        if ((Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) || Input.GetKeyDown(KeyCode.A))
        {
            // If any listed panel is open, all of them are closed at once, not just the top one;
            // otherwise the back key opens the settings panel.
            if (rankPanel.activeInHierarchy
                || loadingPanel.activeInHierarchy
                || verInvitePanel.activeInHierarchy
                || invitePanel.activeInHierarchy
                || runePanel.activeInHierarchy
                || customRoomPanel.activeInHierarchy
                || joinRoomPanel.activeInHierarchy
                || customSelectPanel.activeInHierarchy
                || achievmentPanel.activeInHierarchy
                || gemBuyPanel.activeInHierarchy
                || goldBuyPanel.activeInHierarchy
                || signinPanel.activeInHierarchy
                || defenseWindow.activeInHierarchy
                || friendPanel.activeInHierarchy
                || suppliesPanel.activeInHierarchy
                || tankFactoryPanel.activeInHierarchy
                || moreButtonPanel.activeInHierarchy
                || matchBattlePanel.activeInHierarchy
                )
            {
                rankPanel.gameObject.SetActive(false);
                loadingPanel.gameObject.SetActive(false);
                verInvitePanel.gameObject.SetActive(false);
                invitePanel.gameObject.SetActive(false);
                runePanel.gameObject.SetActive(false);
                customRoomPanel.gameObject.SetActive(false);
                joinRoomPanel.gameObject.SetActive(false);
                customSelectPanel.gameObject.SetActive(false);
                achievmentPanel.gameObject.SetActive(false);
                gemBuyPanel.gameObject.SetActive(false);
                goldBuyPanel.gameObject.SetActive(false);
                signinPanel.gameObject.SetActive(false);
                defenseWindow.gameObject.SetActive(false);
                friendPanel.gameObject.SetActive(false);
                suppliesPanel.gameObject.SetActive(false);
                moreButtonPanel.gameObject.SetActive(false);
                matchBattlePanel.gameObject.SetActive(false);
                // The tank panel is closed through its own controller instead of being deactivated
                // directly.
                tankFactoryPanel.GetComponent<TankSelectPanelUIController>().hideFactoryPanel();
            }
            else
            {
                mainSetPanel.GetComponent<UIPanelBase>().Show();
            }
        }
        // The result of UpdateUser is handled here on the main thread, because it touches Unity
        // objects and PlayerPrefs.
        if (isDone)
        {
            if (createUserResult)
            {
                var user = GlobalManager.getUserData();
                // On success, the device id and the name and image from PlayerPrefs are saved, and
                // GlobalManager's cached user is replaced. ShowRankPanel then runs again and, with
                // DeviceID now set, opens the rank list. Failure shows the localized text with key
                // 59.
                user.DeviceID = SystemInfo.deviceUniqueIdentifier;
                string playerName = string.Empty;
                if (PlayerPrefs.HasKey(GlobalManager.playerNamePrefKey))
                    playerName = PlayerPrefs.GetString(GlobalManager.playerNamePrefKey);
                string imageName = string.Empty;
                if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
                    imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);
                user.Name = playerName;
                user.ImageName = imageName;
                GameData.saveData(user);
                GlobalManager.userData = user;
                ShowRankPanel();
            }
            else
            {
                TipsManager.Show(GameData.getText("59"));
            }
            loadingPanel.SetActive(false);
            // Reset so each registration result is handled only once.
            isDone = false;
        }
    }

    public void ShowMatchCustomBattleConfirm(string friendName, int roomID)
    {
        // Accepting stores the room id and a Join event in GlobalManager, opens the match panel
        // and starts a connection; declining does nothing.
        TipsUtils.ShowConifrmPanel(friendName + GameData.getText("193"),
        () => { GlobalManager.roomID = roomID; GlobalManager.CustomRoomEvent = RangerNet.CustomRoomEvent.Join; ShowMatchBattlePanel(); GlobalManager.modeCategory = ModeCategory.MatchCustom; RangerNet.RangerNetwork.Connect(); },
        () => { return; }
        , true);
    }
    public void GotoBindWechat()
    {
        // Sets the global binding flag, then goes back to the Splash scene.
        GlobalManager.isBindingWechat = true;
        sceneFader.FadeTo("Splash");
    }

    //when player turns back, try to reconnect to server
    void OnApplicationPause(bool pauseStatus)
    {
        // Unity passes true on pause and false on resume. Only a resume schedules DelayConnect,
        // two seconds later.
        this.isPaused = pauseStatus;
        if (isPaused)
        {
            //when user intends to pause the game. do nothing.
        }
        else
        {
            Invoke("DelayConnect", 2.0f);
        }
    }

    void DelayConnect()
    {
        // Connects only when NetWorkSend exists and the network is not already connected.
        if (NetWorkSend.Instance != null && !RangerNet.RangerNetwork.Connected)
        {
            RangerNet.RangerNetwork.Connect();
        }
    }

    /// <summary>
    /// Its signature matches UpdateUser, so ShowRankPanel can run that method asynchronously with
    /// BeginInvoke.
    /// </summary>
    public delegate void AsyncEventHandler(string deviceID, string name, string imageName);
}
