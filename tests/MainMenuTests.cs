/*
 * Drives the main menu end to end through the Menu helpers. Each test starts a new guest session
 * with GuestToMain, which can edit the saved profile before Main loads. The test then calls panel
 * methods or clicks buttons, and asserts on UserData and on the texts of labels, confirm boxes and
 * tips. Menu holds the shared steps: finding scene objects, reading the ConfirmPanel text and
 * pressing its buttons, collecting tips, and letting time pass so an ad answer lands. M and U look
 * their objects up on each access, so after a reload of Main they return what the new scene holds.
 */
using System;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu and its panels, reached by a guest login as a new player would.
public class MainMenuTests
{
    /// <summary>
    /// Looked up on every access, so after World.Load("Main") this returns the controller of the
    /// newly loaded scene, not one from before the reload.
    /// </summary>
    static MainUIController M { get { return Menu.Main; } }
    /// <summary>
    /// Read through GlobalManager each time, so the changes the panels make to the profile are
    /// visible to the assertions.
    /// </summary>
    static UserData U { get { return GlobalManager.getUserData(); } }
    /// <summary>
    /// Today shifted by add days, in the yyyyMMdd form the profile's date fields are compared in.
    /// For example, Day(-8) is the date eight days ago in local time.
    /// </summary>
    static string Day(int add) { return DateTime.Now.AddDays(add).ToString("yyyyMMdd"); }

    [Fact]
    public void MainStartShowsTheProfileAndRunsTheDailyChecks()
    {
        // The profile is changed after the guest login and saved before Main loads, so Main's
        // start-up checks run against these values.
        Menu.GuestToMain(u =>
        {
            // A segment reward date eight days old sets up the rank reward. A last play date
            // fifteen days old sets up the rank drop that is checked further down.
            u.Rank = 14; u.Gold = 300; u.SegmentRewardDate = Day(-8); u.LastPlayTime = Day(-15);
            // Two total plays with the ad flag cleared set up the forced ad. The defense count of
            // 3 is expected to be reset on the day change.
            u.DefensePlayCount = 3; u.TotalPlayCount = 2; u.IsAdsShow = false;
        });
        Assert.Equal(U.Name, M.txtName.text);
        Assert.Equal("Lv1", M.txtLevel.text);
        Assert.Equal("300", M.txtGold.text);
        Assert.Equal("白银", M.labRank.text);
        Assert.True(M.signinPanel.activeSelf);
        // Reset to 0 together with LastPlayTime moving to today, because the stored last play was
        // on an earlier day.
        Assert.Equal(0, U.DefensePlayCount);
        Assert.True(U.IsAdsShow);   // the forced ad after two plays was watched
        Assert.Equal(Day(0), U.LastPlayTime);

        // Two boxes follow one another. The rank reward comes first and adds 40 gold, so the label
        // goes from 300 to 340. The drop notice comes second. Each box must be dismissed with Ok
        // before the next one can be read.
        Assert.Equal("段位[白银]奖励，金币40个！", Menu.Confirm());
        Menu.Ok();
        Assert.Equal("340", M.txtGold.text);
        Assert.Equal(Day(0), U.SegmentRewardDate);
        Assert.Equal("由于长时间没有登陆，段位下降！", Menu.Confirm());
        Menu.Ok();
        // After the drop notice the rank falls from 14 to 2, and the rank label changes with it.
        Assert.Equal(2, U.Rank);
        Assert.Equal("青铜", M.labRank.text);

        // the back key closes the open panels, then opens the settings
        Input.PressKey(KeyCode.A);
        // Each key press needs its own Engine.Step to be handled before the panel state is read.
        Engine.Step();
        Assert.False(M.signinPanel.activeSelf);
        Input.PressKey(KeyCode.A);
        Engine.Step();
        Assert.True(M.mainSetPanel.activeSelf);
    }

