/*
 * xUnit facts that play the combat rules in the match scenes. Each fact starts a scene through
 * Play.Start, except the reward tables, which use bare controllers after World.Begin. Simulated
 * time moves forward with Engine.RunFor and Engine.Step, and the asserts check tanks, bots,
 * pickups, UI text and room custom properties. Bot and Spawn set up the common cases: a frozen bot
 * at a chosen place, and a scene object created through RangerNetwork with one frame stepped after
 * it. Several waits are set on either side of a named duration, such as checks at 1 and 2.5
 * seconds around a 2-second stun.
 */
using System.Linq;
using BelvoTix;
using RangerNet;
using UnityEngine;
using Xunit;

// The rules the matches rest on, in the match scenes.
public class CombatRulesTests
{
    // a bot held still at a place
    static Enemy Bot(int i, Vector3 at)
    {
        // IsStop is set before the move so the bot stays where it is put, which lets damage be
        // measured at a known distance.
        Enemy e = Play.Cb.enemys[i];
        e.IsStop = true;
        e.transform.position = at;
        return e;
    }

    /// <summary>
    /// One frame is stepped after creation, and several callers assert right away with no further
    /// run.
    /// </summary>
    static GameObject Spawn(string prefab, Vector3 at) { GameObject g = RangerNetwork.InstantiateSceneObject(prefab, at); Engine.Step(); return g; }

    [Fact]
    public void Damage_FallsWithDistanceAndArmourAndIsDodged()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Engine.RunFor(1.5f);
        Enemy e = Bot(0, new Vector3(-30, 0, -30));
        e.DodgeChance = 0;
        // a bomb of the Royale bombing: 200 at its centre, nothing at 20, times 1 - 0.06a / (1 + 0.06a)
        foreach (int armour in new[] { 10, 0 })
        {
            // Worked numbers: the bomb sits 10 from the bot, half of its 20 reach, so the raw hit
            // is 100. Armour 10 takes 0.6 / 1.6 = 0.375 off, leaving 100 × 0.625 = 62.5, asserted
            // as 62. Armour 0 keeps all 100. Life is refilled each round, so each assert sees one
            // bomb only.
            e.Armor = armour;
            e.Life = e.LifeBase;
            Spawn("BombPoint", e.transform.position + new Vector3(10, 0, 0));
            Assert.Equal(e.LifeBase - (armour == 10 ? 62 : 100), e.Life);
        }
        e.DodgeChance = 1;
        e.Life = e.LifeBase;
        Spawn("BombPoint", e.transform.position + new Vector3(5, 0, 0));
        Assert.Equal(e.LifeBase, e.Life);

