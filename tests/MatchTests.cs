/*
 * Plays each match mode through its real scene. Play.Start saves a named guest profile, loads
 * Main, calls the mode's start method and waits for the scene. Input reaches the game as text
 * lines given to Start.Deliver for the joystick and the fire panel. Play.Half is the loop body of
 * the match tests: every half second it respawns, shoots the nearest foe in range and steers
 * toward a goal. The tests then check the return to Main, the rewards written to UserData and the
 * end panels' texts.
 */
using System.Globalization;
using System.Linq;
using BelvoTix;
using CnControls;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Playing the matches as a new player does: from the menu's handler into the scene, steering with the
// joystick and the fire panel (input lines), pressing the HUD and end-panel buttons.
public static class Play
{
    // A guest profile as the login leaves it, then the scene the menu's button would load.
    public static void Start(string scene, ModeCategory mode)
    {
        World.Begin();
        // Seed 9 makes the UnityEngine.Random draws repeat from run to run.
        UnityEngine.Random.InitState(9);
        // Axes are zeroed so no steering carries over from an earlier test.
        CnInputManager.SetAxis("Horizontal", 0);
        CnInputManager.SetAxis("Vertical", 0);
        // The bundled default profile, given a name and saved, serves as the guest. The network ID
        // and player name are set to match it.
        UserData user = GameData.getResourcesData<UserData>();
        user.Name = "游客1";
        GlobalManager.saveUserData(user);
        RangerNetwork.userID = SystemInfo.deviceUniqueIdentifier;
        RangerNetwork.playerName = user.Name;
        World.Load("Main");
        MainUIController main = World.Find<MainUIController>();
        if (mode == ModeCategory.Melee) main.StartMelee();
        else if (mode == ModeCategory.Team) main.startTeam();
        else if (mode == ModeCategory.Royale) main.startRoyale();
        else main.startTraining();
        // Waits up to 5 s for the mode's scene, then 0.1 s for it to set up.
        Assert.True(World.RunUntil(() => World.SceneName == scene, 5));
        Engine.RunFor(0.1f);
    }

    public static ControllerBase Cb { get { return World.Find<ControllerBase>(); } }
    /// <summary>
    /// Null while the controller has no character, as in Royale before the drop.
    /// </summary>
    public static Tank Me { get { GameObject c = Cb.character; return c != null ? c.GetComponent<Tank>() : null; } }

    // the fire panel through the start's input lines: press, drag toward the yaw (degrees, 0 = +z) for the distance, release
    public static void Fire(float yaw, float distance)
    {
        // The yaw is shifted by 60 degrees before conversion. The distance span from 5 to
        // AttackRange maps linearly onto 0 to 370 pixels of drag. For example, with AttackRange 25
        // a distance of 15 gives (15 - 5) * 370 / 20 = 185.
        float a = (yaw - 60) * Mathf.Deg2Rad, len = (distance - 5) * 370f / (Me.AttackRange - 5);
        string xy = XY(Mathf.Sin(a) * len, Mathf.Cos(a) * len);
        global::Start.Deliver("UI/FirePanel OnPointerDown 0,0");
        global::Start.Deliver("UI/FirePanel OnDrag " + xy);
        // One frame between drag and release, so the drag is taken in before the shot.
        Engine.Step();
        global::Start.Deliver("UI/FirePanel OnPointerUp " + xy);
    }

    /// <summary>
    /// The invariant culture keeps a dot as the decimal mark whatever the machine's locale.
    /// </summary>
    static string XY(float x, float y) { return x.ToString(CultureInfo.InvariantCulture) + "," + y.ToString(CultureInfo.InvariantCulture); }

    public static void FireAt(Vector3 p)
    {
        Vector3 d = p - Me.transform.position;
        d.y = 0;
        // The distance is clamped into the 5 to AttackRange span that Fire maps.
        Fire(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, Mathf.Clamp(d.magnitude, 5, Me.AttackRange));
    }

    public static void Steer(Vector3 toward)
    {
        Vector3 d = toward - Me.transform.position;
        d.y = 0;
        // Within 1 unit of the target the drag is zero, so the tank is not steered.
        d = d.magnitude > 1 ? d.normalized : Vector3.zero;
        // the joystick through the start's input lines: a finger pressed and dragged from its centre
        global::Start.Deliver("UI/sj OnPointerDown 0,0");
        // The unit direction is scaled to a 50-pixel drag.
        global::Start.Deliver("UI/sj OnDrag " + XY(d.x * 50, d.z * 50));
    }

    /// <summary>
    /// Invokes onClick directly, then steps one frame.
    /// </summary>
    public static void Press(string path) { GameObject.Find(path).GetComponent<Button>().onClick.Invoke(); Engine.Step(); }