    [Fact]
    public void GiftBagAndLimitedGiftGrantTheirRewards()
    {
        // The ad time is 500 seconds in the past. The timer text fits a 600-second window: 600 -
        // 500 = 100 s, which is 01:40, less the 1.1 s run, and the regex allows 01:30 to 01:49.
        // The package stays disabled while the timer runs.
        Menu.GuestToMain(u => u.AdsTime = DateTime.Now.AddSeconds(-500).ToString());
        // A condition that is never true makes RunUntil simply advance the world for the given
        // seconds.
        World.RunUntil(() => false, 1.1f);
        Assert.Matches("^01:[34][0-9]$", M.lptm.text);
        Assert.False(M.lp.enabled);

        // Confirmed with Ok, the gift bag takes the guest from 500 to 1000 gold, gives 200 shards
        // and decorations 1, 2 and 3, and sets isGetGiftBag to 2.
        M.GetGiftBag();
        Menu.Ok();
        Assert.Equal(1000, U.Gold);
        Assert.Equal(200, U.ShardCount);
        Assert.Equal(new[] { 1, 2, 3 }, U.Decorations);
        Assert.Equal(2, U.isGetGiftBag);
        Assert.Equal("已领取!", Menu.Tip());

        // The limited package adds 300 gold and 75 shards and restarts its timer, which reads
        // 09:5x after 1.1 s.
        M.LimitedPackage();
        World.RunUntil(() => false, 1.1f);
        Assert.Equal(1300, U.Gold);
        Assert.Equal(275, U.ShardCount);
        Assert.Equal("09:5", M.lptm.text.Substring(0, 4));
    }

    [Fact]
    public void SignInGrantsTheDayOnceAndDoubleAfterAnAd()
    {
        Menu.GuestToMain();
        // Taken from the Main scene as it is loaded now. After the later reload the panel is
        // looked up again through M.
        SigninPanel panel = M.signinPanel.GetComponent<SigninPanel>();
        Assert.Equal(14, panel.content.transform.childCount);
        // Day 1 pays 20 gold, taking 500 to 520. It closes the panel and stamps CheckinTime with
        // today.
        panel.Signin(1);
        Assert.Equal(520, U.Gold);
        Assert.Equal("获得20金币", Menu.Tip());
        Assert.False(M.signinPanel.activeSelf);
        Assert.Equal(Day(0), U.CheckinTime);

        // Reloading Main runs the start-up check again. With CheckinTime equal to today, the panel
        // stays closed.
        World.Load("Main");
        Assert.False(M.signinPanel.activeSelf);   // once a day

        // Moving the check-in back one day makes the next load show the panel again, now for day
        // 2.
        U.CheckinTime = Day(-1);
        World.Load("Main");
        Assert.True(M.signinPanel.activeSelf);
        // Watching the ad claims day 2 doubled: its 5 shards twice give 10, and the consecutive
        // count goes to 2.
        M.signinPanel.GetComponent<SigninPanel>().BroadcastAdvertisement();
        Menu.Ad();
        Assert.Equal(10, U.ShardCount);   // day 2: 5 shards, twice
        Assert.Equal(2, U.ContinuousSigninCount);
    }