        // the player's shell from the fire panel lands on a bot and hurts it
        e.DodgeChance = 0;
        // The bot goes 15 ahead of the player on z, and two seconds are run so the shell fired
        // there can land.
        e.transform.position = Play.Me.transform.position + new Vector3(0, 0, 15);
        Play.FireAt(e.transform.position);
        Engine.RunFor(2);
        Assert.True(e.Life < e.LifeBase);
    }

    [Fact]
    public void Kills_CreditTheKillerAndCountStreaksWithin13Seconds()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Engine.RunFor(1.5f);
        Tank me = Play.Me;
        for (int i = 0; i < 5; i++) Bot(i, new Vector3(10 * i - 20, 0, -38));
        int[] streak = new int[4];
        for (int i = 0; i < 4; i++)
        {
            // Before the fourth kill, 14 seconds pass, more than the 13-second window, so that
            // kill must restart the streak at 1.
            if (i == 3) Engine.RunFor(14);
            Enemy e = Play.Cb.enemys[i];
            int score = me.TotalScore;
            // Damage equal to the bot's whole life kills it in one call, with the player named as
            // killer.
            e.TakeDamage(e.Life, me);
            Assert.Equal(score + Unit.TANK_EXPERIENCE, me.TotalScore);
            streak[i] = me.ContinuousKillCount;
            Assert.Equal(1, e.DeadCount);
            Assert.False(e.gameObject.activeSelf);
        }
        // first blood, double, triple; after the pause a shut-down starts a new streak
        Assert.Equal(new[] { 1, 2, 3, 1 }, streak);
        // The four kills must show in three places: the tank's count, the room property and the
        // melee UI's kill text.
        Assert.Equal(4, me.KillCount);
        Assert.Equal(4, (int)RangerNetwork.room.CustomProperties["ROOM_KILL_COUNT"]);
        Assert.Equal("4", World.Find<MeleeUIController>().killCountText.text);

        // a bot comes back after a while; the player through the reset panel
        Engine.RunFor(5);
        Assert.True(Play.Cb.enemys[3].gameObject.activeSelf);
        Assert.Equal(Play.Cb.enemys[3].LifeBase, Play.Cb.enemys[3].Life);
        me.TakeDamage(me.Life, Play.Cb.enemys[3]);
        Assert.False(me.gameObject.activeSelf);
        Assert.Equal(1, me.DeadCount);
        // The reset button must revive the player at full life, and afterwards the reset panel
        // must no longer be found.
        Play.Press("UI/resetPanel/ResetButton");
        Assert.True(me.gameObject.activeSelf);
        Assert.Equal(me.LifeBase, me.Life);
        Assert.False(GameObject.Find("UI/resetPanel") != null);
    }

    [Fact]
    public void Skills_PassiveAtSpawnActiveFromThePanelAndOnHit()
    {
        // the hero with its armour-piercing shot and the ace-paddler passive learned
        Play.Start("Melee", ModeCategory.Melee);
        // Category 17 is levelled before setData is called again. The assert that follows expects
        // ShootSpeed to be the base plus a tenth of it, so with an integer base of 25 that is 27.
        UserHeroData hero = GlobalManager.getUserData().Heros.First(h => h.IsBattle);
        hero.SkillLevels.First(s => s.AbilityCategoryID == 17).Level = 1;
        Tank me = Play.Me;
        me.setData(GameData.getSingleData<TankData>(hero.ID), 1, 1);
        Assert.Equal(me.ShootSpeedBase + me.ShootSpeedBase / 10, me.ShootSpeed);

        Engine.RunFor(1.5f);
        Enemy e = Bot(0, me.transform.position + new Vector3(0, 0, 15));
        e.DodgeChance = 0;
        // The armour-piercing shot must cut the armour of 20 down to 10, and three seconds later
        // it must be back at 20.
        int armour = e.Armor = 20;
        // The ability plus one frame must open its fire panel, and firing through that panel must
        // close it again.
        me.Abilitys.OfType<ArmorPiercing>().Single().execute();
        Engine.Step();
        Assert.NotNull(Object.FindObjectOfType<FirePanelArmorPiercing>());
        Play.FireAt(e.transform.position);
        Engine.RunFor(1);
        Assert.True(e.Life < e.LifeBase);
        Assert.Equal(armour - 10, e.Armor);
        Assert.Null(Object.FindObjectOfType<FirePanelArmorPiercing>());
        Engine.RunFor(3);
        Assert.Equal(armour, e.Armor);
    }

    [Fact]
    public void Cancel_LeavesTheMatchForTheMenu()
    {
        Play.Start("Training", ModeCategory.Training);
        World.Find<TrainingUIController>().ShowSetPanel();
        Play.Press("UI/setPanel/CancelButton");
        // RunUntil gives up after 2 seconds, so the cancel must reach the Main scene within that
        // time.
        Assert.True(World.RunUntil(() => World.SceneName == "Main", 2));
    }

    [Fact]
    public void Experience_LevelsUpAtEachThresholdCarryingTheRest()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Tank me = Play.Me;
        // Worked thresholds: 49 stays at level 1, and one more reaches level 2 with 0 left, so
        // level 1 needs 50. Then 65 more reach level 3 with 5 left, so level 2 needs 60.
        me.AddTankExperience(49);
        Assert.Equal(1, me.Level);
        me.AddTankExperience(1);
        Assert.Equal(2, me.Level);
        Assert.Equal(0, me.Experience);
        me.AddTankExperience(65);
        Assert.Equal(3, me.Level);
        Assert.Equal(5, me.Experience);

        // a cube within the magnet's reach flies in: 10 experience and 10 score
        int score = me.TotalScore, exp = me.Experience;
        Spawn("ExperienceCube", me.transform.position + new Vector3(3, 0, 0));
        Engine.RunFor(1);
        Assert.Equal(score + 10, me.TotalScore);
        Assert.Equal(exp + 10, me.Experience);
    }

    [Fact]
    public void Buffs_ActForTheirTimeAndEndOnRespawn()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Tank me = Play.Me;
        int power = me.Power, speed = me.MoveSpeed;
        Spawn("AttackProp", me.transform.position + new Vector3(2, 0, 0));
        Spawn("MoveSpeedProp", me.transform.position + new Vector3(-2, 0, 0));
        Engine.RunFor(1);
        // Each pickup raises its stat by half with integer division, so a power of 25 becomes 37.
        Assert.Equal(power + power / 2, me.Power);
        Assert.Equal(speed + speed / 2, me.MoveSpeed);
        // After 1 + 9.5 seconds from the pickups, both stats must be back and the buff list empty.
        Engine.RunFor(9.5f);
        Assert.Equal(power, me.Power);
        Assert.Equal(speed, me.MoveSpeed);
        Assert.Empty(me.Buffs);

        // a stun stops moving and firing until it runs out; a respawn clears what is left
        me.addBuff(new SwoonBuff { EndTime = Time.time + 2, ExecuteCategory = ExecuteCategory.单次 });
        // This pickup lands during the 2-second stun. The checks at 1 and 2.5 seconds fall on
        // either side of the stun's end, and the attack buff must still hold afterwards.
        Spawn("AttackProp", me.transform.position + new Vector3(2, 0, 0));
        Engine.RunFor(1);
        Assert.False(me.CanFire());
        Engine.RunFor(1.5f);
        Assert.True(me.CanFire());
        Assert.Equal(power + power / 2, me.Power);
        me.TakeDamage(me.Life, null);
        Play.Press("UI/resetPanel/ResetButton");
        Assert.Equal(power, me.Power);
        Assert.Empty(me.Buffs);
    }

    [Fact]
    public void MapObjects_SafeRoomMineCrateAndTurret()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Engine.RunFor(6);
        Tank me = Play.Me;
        // inside the safe room nothing hurts
        me.transform.position = Object.FindObjectOfType<SafeRoom>().transform.position;
        // A short run lets the tank settle in the safe room. There a 100-point hit must change
        // nothing, and back at the origin protection must be off.
        Engine.RunFor(0.2f);
        int life = me.Life;
        me.TakeDamage(100, null);
        Assert.Equal(life, me.Life);
        me.transform.position = new Vector3(0, 0, 0);
        Engine.RunFor(0.2f);
        Assert.False(me.IsProtection);

        // a hidden mine arms when a tank drives on it and blows half a second later
        InvisibleMine mine = Object.FindObjectOfType<InvisibleMine>();
        // One second after a frozen bot is put on the mine, the mine must be gone. The bot must be
        // hurt or dead, because the blast may kill it.
        Enemy e = Bot(0, mine.transform.position);
        Engine.RunFor(1);
        Assert.True(mine == null);
        Assert.True(e.Life < e.LifeBase || e.DeadCount > 0);

        // a crate falls, a blast on the ground breaks it into a pickup
        GameObject crate = Spawn("Crate", new Vector3(-10, 10, -10));
        // Dropped from a height of 10, the crate must rest within half a unit of the ground after
        // 3 seconds.
        Engine.RunFor(3);
        Assert.InRange(crate.transform.position.y, 0, 0.5f);
        int props = Object.FindObjectsOfType<Prop>().Length;
        // Spawn already steps once, and the extra step gives the blast time to break the crate
        // into exactly one more Prop.
        Spawn("BombPoint", crate.transform.position);
        Engine.Step();
        Assert.True(crate == null);
        Assert.Equal(props + 1, Object.FindObjectsOfType<Prop>().Length);

        // one turret at a time; its fall scatters five cubes
        Play.Cb.SceneTurretHandeInterval();
        // Even after two interval calls, only a single tagged turret may exist.
        Play.Cb.SceneTurretHandeInterval();
        Engine.Step();
        Assert.Single(GameObject.FindGameObjectsWithTag("TurretNPC"));
        TurretNPC turret = Object.FindObjectOfType<TurretNPC>();
        int cubes = Object.FindObjectsOfType<ExperienceCube>().Length;
        // Killing the turret must add five cubes and count as the player's only kill.
        turret.TakeDamage(turret.Life, me);
        Engine.Step();
        Assert.Empty(GameObject.FindGameObjectsWithTag("TurretNPC"));
        Assert.Equal(cubes + 5, Object.FindObjectsOfType<ExperienceCube>().Length);
        Assert.Equal(1, me.KillCount);
    }

    [Fact]
    public void Rewards_FollowTheRankTables()
    {
        World.Begin();
        MeleeController melee = new GameObject().AddComponent<MeleeController>();
        RoyaleController royale = new GameObject().AddComponent<RoyaleController>();
        // Melee ranks pay by integer shares. Gold is 80, 52 and 26 for the top three and 8 from
        // fourth place on, with 6th the same as 4th. Shards follow the same pattern as 20, 13, 6
        // and 2.
        Assert.Equal(new[] { 80, 52, 26, 8, 8 }, new[] { 1, 2, 3, 4, 6 }.Select(melee.GetSortGold));
        Assert.Equal(new[] { 20, 13, 6, 2, 2 }, new[] { 1, 2, 3, 4, 6 }.Select(melee.GetSortShard));
        Assert.Equal(new[] { 100, 80, 10, 10 }, new[] { 1, 2, 9, 12 }.Select(royale.GetSortGold));
        // GetSortRank gives 1 for ranks 1 and 3, 0 for ranks 4 and 8, and -1 for rank 9.
        Assert.Equal(new[] { 1, 1, 0, 0, -1 }, new[] { 1, 3, 4, 8, 9 }.Select(royale.GetSortRank));
        royale.totalKillCount = 2;
        // With two kills, first place earns 120 instead of 100.
        Assert.Equal(120, royale.GetSortGold(1));
    }

    [Fact]
    public void Capture_TakesTwoSecondsScoresEveryTwoAndRepairs()
    {
        Play.Start("Team", ModeCategory.Team);
        // All bots are frozen at (40, 0, 40) so that none of them contests point 2.
        Engine.RunFor(3.5f);
        foreach (Enemy e in Play.Cb.enemys) { e.IsStop = true; e.transform.position = new Vector3(40, 0, 40); }
        ResourcePoint point = Object.FindObjectsOfType<ResourcePoint>().First(p => p.ID == 2);
        Tank me = Play.Me;
        me.transform.position = point.transform.position;
        // 1.5 seconds on the point is too short for the two-second capture. Two more seconds must
        // turn it Red.
        Engine.RunFor(1.5f);
        Assert.Equal(Camp.No, point.camp);
        Engine.RunFor(2);
        Assert.Equal(Camp.Red, point.camp);
        int red = (int)RangerNetwork.room.CustomProperties["TeamRed"];
        Engine.RunFor(4);
        // Four seconds at one point every two seconds gives 2, and the range of 1 to 3 allows for
        // where the scoring tick falls.
        Assert.InRange((int)RangerNetwork.room.CustomProperties["TeamRed"], red + 1, red + 3);

        // a blue tank cannot take it back within the ten seconds' protection
        Enemy blue = Play.Cb.enemys.First(e => e.Camp == Camp.Blue);
        blue.transform.position = point.transform.position + new Vector3(2, 0, 0);
        Engine.RunFor(3);
        Assert.Equal(Camp.Red, point.camp);

        // own tanks inside are repaired 15 every 3 seconds
        me.Life = me.LifeBase - 100;
        Engine.RunFor(3.1f);
        Assert.True(me.Life > me.LifeBase - 100 && (me.Life - me.LifeBase + 100) % 15 == 0);
    }

    [Fact]
    public void Royale_ShellStockAndPoisonOutsideTheCircle()
    {
        Play.Start("Royale", ModeCategory.Royale);
        RoyaleController rc = (RoyaleController)Play.Cb;
        Engine.RunFor(41);
        // away from the bombing zone
        Vector3 bombs = GameObject.FindGameObjectWithTag("BombPlace").transform.position;
        // The player is put 150 from the origin, on the side away from the bombing place. Within 1
        // of the origin that direction is unreliable, so a fixed point on x is used instead.
        Play.Me.transform.position = bombs.magnitude > 1 ? -bombs.normalized * 150 : new Vector3(150, 0, 0);
        foreach (Enemy e in rc.enemys) e.IsStop = true;
        // Bots are frozen and turrets destroyed, so no other source of damage reaches the player.
        foreach (GameObject t in GameObject.FindGameObjectsWithTag("TurretNPC")) Object.Destroy(t);
        Tank me = Play.Me;
        Assert.NotNull(me);

        // shells picked up go to the stock, a shot uses one
        Spawn("ShellProp", me.transform.position + new Vector3(2, 0, 0));
        Engine.RunFor(1);
        Assert.True(me.royaleProps.ContainsKey(1), "shells " + me.transform.position);
        // One shell pickup fills stock slot 1 with 5, and one shot leaves 4.
        Assert.Equal(5, me.royaleProps[1]);
        Play.Fire(0, 10);
        Assert.Equal(4, me.royaleProps[1]);

        Assert.True(World.RunUntil(() => rc.realSafePlaceRadius == 120, 60));
        GameObject sp = GameObject.FindGameObjectWithTag("SafePlace");
        me.transform.position = sp.transform.position;
        me.Life = me.LifeBase;
        Engine.RunFor(2);
        Assert.Equal(me.LifeBase, me.Life);
        // A distance of 125 from the centre is 5 outside the 120 radius.
        me.transform.position = sp.transform.position + new Vector3(125, 0, 0);
        Engine.RunFor(2);
        // Each poison tick takes LifeBase / safePoisonInterval, so a LifeBase of 1000 with an
        // interval of 20 gives ticks of 50. The loss must be a positive multiple of that tick.
        int lost = me.LifeBase - me.Life, tick = me.LifeBase / rc.safePoisonInterval;
        Assert.True(lost > 0 && lost % tick == 0);
    }
}