    // One half-second of play: respawn when dead, shoot the nearest foe in range, steer to the goal.
    public static void Half(System.Func<Vector3?> goal)
    {
        Engine.RunFor(0.5f);
        Tank me = Me;
        if (me == null) return;
        if (!me.gameObject.activeSelf)
        {
            // While dead, the respawn button is pressed if its panel is up, and nothing else
            // happens this half.
            if (GameObject.Find("UI/resetPanel") != null) Press("UI/resetPanel/ResetButton");
            return;
        }
        // Foes are the other living tanks, and in Team mode only those of the other camp.
        Tank foe = Object.FindObjectsOfType<Tank>().Where(t => t != me && !t.IsDead && (GlobalManager.modeCategory != ModeCategory.Team || t.Camp != me.Camp))
            .OrderBy(t => Vector3.Distance(t.transform.position, me.transform.position)).FirstOrDefault();
        // Fires only with a 2-unit margin inside range and only when the gun is ready.
        if (foe != null && Vector3.Distance(foe.transform.position, me.transform.position) < me.AttackRange - 2 && me.CanFire()) FireAt(foe.transform.position);
        Vector3? g = goal();
        // With no goal, only the horizontal axis is zeroed.
        if (g.HasValue) Steer(g.Value); else CnInputManager.SetAxis("Horizontal", 0);
    }

    public static Vector3? Nearest(System.Collections.Generic.IEnumerable<GameObject> l)
    {
        // Destroyed objects compare equal to null and are skipped. An empty list gives null.
        GameObject g = l.Where(o => o != null).OrderBy(o => Vector3.Distance(o.transform.position, Me.transform.position)).FirstOrDefault();
        return g != null ? g.transform.position : (Vector3?)null;
    }
}

// The matches: Training, Melee, Team and Royale played through, a long pause leaving the match, the end panels' share and again.
public class MatchTests
{
    [Fact]
    public void Training_EndsSavedWhenTheEnemyFallsAndUnsavedWhenThePlayerFalls()
    {
        // Runs twice, once won and once lost, each from a new start.
        foreach (bool win in new[] { true, false })
        {
            Play.Start("Training", ModeCategory.Training);
            TrainingController tc = World.Find<TrainingController>();
            foreach (TrainingTurret t in Object.FindObjectsOfType<TrainingTurret>())
                while (t != null && t.gameObject.activeSelf && Time.time < 60) { Play.FireAt(t.transform.position); Engine.RunFor(1.5f); }
            Assert.True(tc.IsPKStart);
            Enemy enemy = Object.FindObjectOfType<Enemy>();
            Assert.NotNull(enemy);
            if (win) Assert.True(World.RunUntil(() => { if (enemy != null && Play.Me.CanFire()) Play.FireAt(enemy.transform.position); return enemy == null; }, 120));
            else
            {
                Assert.True(World.RunUntil(() => Play.Me.Life < Play.Me.LifeBase, 120));   // the enemy's shells reach the tank
                // Once a shell has hit, damage equal to the remaining life finishes the player.
                Play.Me.TakeDamage(Play.Me.Life, enemy);
            }
            Assert.True(World.RunUntil(() => World.SceneName == "Main", 10));
            // IsTraining is 1 only after the win.
            Assert.Equal(win ? 1 : 0, GameData.getData<UserData>().IsTraining);
        }
    }