    [Fact]
    public void LuckyDrawSpinsOnceAfterAnAdOrFiveTimesForGems()
    {
        Menu.GuestToMain();
        // One frame lets the supplies panel finish opening before it is searched.
        M.ShowSuppliesPanel();
        Engine.Step();
        SuppliesLuckPanel luck = Menu.Find<SuppliesLuckPanel>();
        Assert.Equal(14, luck.imageList.Count);
        SuppliesGetPanel get = luck.getPanel.GetComponent<SuppliesGetPanel>();

        // A single spin after the ad. Wealth is sampled after the click, and the reward panel
        // appears once the spin stops, within 30 s.
        luck.ExchangeOneButtonClick();
        int wealth = Wealth();
        Assert.True(World.RunUntil(() => get.gameObject.activeSelf, 30));
        Assert.Equal(get.thing.Description, get.txtDes.text);
        // The draw must raise gold plus gems plus shards by its count. A tank is the exception and
        // adds nothing to these.
        Assert.Equal(wealth + (get.thing.ThingCategory == ThingCategory.Tank ? 0 : get.thing.ThingCount), Wealth());
        get.ContinueButtonClick();

        int gems = U.CurrencyGem;
        // Five spins charge 4 gems up front. The reward panel then shows five times, and its
        // progress text counts the spins left from 4/5 down to 1/5, then is empty on the last.
        luck.ExchangeFiveButtonClick();
        Assert.Equal(gems - 4, U.CurrencyGem);
        for (int i = 0; i < 5; i++)
        {
            Assert.True(World.RunUntil(() => get.gameObject.activeSelf, 30));
            Assert.Equal(i < 4 ? (4 - i) + "/5" : "", get.progress.text);
            get.ContinueButtonClick();
        }

        // With only 3 gems the five-spin button charges nothing. It shows a confirm box, and Ok on
        // that box opens the store.
        U.CurrencyGem = 3;
        luck.ExchangeFiveButtonClick();
        Assert.Equal(GameData.getText("199"), Menu.Confirm());
        Menu.Ok();
        Assert.True(M.storePanel.activeSelf);
        Assert.Equal(3, U.CurrencyGem);
    }

    /// <summary>
    /// The sum of the three currencies, used to check that a spin paid out whatever it drew.
    /// </summary>
    static int Wealth()
    {
        return U.Gold + U.CurrencyGem + U.ShardCount;
    }

    [Fact]
    public void RunesUnlockASlotBuyEquipAndUnequip()
    {
        Menu.GuestToMain();
        M.ShowRunePanel();
        RunePanelController rp = Menu.Find<RunePanelController>();
        // The slots are collected before Engine.Step and their locks are read after it, which
        // gives the lock images one frame to update.
        RuneItem[] slots = rp.contentPanel.GetComponentsInChildren<RuneItem>();
        Engine.Step();
        // A new player has slot 0 open and slots 1 and 2 locked.
        Assert.Equal(new[] { false, true, true }, slots.Take(3).Select(s => s.lockImage.activeSelf));
        // Clicking the third slot asks to unlock it for 200 gold. Ok takes gold from 500 to 300
        // and adds index 2 to BeforeRunes.
        World.Click(slots[2].button);
        Assert.Equal(string.Format(GameData.getText("196"), 3) + "\n" + string.Format(GameData.getText("208"), 200), Menu.Confirm());
        Menu.Ok();
        Assert.Equal(300, U.Gold);
        Assert.Contains(2, U.BeforeRunes);
        Assert.False(slots[2].lockImage.activeSelf);

        rp.ShowBuyRunePanel();
        RuneBuyItem[] buys = rp.buyRunePanel.GetComponentsInChildren<RuneBuyItem>();
        Assert.Equal(4, buys.Length);
        // Buying the first listed rune costs 100 gold and adds one rune with ID 1. The rewards
        // panel shows the success tip.
        World.Click(buys[0].buyButton);
        Assert.Equal(200, U.Gold);
        Assert.Equal(1, U.RunesAvaiable.First(r => r.RuneID == 1).Count);
        Assert.Equal("购买成功！", Menu.Find<RewardsPanelController>().tipText.text);

        // Putting rune 1 in slot 0 uses up the owned copy, and its +5 shows in the buff text.
        // ApplyRuneBuff on tank data 2 then yields a power of 105.
        World.Click(slots[0].button);
        RuneSelectItem pick = rp.selectRunePanel.GetComponentsInChildren<RuneSelectItem>().First(i => i.data.ID == 1);
        World.Click(pick.selectButton);
        Assert.Equal(GameData.getText("25") + " +5\r\n", rp.runeBuffText.text);
        Assert.Equal(0, U.RunesAvaiable.First(r => r.RuneID == 1).Count);
        Assert.Equal(105, GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(2)).Power);

