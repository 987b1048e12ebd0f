/*
 * Walks the splash scene's start flows against the loopback game server. It covers the version
 * check and the login panel, guest login into Training and then Main on the next start, login with
 * a chosen name and the names it refuses, binding a guest profile, logout and the flag choice.
 * Menu supplies the login and dialog steps and reads tips and confirms. World sets up each run and
 * waits for scene changes. The server lives across tests, so the tests that change it reset it or
 * use fresh names.
 */
using System;
using System.IO;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start: version check, guest login, chat-app login and naming, binding, logout, the flag.
public class SplashTests
{
    /// <summary>
    /// Looked up each time it is read, because a scene load replaces the controller; after a load
    /// it refers to the new one.
    /// </summary>
    static SplashUIController Splash { get { return Menu.Find<SplashUIController>(); } }

    [Fact]
    public void FirstStartChecksTheVersionAndShowsTheLoginPanel()
    {
        World.Begin("Splash");
        // Waits in real time because the version answer comes back from the server over its HTTP
        // port.
        Assert.True(World.Wait(() => !Splash.loadingPanel.activeSelf));
        // The check passes only when the server's date matches the local date in yyyyMMdd form.
        Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), GlobalManager.serverDateStr);   // the server's answer
        Assert.True(Splash.loginPanel.activeSelf);
        Assert.False(Splash.startPanel.activeSelf);
        Assert.Equal(GameData.getText("90"), Splash.toglePrivacy.transform.Find("Label").GetComponent<Text>().text);
        // Sound and Music are made once and kept across scenes
        World.Load("Splash");
        Assert.Single(GameObject.FindGameObjectsWithTag("Sound"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
    }

    [Fact]
    public void ANewerServerVersionAsksForTheUpdate()
    {
        World.Begin();
        // A server version above the game's makes the splash show the update confirm and keep the
        // loading panel up. finally puts 1.1 back, since the same server serves every later test.
        World.Server.GameVersion = "1.2";
        try
        {
            World.Load("Splash");
            World.Wait(() => Menu.Confirm() != null);
            Assert.Equal(GameData.getText("166"), Menu.Confirm());
            Assert.True(Splash.loadingPanel.activeSelf);
        }
        finally { World.Server.GameVersion = "1.1"; }
    }

    [Fact]
    public void GuestLoginNeedsThePrivacyBoxThenTrainsFirstAndStartsMainAfter()
    {
        World.Begin("Splash");
        // Guest login without the privacy box ticked only shows a tip: no confirm opens and no
        // user data is made.
        Splash.onGuestLogin();
        Engine.Step();
        Assert.Equal(GameData.getText("92"), Menu.Tip());
        Assert.Null(Menu.Confirm());
        Assert.Null(GlobalManager.getUserData());

        // On this first run the completed guest login goes to Training with MainGuided set to 1.
        Menu.GuestLogin();
        Assert.Equal("Training", World.SceneName);
        UserData saved = GameData.getData<UserData>();
        Assert.StartsWith("游客", saved.Name);
        Assert.True(saved.IsGuest);
        Assert.Equal(1, saved.MainGuided);

        // the next start shows the saved name and goes to Main
        Menu.Restart("Splash");
        Assert.True(Splash.startPanel.activeSelf);
        Assert.Equal(saved.Name, Splash.nameText.text);
        Splash.StartGame();
        Assert.True(World.RunUntil(() => World.SceneName == "Main", 3));
    }

    [Fact]
    public void ChatAppLoginRefusesSensitiveTakenAndEmptyNamesThenSavesAGoodOne()
    {
        // A random suffix keeps the name new on the shared server. The first login claims it so
        // that the loop below can find it taken.
        string taken = "名将" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Menu.WxLogin();
        Splash.inputField.text = taken;
        Splash.onSetNameOk();
        Assert.True(World.RunUntil(() => World.SceneName == "Training", 3));

        // A second login comes with a name already filled in, and ChangeName makes one that ends
        // in six digits.
        Menu.WxLogin();
        Assert.NotEqual("", Splash.inputField.text);
        Splash.ChangeName();
        Assert.Matches("[0-9]{6}$", Splash.inputField.text);
        // Each pair is a name and the tip it must raise; after every refusal the name panel stays
        // open.
        foreach (string[] bad in new[] { new[] { "我是管理员", GameData.getText("170") }, new[] { taken, "昵称已存在" }, new[] { " ", "昵称已存在" } })
        {
            Splash.inputField.text = bad[0];
            Splash.onSetNameOk();
            Engine.Step();
            Assert.Equal(bad[1], Menu.Tip());
            Assert.True(Splash.setNamePanel.activeSelf);
            Menu.WaitTips();
        }
        // The spaces around the name are trimmed before it is saved.
        Splash.inputField.text = " 新名字 ";
        Splash.onSetNameOk();
        Assert.True(World.RunUntil(() => World.SceneName == "Training", 3));
        UserData saved = GameData.getData<UserData>();
        Assert.Equal("新名字", saved.Name);
        Assert.False(saved.IsGuest);
    }

    [Fact]
    public void BindingKeepsTheGuestProfileAndAsksForAName()
    {
        Menu.GuestToMain();
        int gold = GlobalManager.getUserData().Gold;
        // Binding from Main goes back to the splash with the bind panel showing in place of the
        // login panel.
        Menu.Find<MainUIController>().GotoBindWechat();
        Assert.True(World.RunUntil(() => World.SceneName == "Splash", 3));
        Engine.Step();
        Assert.True(Splash.wechatBindPanel.activeSelf);
        Assert.False(Splash.loginPanel.activeSelf);

        Splash.onWechatBindClicked();
        Assert.True(World.RunUntil(() => Splash.setNamePanel.activeSelf, 3));
        string name = "绑定" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Splash.inputField.text = name;
        Splash.onSetNameOk();
        Assert.True(World.RunUntil(() => World.SceneName == "Main", 3));
        // The bound profile keeps the guest's gold and gains a token and the new name.
        UserData saved = GameData.getData<UserData>();
        Assert.Equal(name, saved.Name);
        Assert.False(saved.IsGuest);
        Assert.False(string.IsNullOrEmpty(saved.Token));
        Assert.Equal(gold, saved.Gold);
        Engine.Step();
        Assert.Equal(name, Menu.Main.txtName.text);
        Assert.False(Menu.Main.newFriendRequestCountText.transform.parent.gameObject.activeSelf);   // no request: badge hidden
    }

    [Fact]
    public void LogoutDeletesTheSaveAndShowsTheLoginPanel()
    {
        Menu.GuestToMain();
        Menu.Restart("Splash");
        // Logout asks first. After Ok, the save file is gone and the login panel shows.
        Splash.onLogout();
        Engine.Step();
        Assert.Equal("确定退出登录?", Menu.Confirm());
        Menu.Ok();
        World.RunUntil(() => Splash != null && Splash.loginPanel.activeSelf, 3);
        Assert.True(Splash.loginPanel.activeSelf);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "UserData.json")));
    }

    [Fact]
    public void AFlagClickIsKeptAsThePlayerImage()
    {
        World.Begin("Splash");
        Splash.ShowFlagPanel();
        Engine.Step();
        FlagImage[] flags = UnityEngine.Object.FindObjectsOfType<FlagImage>();
        // One FlagImage is shown for each PNG in the flags folder.
        Assert.Equal(Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/Graphics/Flags"), "*.png").Length, flags.Length);
        FlagImage flag = flags.First(f => f.flagImage.sprite.name == "Japan");
        // Start.Deliver addresses the flag by its name and its 1-based position among the found
        // objects, so the first one found is #1.
        Start.Deliver("FlagImage(Clone)#" + (Array.IndexOf(flags, flag) + 1) + " OnPointerClick");
        // The click stores the flag's name under playerImagePrefKey, puts it on the flag button
        // and closes the panel.
        Assert.Equal("Japan", PlayerPrefs.GetString(GlobalManager.playerImagePrefKey));
        Assert.Equal("Japan", Splash.btnFlag.GetComponent<Image>().sprite.name);
        Assert.False(Splash.flagPanel.activeSelf);
    }
}
