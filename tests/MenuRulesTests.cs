/*
 * Each test starts a new world and user profile through Profile, then calls one GlobalManager or
 * sign-in rule and checks the user's fields afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using Xunit;

// The rules the menu rests on: rune bonus, experience, ladder rank, sign-in.
public class MenuRulesTests
{
    static UserData U { get { return GlobalManager.getUserData(); } }

    /// <summary>
    /// World.Begin must run before initUserData; the returned user is the same object that U and
    /// GlobalManager read, so edits through it reach the rules.
    /// </summary>
    static UserData Profile()
    {
        World.Begin();
        GameData.initUserData();
        return U;
    }

    [Fact]
    public void RuneBonusOfTheSelectedPageIsAddedToACopyOfTheTank()
    {
        UserData u = Profile();
        // two attack runes, a life rune and five attack-speed runes on page 0; page 1 empty
        int[] page = { 1, 1, 3, 2, 2, 2, 2, 2 };
        u.Runes = new List<List<UserRune>> { page.Select((id, i) => new UserRune { Index = i, RuneID = id }).ToList(), new List<UserRune>() };
        TankData tank = GameData.getSingleData<TankData>(2);
        TankData buffed = GlobalManager.ApplyRuneBuff(tank);
        Assert.Equal(tank.Power + 10, buffed.Power);
        Assert.Equal(tank.Life + 50, buffed.Life);
        Assert.Equal((int)(tank.ShootSpeed * 1.1), buffed.ShootSpeed);
        Assert.Equal(tank.MoveSpeed, buffed.MoveSpeed);
        // The stored tank still has power 100, so ApplyRuneBuff changed a copy and not the game
        // data.
        Assert.Equal(100, GameData.getSingleData<TankData>(2).Power);

        // Page 1 is empty, so the buffed power equals the base.
        u.SelectRunePage = 1;
        Assert.Equal(tank.Power, GlobalManager.ApplyRuneBuff(tank).Power);
    }

    [Fact]
    public void ExperienceCarriesOverLevelsAndStopsAtTheTop()
    {
        UserData u = Profile();
        // Worked: 300 - 100 = 200 for level 2, 200 - 150 = 50 left at level 3.
        GlobalManager.AddLevelExperience(300);   // 100 for level 1, 150 for level 2
        Assert.Equal(3, u.Level);
        Assert.Equal(50, u.Experience);
        GlobalManager.AddLevelExperience(30);
        Assert.Equal(3, u.Level);
        Assert.Equal(80, u.Experience);
        // The saved data shows level 3 too, so gaining a level stores the profile.
        Assert.Equal(3, GameData.getData<UserData>().Level);

        u.Level = GameData.getAllData<GradeData>().Last().Level;
        GlobalManager.AddLevelExperience(1000);
        Assert.Equal(0, u.Experience);
    }

    [Fact]
    public void RankStaysInsideTheLadder()
    {
        UserData u = Profile();
        u.Rank = 5;
        // 5 - 12 = -7 clamps to 0; below, 95 + 10 clamps to the last ladder rank.
        GlobalManager.AddStar(-12);
        Assert.Equal(0, u.Rank);
        u.Rank = 95;
        GlobalManager.AddStar(10);
        Assert.Equal(GameData.getAllData<LadderLevelData>().Last().Rank, u.Rank);
        Assert.Equal("王者", GlobalManager.GetRankTitle(u.Rank));
        Assert.Equal("黄金", GlobalManager.GetRankTitle(44));
    }

    [Fact]
    public void TheFourteenthSignInGivesTheTankOnceThenGemsAndStartsOver()
    {
        // Thirteen earlier sign-ins make Signin(1) the fourteenth.
        Menu.GuestToMain(u => u.ContinuousSigninCount = 13);
        SigninPanel panel = Menu.Main.signinPanel.GetComponent<SigninPanel>();
        panel.Signin(1);
        Assert.True(U.Heros.First(h => h.ID == 4).IsUnLocked);
        Assert.Equal(0, U.ContinuousSigninCount);

        // The tank is already unlocked, so this fourteenth sign-in gives 30 gems instead.
        U.ContinuousSigninCount = 13;
        panel.Signin(1);
        Assert.Equal(30, U.CurrencyGem);
    }
}