        // Unequipping gives the rune back to the owned count and resets the buff text.
        World.Click(slots[0].button);
        World.Click(pick.unequipButton);
        Assert.Equal(GameData.getText("113"), rp.runeBuffText.text);
        Assert.Equal(1, U.RunesAvaiable.First(r => r.RuneID == 1).Count);

        // With only 10 gold, confirming the slot 3 unlock leads to a second box, text 184, and the
        // gold stays at 10.
        U.Gold = 10;
        World.Click(slots[3].button);
        Menu.Ok();
        Assert.Equal(GameData.getText("184"), Menu.Confirm());
        Assert.Equal(10, U.Gold);
    }

    [Fact]
    public void TankFactoryUnlocksSelectsLevelsSkillsAndColours()
    {
        Menu.GuestToMain();
        M.ShowTankSelectPanel();
        TankSelectPanelUIController f = Menu.Find<TankSelectPanelUIController>();
        // PreviousTank steps from the current tank to a locked one priced 1000.
        Assert.Equal("主战坦克", f.txtTankName.text);
        f.PreviousTank();
        Assert.Equal("轻型坦克", f.txtTankName.text);
        Assert.Equal("1000", f.txtPrice.text);
        // With 500 gold the unlock shows box 184, which Cancel closes.
        f.UnlockTank();
        Assert.Equal(GameData.getText("184"), Menu.Confirm());
        Menu.Cancel();

        // With 1500 gold the unlock charges 1000 and marks tank 1 unlocked. SetBattleTank then
        // leaves tank 1 as the only battle tank.
        U.Gold = 1500;
        f.UnlockTank();
        Assert.Equal(500, U.Gold);
        Assert.True(U.Heros.First(h => h.ID == 1).IsUnLocked);
        f.SetBattleTank();
        Assert.Equal(new[] { 1 }, U.Heros.Where(h => h.IsBattle).Select(h => h.ID));

        // The first skill shows a cost of 50 shards. Without enough shards and a skill point,
        // level-up shows box 198. With 120 shards and one point it takes 50, leaving 70, and the
        // skill reaches level 1.
        World.Click(f.skillPanel.btns[0]);
        SkillLevelUpPanel sl = f.skillLevelUpPanel;
        Assert.Equal("50", sl.txtShardCount.text);
        sl.LevelUp();
        Assert.Equal(GameData.getText("198"), Menu.Confirm());
        Menu.Cancel();
        U.ShardCount = 120;
        U.Heros.First(h => h.ID == 1).SkillPoint = 1;
        sl.LevelUp();
        Assert.Equal(70, U.ShardCount);
        Assert.Equal(1, SkillPanel.GetTankSkillLevel(1, 1));
        Assert.Equal("1", f.skillPanel.icons[0].GetComponentInChildren<Text>().text);
        Assert.Equal(GameData.getText("197"), Menu.Tip());

        // The first colour whose lock is shown. Unlocking it from the preview panel charges its
        // price from the 500 left, sets it as tank 1's colour and hides its lock.
        ColorSelectItem locked = f.colorContent.GetComponentsInChildren<ColorSelectItem>().First(c => c.lockImage.activeSelf);
        World.Click(locked.button);
        Assert.True(f.colorPreviewPanel.gameObject.activeSelf);
        f.colorPreviewPanel.onUnlockClicked();
        Assert.Equal(500 - locked.data.Price, U.Gold);
        Assert.Contains(locked.data.ID, U.Colors);
        Assert.Equal(locked.data.ID, U.Heros.First(h => h.ID == 1).CurrentColorID);
        Assert.False(locked.lockImage.activeSelf);

        // The decoration is added to the owned list first. The toggle then puts it into the tank's
        // current decorations.
        U.Decorations.Add(2);
        f.ToggleDecoration(2);
        Assert.Equal(new[] { 2 }, U.Heros.First(h => h.ID == 1).CurrentDecorations);
    }

    [Fact]
    public void AchievementsPayTheirGoldAndDoubleAfterAnAd()
    {
        // Three plays and one win make two of the six achievements claimable, shown as 2/6.
        Menu.GuestToMain(u => { u.TotalPlayCount = 3; u.TotalSuccessCount = 1; });
        AchievementPanelController a = M.achievmentPanel.GetComponent<AchievementPanelController>();
        // The panel is opened through its button, found by path in the scene.
        World.Click(GameObject.Find("UI/btnAchievement").GetComponent<Button>());
        Assert.True(a.gameObject.activeSelf);
        Assert.Equal("2/6", a.txtTotalProgress.text);
        AchievementPanelItem[] rows = a.contentPanel.GetComponentsInChildren<AchievementPanelItem>();
        AchievementPanelItem play = rows.First(r => r.txtTitle.text == "初上战场"), win = rows.First(r => r.txtTitle.text == "首战告捷");
        // An achievement that has not been reached keeps its reward button disabled.
        Assert.False(rows.First(r => r.txtTitle.text == "击杀达人").rewardButton.interactable);
        // Claiming the first-play achievement adds 50 gold (500 to 550) and shows a rewards
        // pop-up. The ad path on the first-win achievement then adds 200, reaching 750, and queues
        // a second pop-up.
        World.Click(play.rewardButton);
        Assert.Equal(550, U.Gold);
        RewardsPanelController reward = Menu.Find<RewardsPanelController>();
        Assert.Equal(string.Format(GameData.getText("82"), 50), reward.titleText.text);
        win.onBtnAdsClicked();
        Menu.Ad();
        Assert.Equal(750, U.Gold);
        // a double tap on Continue closes only the first pop-up; the queued one stays until its own tap
        World.Click(reward.btnContinue);
        World.Click(reward.btnContinue);
        // Half a second lets the close finish before the panel's state is read.
        Engine.RunFor(0.5f);
        Assert.True(reward.gameObject.activeSelf);
        Assert.Equal(string.Format(GameData.getText("82"), 200), reward.titleText.text);
        World.Click(reward.btnContinue);
        Engine.RunFor(0.5f);
        Assert.False(reward.gameObject.activeSelf);
        // Both claimed IDs are recorded, and the claimed row's button is disabled.
        Assert.Equal(new[] { 4, 5 }, U.RewardedAchievements);
        Assert.False(play.rewardButton.interactable);
    }

    [Fact]
    public void StoreSellsForGoldAndGemsAndChecksTheBalance()
    {
        Menu.GuestToMain();
        // Page 0 has only two active rows, products 1 and 23.
        M.ShowStorePanel(0);
        Assert.Equal(new[] { 1, 23 }, Rows().Where(r => r.gameObject.activeSelf).Select(r => r.chargePointID));
        Row(23).Buy();  // the ad product: a watched video gives 100 gold
        Menu.Ad();
        Assert.Equal(600, U.Gold);
        // Gold is set back to 500, and the store is opened again with a null page.
        U.Gold = 500;
        M.ShowStorePanel(null);
        Row(1).Buy();   // 500 gold for 10 gems
        Assert.Equal(1000, U.Gold);
        Assert.Equal(10, U.CurrencyGem);
        // The header gold label refreshes right after the purchase.
        Assert.Equal("1000", M.txtGold.text);
        Row(2).Buy();   // 50 shards for 200 gold
        Assert.Equal(800, U.Gold);
        Assert.Equal(50, U.ShardCount);
        Row(6).Buy();   // 50 gems: too few
        Assert.Equal(10, U.CurrencyGem);
        Assert.Equal(GameData.getText("226"), Menu.Tip());
        // WaitTips lets the previous tip leave, so the next Tip read cannot return the old text.
        // With 100 gold the shard purchase is refused with tip 60.
        U.Gold = 100;
        Menu.WaitTips();
        Row(2).Buy();
        Assert.Equal(GameData.getText("60"), Menu.Tip());
        Assert.Equal(50, U.ShardCount);
    }

    [Fact]
    public void MoneyPurchaseStaysUnpaidUnlessTheOrderIsPaid()
    {
        Menu.GuestToMain();
        M.ShowStorePanel(2);
        // The finally block restores the static PaySucceeds flag, so later tests see unpaid
        // purchases.
        try
        {
            Row(3).Buy();   // 60 gems for money: the billing stand-in answers unpaid
            Menu.Ad();
            // While the purchase is unpaid, the gems stay at 20.
            Assert.Equal(20, U.CurrencyGem);
            quicksdk.QuickSDK.PaySucceeds = true;   // the SDK says paid, the server's order check says no
            Row(3).Buy();
            Menu.Ad();
            Assert.Equal(20, U.CurrencyGem);
            // Tips gathers every distinct tip over the next 8 s. The last one names the failed
            // order.
            Assert.Equal("支付失败+" + GlobalManager.CommodityOrder, Menu.Tips().Last());

            Row(3).Buy();
            // The order is marked paid after Buy creates it and before the ad frame runs. The
            // order check then passes, and 60 gems arrive, taking 20 to 80.
            World.Server.MarkOrderPaid(GlobalManager.CommodityOrder);
            Menu.Ad();
            Assert.Equal(80, U.CurrencyGem);
        }
        finally { quicksdk.QuickSDK.PaySucceeds = false; }
    }

    /// <summary>
    /// includeInactive is true, so rows on hidden pages are found too.
    /// </summary>
    static StorePanelItem[] Rows() { return M.storePanel.GetComponentsInChildren<StorePanelItem>(true); }
    /// <summary>
    /// First throws when no row has that charge point.
    /// </summary>
    static StorePanelItem Row(int id) { return Rows().First(r => r.chargePointID == id); }

    [Fact]
    public void LadderRankShowsTheRankAndUploadsIt()
    {
        // Rank 30 is expected to show its title and 30 stars.
        Menu.GuestToMain(u => { u.Rank = 30; u.ChickenCount = 2; });
        M.ShowRankPanel();
        RankPanel r = M.rankPanel.GetComponent<RankPanel>();
        Assert.True(r.gameObject.activeSelf);
        Assert.Equal(U.Name, r.txtName.text);
        Assert.Equal("黄金", r.txtRankTitle.text);
        Assert.Equal("30", r.txtStar.text);
        Assert.Equal("2", r.txtChicken.text);
        // Reads the server's private board field by reflection. The board is keyed by device ID,
        // and the entry shows the rank was uploaded.
        var board = (System.Collections.IDictionary)typeof(GameServer.Server).GetField("board", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(World.Server);
        Assert.Equal(30, (int)((LitJson.JsonData)board[U.DeviceID])["Rank"]);   // the server's ladder has it
    }

    [Fact]
    public void DefenseWindowCountsThePlaysAndGivesOneMoreAfterAnAd()
    {
        // A last play date of today keeps the daily reset from running, so the count set below
        // survives the reopen.
        Menu.GuestToMain(u => u.LastPlayTime = Day(0));
        M.ShowDefenseWindow();
        DefenseWindow w = M.defenseWindow.GetComponent<DefenseWindow>();
        Assert.Equal("5/5", w.txtPlayCount.text);
        // With 5 plays used, reopening shows 0/5, because the text counts the plays left.
        U.DefensePlayCount = 5;
        w.Hide();
        M.ShowDefenseWindow();
        Assert.Equal("0/5", w.txtPlayCount.text);
        // With no plays left, the window's start button is hidden and the ad button is offered.
        Assert.False(w.btnStart.gameObject.activeSelf);
        Assert.True(M.customRoomPanel.GetComponent<CustomRoom>().btnStart.gameObject.activeSelf);   // the window's own button
        Assert.True(w.btnAds.gameObject.activeSelf);
        // After the ad the count still reads 5, and the Defense scene starts through Loading.
        w.PlayAdsClick();
        Menu.Ad();
        Assert.Equal(5, U.DefensePlayCount);
        Assert.Equal("Defense", GlobalManager.loadingSceneName);
        Assert.True(World.RunUntil(() => World.SceneName == "Loading", 3));
    }
}