    [Fact]
    public void Melee_RunsItsTimeWithBotsAndPaysByRankTwiceAfterAnAd()
    {
        Play.Start("Melee", ModeCategory.Melee);
        MeleeController mc = (MeleeController)Play.Cb;
        // After 2 s there are five bots and 40 to 50 experience cubes.
        Engine.RunFor(2);
        Assert.Equal(5, mc.enemys.Count);
        Assert.InRange(mc.experienceCubes.Count, 40, 50);
        while (mc.gameState != GameState.End && Time.time < 230) Play.Half(() => Play.Nearest(mc.experienceCubes));
        Assert.InRange(Time.time, 199, 203);
        Assert.True(Play.Me.Level > 1);
        Assert.True(mc.enemys.Sum(e => e.LifeBase - e.Life + e.DeadCount) > 0 || Play.Me.KillCount > 0);

        // Places are worked out as the controller does: sorted by score, descending, then numbered
        // by AddPlayerListSort.
        var rows = mc.GetAllPlayerAndAiList().OrderByDescending(a => a.Score).ToList();
        int rank = mc.AddPlayerListSort(rows).First(a => a.IsMine).Sort;
        UserData ud = GlobalManager.getUserData();
        // Gold is the starting 500 plus the place's gold. Shards come only from the place.
        Assert.Equal(500 + mc.GetSortGold(rank), ud.Gold);
        Assert.Equal(mc.GetSortShard(rank), ud.ShardCount);
        Assert.Equal(1, ud.TotalPlayCount);
        Engine.RunFor(2.5f);
        GameEndPanel gep = World.Find<GameEndPanel>();
        Assert.NotNull(gep);
        Assert.Equal(mc.GetSortGold(rank).ToString(), gep.txtGoldCount.text);

        // the double reward: the ad button, a finished video, the same reward once more
        Play.Press("gameEndUICanvas/gameEndPanel/btnAds");
        Engine.RunFor(0.5f);
        Assert.Equal(500 + 2 * mc.GetSortGold(rank), GlobalManager.getUserData().Gold);
        // The panel's shown gold doubles as well.
        Assert.Equal((2 * gep.goldCount).ToString(), gep.txtGoldCount.text);

        Play.Press("gameEndUICanvas/gameEndPanel/btnKnow");
        // Six rows, one for the player and one for each of the five bots.
        Assert.Equal(6, World.Find<GameEndDataPanel>().contentPanel.transform.childCount);
        Assert.True(World.Find<GameEndDataPanel>().contentPanel.activeInHierarchy);
        Play.Press("gameEndUICanvas/gameEndDataPanel/btnCancel");
        Assert.True(World.RunUntil(() => World.SceneName == "Main", 2));
    }

    [Fact]
    public void Team_CapturedPointsScoreUntilACampReaches100()
    {
        Play.Start("Team", ModeCategory.Team);
        TeamController tc = (TeamController)Play.Cb;
        // The player starts in the Red camp.
        Assert.Equal(Camp.Red, Play.Me.Camp);
        Engine.RunFor(3.5f);
        bool captured = false, counted = false;
        while (tc.gameState != GameState.End && Time.time < 300)
        {
            ResourcePoint[] points = Object.FindObjectsOfType<ResourcePoint>();
            Tank me = Play.Me;
            ResourcePoint inside = points.FirstOrDefault(p => Vector3.Distance(p.transform.position, me.transform.position) < 4);
            // Standing within 4 units of a point that is red counts as a capture.
            if (inside != null && inside.camp == Camp.Red) captured = true;
            // Counts only once the HUD's red number equals the red points in the scene and is not
            // zero.
            counted |= tc.tuc.txtRedPointCount.text == points.Count(p => p.camp == Camp.Red).ToString() && tc.tuc.txtRedPointCount.text != "0";
            // Heads to the nearest point that is not red. When all are red, it heads to the second
            // point.
            Play.Half(() => Play.Nearest(points.Where(p => p.camp != Camp.Red).Select(p => p.gameObject)) ?? points[1].transform.position);
        }
        Assert.True(captured);
        Assert.True(counted);   // the HUD counts the camp's points
        Assert.Equal(3, Object.FindObjectsOfType<ResourcePoint>().Length);
        Engine.RunFor(1.5f);
        GameEndPanel gep = World.Find<GameEndPanel>();
        Assert.NotNull(gep);
        TeamGameEndDataPanel data = tc.tuc.gameEndDataPanel.GetComponent<TeamGameEndDataPanel>();
        int red = int.Parse(data.txtRedScore.text), blue = int.Parse(data.txtBlueScore.text);
        Assert.True(red >= 100 || blue >= 100);
        // A win pays 100, a loss 10 and a draw 30, with titles 13, 14 and 18.
        int gold = red > blue ? 100 : red < blue ? 10 : 30;
        Assert.Equal(500 + gold, GlobalManager.getUserData().Gold);
        Assert.Equal(GameData.getText(red > blue ? "13" : red < blue ? "14" : "18"), gep.txtTitle.text);
    }

