/*
 * Builds the menu scenes and their prefabs in code. RegisterMenuScenes hands the engine a builder
 * delegate for each scene name and a factory for each prefab path. Each builder lays out a camera
 * and a root "UI" object with named child panels. Row loads row prefabs by the same "Menu/" key
 * that RowPrefab and the hand-made Menu prefabs register under, and that is how panel scripts get
 * their list-item templates. Objects carrying KeepOnLoad outlive scene loads, so Splash and
 * MainMenu look such an object up by name before creating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

// The scene and prefab table of the menus: Splash, Loading, Main. Widgets on script fields come
// from the engine's fill (a child named after the field); this table gives what the code looks up
// beyond that: names, tags, panels' scripts, named children, row prefabs.
public static partial class Start
{
    static void RegisterMenuScenes()
    {
        // Scene builders are passed as delegates, so none of the layout below runs during
        // registration.
        Engine.RegisterScene("Splash", Splash);
        // The Loading scene holds only a tagged camera and a root "UI" carrying
        // LoadingUIController.
        Engine.RegisterScene("Loading", () => { Cam(); Obj("UI", null, typeof(LoadingUIController)); });
        Engine.RegisterScene("Main", MainMenu);

        // Sound and Music carry KeepOnLoad, so once instantiated they persist past scene loads;
        // Splash loads both by these same keys into its sound and music fields.
        Engine.RegisterPrefab("Sound", () => Tagged(Obj("Sound", null, typeof(AudioSource), typeof(KeepOnLoad)), "Sound"));
        Engine.RegisterPrefab("Music", () => Tagged(Obj("Music", null, typeof(AudioSource), typeof(KeepOnLoad)), "Music"));
        Engine.RegisterPrefab("Prefabs/UI/Tips2", () => Tagged(Obj("Tips2", null, typeof(RectTransform), typeof(TipsController)), "Tips2"));
        Engine.RegisterPrefab("Prefabs/UI/RewardsPanel", () =>
        {
            // The tag "rewardPanel" differs from the object name "RewardsPanel", so lookups by tag
            // must use this spelling.
            GameObject g = Tagged(Obj("RewardsPanel", null, typeof(RectTransform), typeof(RewardsPanelController)), "rewardPanel");
            // The continue button's click is bound to onOkClicked of the RewardsPanelController on
            // the same object, which exists by this point because the panel was built on the line
            // before.
            Labeled("btnContinue", g.transform, typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(g.GetComponent<RewardsPanelController>().onOkClicked);
            return g;
        });
        // A single root object carries all four networking scripts under the tag "NetManager".
        Engine.RegisterPrefab("NetManager", () => Tagged(Obj("NetManager", null, typeof(ServerProxyManager), typeof(NetWorkSend), typeof(RangerNetCallback), typeof(GlobalRPCCallBack)), "NetManager"));

        // row prefabs the panels' fields point at
        Engine.RegisterPrefab("Menu/FlagImage", () =>
        {
            // FlagImage is built by hand, not through RowPrefab, because its Button has to be
            // wired to the item's ImageClick; Splash's flag panel receives it through
            // Row("FlagImage").
            GameObject g = Obj("FlagImage", null, typeof(RectTransform), typeof(FlagImage), typeof(Image), typeof(Button));
            g.GetComponent<Button>().onClick.AddPersistentListener(g.GetComponent<FlagImage>().ImageClick);
            return g;
        });
        // For example, RowPrefab(typeof(StorePanelItem)) registers "Menu/StorePanelItem", whose
        // object gets RectTransform and then StorePanelItem; MainMenu's store panel loads it back
        // with Row("StorePanelItem").
        RowPrefab(typeof(StorePanelItem));
        RowPrefab(typeof(Image), typeof(Animator), typeof(SigninPanelItem));
        Engine.RegisterPrefab("Menu/LuckPanelItem", () =>
        {
            GameObject g = Obj("LuckPanelItem", null, typeof(RectTransform), typeof(LuckPanelItem));
            // Lucky-draw items get a fixed size of 120 by 120 here, which the plain RowPrefab path
            // does not set.
            g.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
            return g;
        });
        RowPrefab(typeof(RuneCountItem));
        RowPrefab(typeof(Image), typeof(RunePageItem));
        RowPrefab(typeof(RuneBuyItem));
        RowPrefab(typeof(RuneSelectItem));
        RowPrefab(typeof(AchievementPanelItem));
        RowPrefab(typeof(ColorSelectItem));
        RowPrefab(typeof(FriendPanelItem));
        RowPrefab(typeof(FriendAddPanelItem));
        RowPrefab(typeof(FriendMsgPanelItem));
        RowPrefab(typeof(FriendsMsgGoldItem));
        RowPrefab(typeof(Button), typeof(CustomRoomUserPanel));
    }

    static void Splash()
    {
        Cam();
        // the SDK listener and the chat-app bridge stay for the whole run (pay results reach Main)
        GameObject sdk = GameObject.Find("RGSdkManager");
        // Looking the object up by name first means a later visit to Splash reuses the copy that
        // KeepOnLoad kept alive, instead of adding a second SDK listener.
        if (sdk == null) sdk = Obj("RGSdkManager", null, typeof(RGSdkManager), typeof(EventHandle), typeof(KeepOnLoad));
        GameObject ui = Obj("UI", null, typeof(SplashUIController));
        SplashUIController s = ui.GetComponent<SplashUIController>();
        // The controller takes its SDK and event components from the found-or-created object, so
        // these links hold on both the first and later visits.
        s.sdkManager = sdk.GetComponent<RGSdkManager>();
        s.currEvent = sdk.GetComponent<EventHandle>();
        // These loads use the "Sound" and "Music" keys registered in RegisterMenuScenes.
        s.soundSprite = Resources.Load<GameObject>("Sound");
        s.musicSprite = Resources.Load<GameObject>("Music");
        s.bgmClip = Resources.Load<AudioClip>("Sounds/bgm-splash");
        Set(s, "m_AudioMixer", Resources.Load<AudioMixer>("AudioMixer"));
        Labeled("toglePrivacy", ui.transform, typeof(Toggle), "Label");
        Labeled("btnPrivacy", ui.transform, typeof(Button));
        Obj("btnFlag", ui.transform, typeof(Image), typeof(Button));
        // The close button's lambda captures flags and calls Hide(false) on that same panel's
        // UIPanelBase.
        GameObject flags = Hidden("flagPanel", ui.transform, typeof(FlagPanel), typeof(UIPanelBase));
        flags.GetComponent<FlagPanel>().flagImagePrefabs = Row("FlagImage");
        Btn("btnClose", flags.transform, () => flags.GetComponent<UIPanelBase>().Hide(false));
    }

    static void MainMenu()
    {
        // Only the Main camera gets a CameraManager; Splash and Loading use the bare tagged
        // camera.
        Cam().AddComponent<CameraManager>();
        // the ad answers' target stays for the matches' end panels
        if (GameObject.Find("AdsMain") == null) Obj("AdsMain", null, typeof(AdsMain), typeof(KeepOnLoad));
        // PaymentCallback has no KeepOnLoad and no lookup, so a new one is built on every run of
        // MainMenu.
        Obj("PaymentCallback", null, typeof(PaymentCallback));
        GameObject ui = Obj("UI", null, typeof(MainUIController));
        Transform u = ui.transform;
        // These four panels get only the shared UIPanelBase behaviour and no script of their own.
        foreach (string n in new[] { "mainSetPanel", "verInvitePanel", "gemBuyPanel", "goldBuyPanel" }) Hidden(n, u, typeof(UIPanelBase));
        Hidden("rankPanel", u, typeof(RankPanel));
        Hidden("invitePanel", u, typeof(InvitePanel));
        // The defense window's start and ads buttons are bound directly to that window's own
        // handlers.
        DefenseWindow defense = Hidden("defenseWindow", u, typeof(DefenseWindow)).GetComponent<DefenseWindow>();
        Btn("btnStart", defense.transform, defense.StartDefenseHandle);
        Btn("btnAds", defense.transform, defense.PlayAdsClick);
        Hidden("moreButtonPanel", u, typeof(UIPanelBase), typeof(MoreButtonsPanelViewModel));
        Obj("previewPanel", u, typeof(MainTankPreview));
        // the request badges: the code hides the count's parent at 0
        Text badge = Obj("newFriendRequestCountText", Obj("friendBadge", u).transform, typeof(Text)).GetComponent<Text>();
        Hidden("signinPanel", u, typeof(UIPanelBase), typeof(SigninPanel)).GetComponent<SigninPanel>().singinPanelItemPrefab = Row("SigninPanelItem");
        AchievementPanelController achievements = Hidden("achievmentPanel", u, typeof(AchievementPanelController)).GetComponent<AchievementPanelController>();
        achievements.itemPrefab = Row("AchievementPanelItem");
        // The achievements button first shows the panel and then loads its data, in that order.
        Btn("btnAchievement", u, () => { achievements.Show(); achievements.LoadDataAndInit(); });
        // Transform.Find needs the exact name "achievmentPanel" used on the line above; if the two
        // spellings differ, Find returns null.
        Obj("contentPanel", u.Find("achievmentPanel"));
        Hidden("storePanel", u, typeof(UIPanelBase), typeof(StorePanel), typeof(Purchaser)).GetComponent<StorePanel>().storePanelItemPrefab = Row("StorePanelItem");
        // the purchases' own object, active while the store is closed (the pay and ad answers find it)
        Obj("Purchaser", null, typeof(Purchaser));

        // tank factory: the skill panel's four rows (toggle, icon with level, level-up button)
        GameObject factory = Hidden("tankFactoryPanel", u, typeof(TankSelectPanelUIController));
        factory.GetComponent<TankSelectPanelUIController>().colorItemPrefab = Row("ColorSelectItem");
        // skillPanel is a child of the factory panel, so it follows the factory's active state in
        // the hierarchy.
        SkillPanel sp = Obj("skillPanel", factory.transform, typeof(SkillPanel)).GetComponent<SkillPanel>();
        // The three lists are filled in step inside the loop, so index i in each one refers to the
        // same skill slot. TankSelectPanelUIController binds btns[i] to the i-th ability, so a
        // tank may list at most four ability categories.
        sp.skillToggles = new List<SkillSelectToggle>(); sp.icons = new List<Image>(); sp.btns = new List<Button>();
        for (int i = 0; i < 4; i++)
        {
            SkillSelectToggle t = Obj("skill" + i, sp.transform, typeof(Image), typeof(SkillSelectToggle)).GetComponent<SkillSelectToggle>();
            // Tag records each toggle's slot number, 0 to 3.
            t.Tag = i;
            t.icon = Labeled("icon", t.transform, typeof(Image)).GetComponent<Image>();
            sp.skillToggles.Add(t);
            sp.icons.Add(t.icon);
            sp.btns.Add(Labeled("btnLevel", t.transform, typeof(Button)).GetComponent<Button>());
        }
        // These child names match the skillLevelUpPanel and colorPreviewPanel fields of
        // TankSelectPanelUIController, so renaming either side breaks the link.
        Labeled("btnLevel", Hidden("skillLevelUpPanel", factory.transform, typeof(SkillLevelUpPanel)).transform, typeof(Button));
        Labeled("btnBack", Hidden("colorPreviewPanel", factory.transform, typeof(ColorPreviewPanelController)).transform, typeof(Button));

        // runes: eight slots, the buy, select and composite panels
        GameObject rune = Hidden("runePanel", u, typeof(UIPanelBase), typeof(RunePanelController));
        RunePanelController rp = rune.GetComponent<RunePanelController>();
        rp.runeCountItemPrefab = Row("RuneCountItem");
        rp.runePageItemPrefab = Row("RunePageItem");
        GameObject slots = Obj("contentPanel", rune.transform);
        // The eight rune slots get Index 0 through 7 in creation order.
        for (int i = 0; i < 8; i++) Obj("rune" + i, slots.transform, typeof(RuneItem)).GetComponent<RuneItem>().Index = i;
        Hidden("buyRunePanel", rune.transform, typeof(RuneBuyPanelController)).GetComponent<RuneBuyPanelController>().buyItemPrefab = Row("RuneBuyItem");
        Hidden("selectRunePanel", rune.transform, typeof(RuneSelectPanelController)).GetComponent<RuneSelectPanelController>().RuneSelectPrefab = Row("RuneSelectItem");
        // These Find calls run after both panels were created on the lines above; placed earlier,
        // Find would return null.
        foreach (string n in new[] { "buyRunePanel", "selectRunePanel" }) Obj("layoutPanel", rune.transform.Find(n));
        Hidden("compositeRunePanel", rune.transform, typeof(UIPanelBase));
        Hidden("compositeNeedPanel", rune.transform, typeof(UIPanelBase), typeof(CompositeRuneNeedPanel));

        // lucky draw: the wheel, its loading and prize panels
        GameObject supplies = Hidden("suppliesPanel", u, typeof(UIPanelBase), typeof(SuppliesPanel));
        // The lucky-draw panels are linked by hand in both directions: luck knows the supplies,
        // get and loading panels, the get panel points back at luck, and the loading panel points
        // at the get panel.
        SuppliesLuckPanel luck = Obj("suppliesLuckPanel", supplies.transform, typeof(SuppliesLuckPanel)).GetComponent<SuppliesLuckPanel>();
        luck.prefab = Row("LuckPanelItem");
        luck.suppliesPanel = supplies;
        luck.getPanel = Hidden("getPanel", supplies.transform, typeof(UIPanelBase), typeof(SuppliesGetPanel));
        luck.getPanel.GetComponent<SuppliesGetPanel>().suppliesLuckPanel = luck.gameObject;
        // The progress text is created under the luck panel but is handed to the get panel's
        // script.
        luck.getPanel.GetComponent<SuppliesGetPanel>().progress = Obj("progress", luck.transform, typeof(Text)).GetComponent<Text>();
        luck.loadingPanel = Hidden("suppliesLoadingPanel", supplies.transform, typeof(SuppliesLoadingPanel));
        luck.loadingPanel.GetComponent<SuppliesLoadingPanel>().getPanel = luck.getPanel;

        // friends and rooms
        GameObject friends = Hidden("friendPanel", u, typeof(FriendPanel));
        friends.GetComponent<FriendPanel>().friendPanelItemPerfab = Row("FriendPanelItem");
        friends.GetComponent<FriendPanel>().messageCountMainUI = badge;
        Obj("contentPanel", friends.transform);
        // The friend panel's own message count lives under "msgBadge", separate from the main-UI
        // badge passed as messageCountMainUI.
        Obj("messageCount", Obj("msgBadge", friends.transform).transform, typeof(Text));
        Hidden("friendAddPanel", friends.transform, typeof(UIPanelBase), typeof(FriendAddPanel)).GetComponent<FriendAddPanel>().friendAddPanelItemPerfab = Row("FriendAddPanelItem");
        FriendMsgPanel msg = Hidden("friendMsgPanel", friends.transform, typeof(UIPanelBase), typeof(FriendMsgPanel)).GetComponent<FriendMsgPanel>();
        msg.friendMsgPanelItemPerfab = Row("FriendMsgPanelItem");
        msg.friendMsgGoldPerfab = Row("FriendsMsgGoldItem");
        // As with the rune panels, these Find calls depend on friendAddPanel and friendMsgPanel
        // already existing.
        foreach (string n in new[] { "friendAddPanel", "friendMsgPanel" }) Obj("contentPanel", friends.transform.Find(n));
        GameObject room = Hidden("customRoomPanel", u, typeof(UIPanelBase), typeof(CustomRoom));
        // The same CustomRoomUserPanel row serves the custom room, the match battle panel and its
        // friend list.
        room.GetComponent<CustomRoom>().customRoomUserPanelPrefab = Row("CustomRoomUserPanel");
        foreach (string n in new[] { "toggleMelee", "toggleTeam", "toggleRoyale" }) Labeled(n, room.transform, typeof(Toggle), "Label");
        foreach (string n in new[] { "btnStart", "btnClose" }) Labeled(n, room.transform, typeof(Button));
        Labeled("btnJoin", Hidden("joinRoomPanel", u, typeof(UIPanelBase), typeof(JoinRoomPanel)).transform, typeof(Button));
        GameObject select = Hidden("customSelectPanel", u, typeof(UIPanelBase), typeof(CustomSelectPanel));
        foreach (string n in new[] { "createButton", "joinButton" }) Labeled(n, select.transform, typeof(Button));
        GameObject match = Hidden("matchBattlePanel", u, typeof(MatchBattlePanel));
        match.GetComponent<MatchBattlePanel>().userPanelPrefab = Row("CustomRoomUserPanel");
        Hidden("matchFriendPanel", match.transform, typeof(MatchFriendPanel)).GetComponent<MatchFriendPanel>().friendItemPrefab = Row("CustomRoomUserPanel");
        // matchFriendPanel must be created first, as on the line above, for this Find to succeed.
        Obj("contentPanel", match.transform.Find("matchFriendPanel"));
    }

    // the camera UIPanelBase asks for (Camera.main)
    static GameObject Cam()
    {
        return Tagged(Obj("Main Camera", null, typeof(Camera)), "MainCamera");
    }

    /// <summary>
    /// It sets the tag and returns the same object, so it can wrap an Obj call inline.
    /// </summary>
    static GameObject Tagged(GameObject g, string tag)
    {
        g.tag = tag;
        return g;
    }

    // a widget with a child text (the button's or toggle's label the code finds)
    static GameObject Labeled(string name, Transform parent, Type widget, string label = "Text")
    {
        // The label name defaults to "Text"; the toggles in this file pass "Label" instead.
        GameObject g = Obj(name, parent, widget);
        Obj(label, g.transform, typeof(Text));
        return g;
    }

    static void RowPrefab(params Type[] types)
    {
        // The prefab is named after the first type whose assembly differs from GameObject's. If no
        // type matches, Array.Find returns null and reading Name throws NullReferenceException.
        string name = Array.Find(types, t => t.Assembly != typeof(GameObject).Assembly).Name;
        // RectTransform goes first in the component list, and the captured name gives the object
        // the same name as its key.
        Engine.RegisterPrefab("Menu/" + name, () => Obj(name, null, new[] { typeof(RectTransform) }.Concat(types).ToArray()));
    }

    static GameObject Row(string name)
    {
        // Keys must follow the "Menu/" + name form used by RowPrefab and the hand-registered Menu
        // prefabs.
        return Resources.Load<GameObject>("Menu/" + name);
    }
}

// The keep-alive script of the objects that live for the whole run (Sound, Music, the SDK and ad objects).
public class KeepOnLoad : MonoBehaviour
{
    void Awake()
    {
        // Unity's DontDestroyOnLoad works on root objects; every KeepOnLoad object in this file is
        // created with a null parent argument.
        DontDestroyOnLoad(gameObject);
    }
}