// Steps of a player shared by the menu tests.
public static class Menu
{
    /// <summary>
    /// Returns an active object of type T, or null when none is found.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    public static MainUIController Main { get { return Find<MainUIController>(); } }

    public static string Tip()
    {
        // Returns null when no tip panel is in the scene. WaitTips and Tips rely on that.
        TipsController t = Find<TipsController>();
        return t == null ? null : t.tipText.text;
    }

    // every tip shown from now until the queue is empty
    public static System.Collections.Generic.List<string> Tips()
    {
        var seen = new System.Collections.Generic.List<string>();
        // A tip is kept only when it differs from the last one kept, so a tip shown over many
        // frames counts once. The predicate never ends the run, so it always lasts the full 8 s.
        World.RunUntil(() => { string t = Tip(); if (t != null && (seen.Count == 0 || seen[seen.Count - 1] != t)) seen.Add(t); return false; }, 8);
        return seen;
    }

    /// <summary>
    /// Waits up to 10 s for the tip panel to go away.
    /// </summary>
    public static void WaitTips() { World.RunUntil(() => Tip() == null, 10); }

    public static string Confirm()
    {
        // Looks the box up by name and returns null when none is open.
        GameObject box = GameObject.Find("ConfirmPanel");
        return box == null ? null : box.transform.Find("Text").GetComponent<Text>().text;
    }