    [Fact]
    public void Royale_DropsFromTheAircraftAndPlacesBySurvivors()
    {
        Play.Start("Royale", ModeCategory.Royale);
        RoyaleController rc = (RoyaleController)Play.Cb;
        // After 5 s the aircraft exists, the parachute button shows, and there is no character
        // yet.
        Engine.RunFor(5);
        GameObject aircraft = GameObject.FindGameObjectWithTag("Aircraft");
        Assert.NotNull(aircraft);
        Assert.True(GameObject.Find("UI/btnParachute").activeSelf);
        Assert.Null(rc.character);
        // The jump switches to the battle state with the tank above height 10. It must land near
        // the ground within 4 s.
        Play.Press("UI/btnParachute");
        Assert.Equal(RoyaleState.Battle, rc.royaleState);
        Assert.True(Play.Me.transform.position.y > 10);
        Engine.RunFor(4);
        Assert.InRange(Play.Me.transform.position.y, -0.1f, 2f);
        float radius = 0;
        System.Collections.Generic.List<float> radii = new System.Collections.Generic.List<float>();
        while (rc.royaleState != RoyaleState.End && Time.time < 300)
        {
            // Records each new safe-zone radius. The first four must be 120, 80, 40 and 0.
            if (rc.realSafePlaceRadius != radius) radii.Add(radius = rc.realSafePlaceRadius);
            Play.Half(() => { GameObject sp = GameObject.FindGameObjectWithTag("SafePlace"); return sp != null ? sp.transform.position : (Vector3?)null; });
        }
        Assert.Equal(new float[] { 120, 80, 40, 0 }, radii.Take(4));
        Engine.RunFor(3.5f);
        UserData ud = GlobalManager.getUserData();
        RoyaleGameEndDataPanel dp = World.Find<RoyaleGameEndDataPanel>();
        // The place is the first number in the rank text, which must equal text 144 formatted with
        // the place and the player count.
        int place = int.Parse(System.Text.RegularExpressions.Regex.Match(dp.txtRank.text, @"\d+").Value);
        Assert.Equal(string.Format(GameData.getText("144"), place, rc.maxPlayerCount), dp.txtRank.text);
        // Being alive at the end means first place.
        Assert.True(Play.Me.IsDead ? place > 1 : place == 1);
        Assert.Equal(place == 1 ? 1 : 0, ud.ChickenCount);
        // The rank is taken from the place and floored at 0.
        Assert.Equal(System.Math.Max(0, rc.GetSortRank(place)), ud.Rank);
        Assert.Equal(500 + rc.GetSortGold(place), ud.Gold);
        Assert.Equal(rc.GetSortGold(place).ToString(), dp.txtGetGold.text);
    }

    // The engine's resume as a scene starts comes with no pause before it; a pause of over 4 s loses the match.
    [Fact]
    public void Resume_LeavesTheMatchOnlyAfterALongPause()
    {
        foreach (ModeCategory mode in new[] { ModeCategory.Melee, ModeCategory.Team, ModeCategory.Royale })
        {
            Play.Start(mode.ToString(), mode);
            Engine.RunFor(5);
            // A resume with no pause before it keeps the room and shows no box.
            Engine.ApplicationPause(false);
            Engine.Step();
            Assert.NotNull(RangerNetwork.room);
            Assert.Null(GameObject.Find("ConfirmPanel"));
            // A 5 s pause, over the 4 s limit, leaves the room and shows box 194.
            Engine.ApplicationPause(true);
            Engine.RunFor(5);
            Engine.ApplicationPause(false);
            Assert.Null(RangerNetwork.room);
            Assert.Equal(GameData.getText("194"), OnlineTests.Confirm());
        }
    }

    [Fact]
    public void EndOfMatch_SharesTheResultPictureAndPlaysAgain()
    {
        Play.Start("Melee", ModeCategory.Melee);
        Engine.RunFor(2);
        // Setting the match clock to its limit makes the match end within 1.5 s.
        Play.Cb.timeCache = MeleeController.MELEE_TIME;
        Engine.RunFor(1.5f);
        Play.Press("gameEndUICanvas/gameEndPanel/btnKnow");
        // Clearing the image shows that the share captures a new one.
        com.belvotix.tankbattle2.MyPluginClass.LastImage = null;
        Play.Press("gameEndUICanvas/gameEndDataPanel/btnShare2");
        Engine.Step();
        // The share goes to the timeline scene, and the data panel stays open.
        Assert.Equal((int)WXScene.WXSceneTimeline, com.belvotix.tankbattle2.MyPluginClass.LastScene);
        Assert.NotNull(com.belvotix.tankbattle2.MyPluginClass.LastImage);
        Assert.True(GameObject.Find("gameEndUICanvas/gameEndDataPanel").activeSelf);

        // play again: the next offline match has its room, its clock moves, its Cancel leads back
        Play.Press("gameEndUICanvas/gameEndDataPanel/btnAgain");
        Assert.True(World.RunUntil(() => World.SceneName == "Loading", 3));
        Assert.True(World.RunUntil(() => World.SceneName == "Melee", 5));
        Engine.RunFor(3);
        // The new match clock reads 2 to 4 s after 3 s, so it starts again from zero.
        Assert.InRange(Play.Cb.timeCache, 2, 4);
        World.Find<MeleeUIController>().CancelButtonClick();
        Assert.True(World.RunUntil(() => World.SceneName == "Main", 3));
    }
}
