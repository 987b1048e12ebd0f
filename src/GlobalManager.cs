/*
 * Holds process-wide static state shared by the game: channel name, the commodity fields of a
 * payment in progress, room and mode choices, and scene-loading targets. UserData is loaded lazily
 * and cached in userData. Most Add, Set and Unlock helpers change that cached object and persist
 * it through saveUserData, which stores it locally and, for non-guests, on the server. Some then
 * refresh MainUIController labels on an object named UI. Rank and chicken changes also push rank,
 * wave and chicken count to the server through a background delegate call, and ApplyRuneBuff
 * derives a boosted copy of a tank from the selected rune page.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class GlobalManager
{
    /// <summary>
    /// Default channel name; EventHandle.Awake replaces it with the SDK's configured channel on the
    /// splash scene.
    /// </summary>
    public static string releasePlatform = "Xiao Mi";

    // Server IP configuration
    public static string serverIP = "203.0.113.10";

    public static string serverDateStr = "20170529";

    //允许广告展示的游戏场数
    public static int SHOW_AD_ADVERTISEMENTS = 2;



    // Set up constants to use the precision of VIP experience
    public const float VIP_ADD_RATE = 0.2F;
    public const string gameVersion = "1.1";

    public static string playerNamePrefKey = "PlayerName";
    public static string playerImagePrefKey = "PlayerImage";
    /// <summary>
    /// Set to false by EventHandle whenever a channel login succeeds.
    /// </summary>
    public static bool isWechatInstalled;
    public static bool isVerGameVersion;

    // The maximum value of the volume set
    public const float MAX_SOUND_VOLUME = -2.0F;
    // Refresh data in ash thread method
    public delegate void AsyncEventHandler(string deviceID, int level, int rank, int wave, int chickenCount);

    //房间中击杀数Key
    public const string ROOM_KILL_COUNT = "ROOM_KILL_COUNT";
    //房间背包模式
    public const string ROOM_CUSTOM_MODE = "ROOM_CUSTOM_MODE";
    //玩家头像的CustomKey
    public const string PLAYER_CUSTOM_HEAD_IMAGE = "PLAYER_CUSTOM_HEAD_IMAGE";
    //玩家排位的Key
    public const string PLAYER_RANK = "PLAYER_RANK";
    //次序
    public static RangerNet.CustomRoomEvent CustomRoomEvent;
    //房间Id
    public static int roomID;
    //加入pvp房间的模式
    public static ModeCategory MatchBattleModeCategory;

    //商品Id
    public static string CommodityID;
    //商品Name
    public static string CommodityName;
    //商品Price
    public static double CommodityPrice;

    //订单Order
    public static string CommodityOrder;

    //上载用户信息
    public static bool isUploadData;
    //绑定微信
    public static bool isBindingWechat;

    //模式类型
    public static ModeCategory modeCategory;


    /// <summary>
    /// Loads synchronously by name; the scene must be in the build settings.
    /// </summary>
    public static void loadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
    /// <summary>
    /// Stores the target in loadingSceneName before switching to the scene named Loading, so the
    /// target is in place when that scene starts.
    /// </summary>
    public static void loadSceneLoading(string sceneName)
    {
        loadingSceneName = sceneName;
        SceneManager.LoadScene("Loading");
    }
    /// <summary>
    /// Stores the level id in selectLevel before the Level scene loads.
    /// </summary>
    public static void loadLevel(int levelID)
    {
        selectLevel = levelID;
        loadScene("Level");
    }

    public static int currentSelectRunePage; //当前使用的符文组ID

    /// <summary>
    /// Null until getUserData first loads it or saveUserData assigns it.
    /// </summary>
    public static UserData userData;

    /// <summary>
    /// Loads from GameData only on first use; afterwards every caller gets the same object, so
    /// edits to it are shared even before a save.
    /// </summary>
    public static UserData getUserData()
    {
        if (userData == null)
        {
            userData = GameData.getData<UserData>();
        }
        return userData;
    }

    /// <summary>
    /// Writes locally first, then makes the given object the cache, and uploads it only when the
    /// user is not a guest. Passing a different instance replaces what every later getUserData
    /// caller sees.
    /// </summary>
    public static void saveUserData(UserData userData)
    {
        GameData.saveData<UserData>(userData);
        GlobalManager.userData = userData;

        if (!userData.IsGuest)
        {
            ApiManager.SaveUserData(userData);
        }
    }

    /// <summary>
    /// 应用符文加成
    /// </summary>
    public static TankData ApplyRuneBuff(TankData tank)
    {
        // MemberwiseClone is shallow: the copy gets its own numeric stats but shares Abilitys and
        // BuyCondition with the original, so only value fields are changed below.
        TankData result = (TankData)tank.Clone();
        var userData = getUserData();
        // With no rune pages there is no bonus, and the untouched clone is returned.
        if (userData.Runes == null || userData.Runes.Count == 0)
        {
            return result;
        }
        var allRunes = GameData.getAllData<RuneData>();
        // SelectRunePage indexes the page list directly and must lie within its bounds; an empty
        // selected page yields no buffs.
        var userCurrentRunePage = userData.Runes[userData.SelectRunePage];
        // Maps each slotted rune to its definition: slots whose RuneID has no definition drop out,
        // and a rune slotted twice counts twice.
        var runes = from ur in userCurrentRunePage
                    join r in allRunes on ur.RuneID equals r.ID
                    select r;
        // Sums values per category, e.g. two Attack runes of 5 and 3 give Attack 8.
        Dictionary<RuneCategory, double> categoryBuff = new Dictionary<RuneCategory, double>();
        foreach (var rune in runes)
        {
            RuneCategory category = (RuneCategory)rune.Category;
            if (categoryBuff.ContainsKey(category))
            {
                categoryBuff[category] += rune.RuneValue;
            }
            else
            {
                categoryBuff[category] = rune.RuneValue;
            }
        }

        foreach (var category in categoryBuff.Keys)
        {
            var value = categoryBuff[category];
            // Categories without a case here are summed but not applied.
            switch (category)
            {
                case RuneCategory.Attack:
                    // Flat bonus truncated to int after summing, so a total of 8.9 adds 8.
                    result.Power += (int)value;
                    break;
                case RuneCategory.AttackSpeed:
                    // Percentage bonus: ShootSpeed 10 with value 0.25 becomes (int)(10 × 1.25) =
                    // 12.
                    result.ShootSpeed = (int)(result.ShootSpeed * (1 + value));
                    break;
                case RuneCategory.Life:
                    result.Life += (int)value;
                    break;
                case RuneCategory.MoveSpeed:
                    result.MoveSpeed = (int)(result.MoveSpeed * (1 + value));
                    break;
            }
        }
        return result;
    }

    /// <summary>
    /// 更新鸡数和波数
    /// </summary>
    public static void recordData()
    {
        UserData userData = getUserData();
        AsyncEventHandler updateDataHandler = new AsyncEventHandler(updateData);
        // BeginInvoke runs updateData on a thread-pool thread and returns at once, the result is
        // never awaited, and level is sent as 1.
        IAsyncResult updateDataAr = updateDataHandler.BeginInvoke(userData.DeviceID, 1, userData.Rank, userData.Wave, userData.ChickenCount, null, null);

    }

    /// <summary>
    /// Runs off the main thread and touches only its arguments; any exception from the upload is
    /// swallowed and nothing is reported.
    /// </summary>
    private static void updateData(string deviceID, int level, int rank, int wave, int chickenCount)
    {
        try
        {

            // Users without a device id are not uploaded.
            if (!string.IsNullOrEmpty(deviceID))
            {
                // The argument order differs from this method's: chickenCount is passed before
                // wave.
                ApiManager.Update(deviceID, level, rank, chickenCount, wave);
            }

        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Adds gems and saves, then refreshes the gem label if the main UI is loaded.
    /// </summary>
    public static void AddCurrencyGem(int count)
    {
        UserData userData = getUserData();
        userData.CurrencyGem += count;
        saveUserData(userData);
        GameObject UI;
        // When no active object named UI exists, or it lacks MainUIController, only the save
        // happens.
        UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.txtGem.text = userData.CurrencyGem.ToString();
            }
        }
    }
    /// <summary>
    /// Follows the same save-then-refresh flow as AddCurrencyGem, for gold and its label.
    /// </summary>
    public static void AddGold(int count)
    {
        UserData userData = getUserData();
        userData.Gold += count;
        saveUserData(userData);
        GameObject UI;
        UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.txtGold.text = userData.Gold.ToString();
            }
        }
    }
    /// <summary>
    /// 添加鸡计数
    /// </summary>
    public static void AddChickenCount(int count)
    {
        UserData userData = getUserData();
        userData.ChickenCount += count;
        saveUserData(userData);

        // After saving, uploads the new chicken count with rank and wave in the background; no UI
        // label is refreshed.
        recordData();  //add wave and chickenCount
    }
    /// <summary>
    /// Adds to ShardCount and refreshes the shard label.
    /// </summary>
    public static void AddShareCount(int count)
    {
        UserData userData = getUserData();
        userData.ShardCount += count;
        saveUserData(userData);
        GameObject UI;
        UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.txtShard.text = userData.ShardCount.ToString();
            }
        }
    }

    public static void AddStar(int count)
    {
        UserData userData = getUserData();
        userData.Rank += count;

        //必须大于等于2颗星，小于最大的星
        List<LadderLevelData> ladderAllData = GameData.getAllData<LadderLevelData>();
        // The first and last ladder entries serve as floor and ceiling, so with ranks 0 to 50, 1 −
        // 3 becomes 0 and 49 + 5 becomes 50. An empty ladder table throws here.
        LadderLevelData ladderMinData = ladderAllData[0];
        LadderLevelData ladderMaxData = ladderAllData[ladderAllData.Count - 1];
        if (userData.Rank < ladderMinData.Rank)
        {
            userData.Rank = ladderMinData.Rank;
        }
        if (userData.Rank > ladderMaxData.Rank)
        {
            userData.Rank = ladderMaxData.Rank;
        }
        saveUserData(userData);
        // Rank is uploaded in the background, then InitUserInfo redraws the user panel when the
        // main UI exists.
        recordData();
        GameObject UI;
        UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.InitUserInfo();
            }
        }
    }

    //添加等级
    public static void AddLevelExperience(int experience)
    {
        // Reads the userData field directly rather than through getUserData, so the cache must
        // already be loaded.
        int Ex = userData.Experience + experience;
        int currentLevel = userData.Level;

        List<GradeData> gradeAllData = GameData.getAllData<GradeData>();
        GradeData levelMaxData = gradeAllData[gradeAllData.Count - 1];

        // At or beyond the last grade row's level, experience is reset to 0 instead of
        // accumulating.
        if (levelMaxData.Level > userData.Level)
        {
            // First throws if no row matches the current level; that row's Experience is the
            // amount needed to leave the level.
            int levelExperience = gradeAllData.First(a => a.Level == currentLevel).Experience;
            if (Ex >= levelExperience)
            {
                userData.Level += 1;
                userData.Experience = Ex - levelExperience;
                // Recursing with 0 carries leftover experience through several level-ups. At level
                // 3 with 80 exp, adding 150 when levels 3 and 4 each need 100 gives level 4 with
                // 130, then level 5 with 30.
                AddLevelExperience(0);
            }
            else
            {
                // Same result as setting Experience to Ex.
                userData.Experience += experience;
            }
        }
        else
        {
            userData.Experience = 0;
        }
        saveUserData(userData);
    }

    /// <summary>
    /// Picks the tier whose Rank is at or below rank and whose next tier's Rank is above it. With
    /// tiers at 0, 10 and 25, rank 12 maps to the 10 tier and rank 40 to the 25 tier.
    /// </summary>
    public static string GetRankTitle(int rank)
    {
        List<LadderLevelData> ladderAllData = GameData.getAllData<LadderLevelData>();
        // Fallback when rank is below the first tier: a blank entry whose Title is null.
        LadderLevelData level = new LadderLevelData();
        for (int i = 0; i < ladderAllData.Count; i++)
        {
            if (i != ladderAllData.Count - 1)
            {
                if (rank >= ladderAllData[i].Rank && rank < ladderAllData[i + 1].Rank)
                {
                    level = ladderAllData[i];
                    break;
                }
            }
            else
            {
                // The last tier has no upper bound.
                if (rank >= ladderAllData[i].Rank)
                {
                    level = ladderAllData[i];
                }
            }
        }
        return level.Title;
    }

    /// <summary>
    /// 增加游戏计数
    /// </summary>
    public static void AddTotalPlay(bool isSuccess)
    {
        UserData userData = getUserData();
        userData.TotalPlayCount++;
        if (isSuccess)
        {
            userData.TotalSuccessCount++;
        }
        else
        {
            userData.TotalFailureCount++;
        }
        // Every count is divisible by 1, so this reduces to TotalPlayCount >= 2: ads show on the
        // first play and are off from the second on.
        if (userData.TotalPlayCount % 1 == 0 && userData.TotalPlayCount >= 2)
        {
            // 达到游戏次数限制
            userData.IsAdsShow = false;
        }
        else
        {
            //继续显示广告
            userData.IsAdsShow = true;
        }
        saveUserData(userData);
    }

    /// <summary>
    /// 增加游戏计数
    /// </summary>
    public static void AddTotalPlay()
    {
        UserData userData = getUserData();
        userData.TotalPlayCount++;
        // Same ad rule as the overload above, without the success or failure tallies.
        if (userData.TotalPlayCount % 1 == 0 && userData.TotalPlayCount >= 2)
        {
            // 达到游戏次数限制
            userData.IsAdsShow = false;
        }
        else
        {
            //继续显示广告
            userData.IsAdsShow = true;
        }
        saveUserData(userData);
    }
    /// <summary>
    /// 增加MVP计数
    /// </summary>
    public static void AddMvpCount()
    {
        UserData userData = getUserData();
        userData.TotalMVPCount++;
        saveUserData(userData);
    }
    /// <summary>
    /// 增加击杀坦克数
    /// </summary>
    public static void AddKillCount(int count)
    {
        UserData userData = getUserData();
        userData.TotalKillCount += count;
        saveUserData(userData);
    }

    /// <summary>
    /// Dispatches a reward by its category; the currency helpers also refresh UI labels, and
    /// unlisted categories are ignored.
    /// </summary>
    public static void AddThing(ThingData thing)
    {
        ThingCategory category = (ThingCategory)thing.ThingCategory;
        switch (category)
        {
            case ThingCategory.Gold:
                AddGold(thing.Count);
                break;
            case ThingCategory.Gem:
                AddCurrencyGem(thing.Count);
                break;
            case ThingCategory.Shard:
                AddShareCount(thing.Count);
                break;
            case ThingCategory.Tank:
                // Remark carries the target id for tank, rune and decoration rewards.
                int tankID = (int)thing.Remark;
                UserData userData = getUserData();
                UserHeroData heroData = userData.Heros.FirstOrDefault(h => h.ID == tankID);
                // An unknown tank id changes nothing, but the data is still saved.
                if (heroData != null)
                {
                    heroData.IsUnLocked = true;
                }
                saveUserData(userData);
                break;
            case ThingCategory.Rune:
                int runeID = (int)thing.Remark;
                AddRune(runeID, thing.Count);
                break;
            case ThingCategory.Decoration:
                int decorationID = (int)thing.Remark;
                UnlockDecoration(decorationID);
                break;
            case ThingCategory.RunePage:
                AddRunePage();
                break;
            case ThingCategory.Vip:
                SetVip();
                break;
        }
    }

    //设置Vip
    public static void SetVip()
    {
        // Sets IsVip to 1, saves, and shows the VIP badge on the main UI when present.
        UserData userData = getUserData();
        userData.IsVip = 1;
        saveUserData(userData);

        GameObject UI;
        UI = GameObject.Find("UI");
        if (UI != null)
        {
            MainUIController mainUI = UI.GetComponent<MainUIController>();
            if (mainUI != null)
            {
                mainUI.imageVip.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only raises the count of a rune already listed in RunesAvaiable. An unlisted id is not
    /// added, and nothing is saved when the list is null.
    /// </summary>
    public static void AddRune(int runeID, int count)
    {
        UserData userData = getUserData();
        if (userData.RunesAvaiable != null)
        {
            var runeAvi = userData.RunesAvaiable.FirstOrDefault(r => r.RuneID == runeID);
            if (runeAvi != null)
            {
                runeAvi.Count += count;
            }
            saveUserData(userData);
        }
    }

    /// <summary>
    /// Appends an empty rune page; when Runes is null nothing is created or saved.
    /// </summary>
    public static void AddRunePage()
    {
        UserData userData = getUserData();
        List<UserRune> newRune = new List<UserRune>();
        if (userData.Runes != null)
        {
            userData.Runes.Add(newRune);
            saveUserData(userData);
        }
    }

    /// <summary>
    /// 解锁装饰
    /// </summary>
    public static void UnlockDecoration(int decorationID)
    {
        UserData userData = getUserData();
        if (userData.Decorations == null)
        {
            userData.Decorations = new List<int>();
        }
        // Keeps decoration ids unique; an id already unlocked is not added again, though the data
        // is saved either way.
        bool containsDeco = userData.Decorations.Contains(decorationID);
        if (!containsDeco)
        {
            userData.Decorations.Add(decorationID);
        }
        saveUserData(userData);
    }


    public static bool isAdvertisement;
    /// <summary>
    /// Set by loadLevel before the Level scene loads; defaults to 1.
    /// </summary>
    public static int selectLevel = 1;
    /// <summary>
    /// Destination stored by loadSceneLoading; defaults to Main.
    /// </summary>
    public static string loadingSceneName = "Main";
    public static Language language = Language.ChineseSimplified;

}