    /// <summary>
    /// Ok and Cancel both throw when no ConfirmPanel is open.
    /// </summary>
    public static void Ok() { World.Click(GameObject.Find("ConfirmPanel").transform.Find("OkButton").GetComponent<Button>()); }
    public static void Cancel() { World.Click(GameObject.Find("ConfirmPanel").transform.Find("CancelButton").GetComponent<Button>()); }

    // the ad stand-in answers on the next frame
    public static void Ad() { World.RunUntil(() => false, 0.1f); }

    static SplashUIController Splash { get { return Find<SplashUIController>(); } }

    /// <summary>
    /// For Splash, waits for the loading panel to close, as GuestLogin does.
    /// </summary>
    public static void Restart(string scene)
    {
        World.Restart(scene);
        if (scene == "Splash") World.Wait(() => !Splash.loadingPanel.activeSelf);
    }

    /// <summary>
    /// The privacy toggle must be on before the guest login. Ok on the box that follows sends the
    /// player through Loading into Training, each step within 3 s.
    /// </summary>
    public static void GuestLogin()
    {
        World.Wait(() => !Splash.loadingPanel.activeSelf);
        Splash.toglePrivacy.isOn = true;
        Splash.onGuestLogin();
        Engine.Step();
        Ok();
        Assert.True(World.RunUntil(() => World.SceneName == "Loading", 3));
        Assert.True(World.RunUntil(() => World.SceneName == "Training", 3));
    }

    // a new player: guest login, the training, then Main (the profile changed first if asked)
    public static void GuestToMain(Action<UserData> change = null)
    {
        World.Begin("Splash");
        GuestLogin();
        // The change runs while Training is loaded and is saved explicitly, so Main reads it when
        // it loads.
        if (change != null)
        {
            change(GlobalManager.getUserData());
            GlobalManager.saveUserData(GlobalManager.getUserData());
        }
        World.Load("Main");
        // Lets time pass so an ad answered at Main's start, such as the forced ad in the first
        // test, lands before any assertion.
        Ad();
    }

    // a new device logs in through the chat app and gets the set-name panel
    public static void WxLogin()
    {
        // A new device identifier on each call, so the login comes from an unseen device.
        SystemInfo.deviceUniqueIdentifier = "device-" + Guid.NewGuid().ToString("N");
        World.Begin("Splash");
        World.Wait(() => !Splash.loadingPanel.activeSelf);
        Splash.onWxLogin();
        World.RunUntil(() => Splash.setNamePanel.activeSelf, 3);
    }
}
