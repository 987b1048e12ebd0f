/*
 * Runs a red-versus-blue team match. Start spawns the local player's tank. On the master client it
 * also zeroes the shared score properties in the room and schedules bots, experience cubes,
 * resource points and timed scene events. Update polls those room properties and ends the match
 * when either team reaches TEAM_SUCCESS_KILL. CalculateResult then ranks players and bots, turns
 * the team outcome into gold and experience, fills the end-of-game panels through tuc and writes
 * the rewards to GlobalManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RangerNet;
using UnityEngine.SceneManagement;

namespace BelvoTix
{
    public class TeamController : ControllerBase
    {
        /// <summary>
        /// Match experience is GRADE_EXPERIENCE_MIN plus GRADE_EXPERIENCE_ADD_RATE for each level
        /// above 1, capped at GRADE_EXPERIENCE_ADD_MAX (see GetEexperience).
        /// </summary>
        public const int GRADE_EXPERIENCE_MIN = 3;
        public const int GRADE_EXPERIENCE_ADD_RATE = 3;
        public const int GRADE_EXPERIENCE_ADD_MAX = 30;

        /// <summary>
        /// These are room custom-property keys for the two team scores. TeamUIController reads the
        /// same constants to draw the score display, so both classes must keep using them.
        /// </summary>
        public const string RED_TEAM_SCORE_PROP = "TeamRed";
        public const string BLUE_TEAM_SCORE_PROP = "TeamBlue";
        /// <summary>
        /// This is the score a team must reach to end the match. SpawComputer also divides the
        /// user's win count by it to scale bot strength.
        /// </summary>
        private const int TEAM_SUCCESS_KILL = 100;

        /// <summary>
        /// A victory pays this much gold; a defeat pays 10 and a draw pays 30.
        /// </summary>
        public const int GET_GOLD_BASE = 100;

        public GameObject redBirthPoint;
        public GameObject blueBirthPoint;

        /// <summary>
        /// Matched to resourcePointPrefabs by index: position i spawns prefab i, so
        /// resourcePointPrefabs needs at least as many entries as resourcePoints.
        /// </summary>
        public List<GameObject> resourcePoints;
        public List<GameObject> resourcePointPrefabs;

        /// <summary>
        /// Looked up in Start instead of being set in the inspector.
        /// </summary>
        [NonSerialized]
        public TeamUIController tuc;
        // Use this for initialization
        void Start()
        {
            tuc = GameObject.Find("UI").GetComponent<TeamUIController>();
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");

            var tank = SpawPlayer();

            // These handlers keep the on-screen kill and death counters in step with the tank's
            // own counts.
            tank.onDead += (count) =>
            {
                tuc.deadCountText.text = count.ToString();
            };

            tank.onKill += (count) =>
            {
                tuc.killCountText.text = count.ToString();
            };
            // Only the master client creates shared state; other clients just read the room
            // properties it writes.
            if (RangerNetwork.IsMasterClient)
            {

                // All three counters start at zero. Update and CalculateResult cast the two team
                // entries to int, so they must stay ints.
                var hash = new Hashtable();
                hash.Add(RED_TEAM_SCORE_PROP, 0);
                hash.Add(BLUE_TEAM_SCORE_PROP, 0);
                hash.Add("ROOM_KILL_COUNT", 0);
                RangerNetwork.room.SetCustomProperties(hash);

                // Runs now and again after one second. The second call adds bots only while enemys
                // holds fewer entries than there are free seats, so it tops the roster up instead
                // of adding a full set again.
                SpawComputer();
                // Invoke and InvokeRepeating look methods up by name, so renaming any of these
                // methods silently stops its timer. Cubes are handled every second from 5 s, a
                // crate spawns every 30 s, and the turret handler runs every 60 s from 20 s.
                Invoke("SpawComputer", 1f);
                Invoke("SpawExperienceCubes", 2f);
                Invoke("SpawResourcePoints", 3f);
                InvokeRepeating("SceneExperienceCubeHande", 5f, 1f);
                InvokeRepeating("SpawSingleCrate", 30f, 30f);
                InvokeRepeating("SceneTurretHandeInterval", 20f, 60f);
                SpawSceneSafeRoomPlace();
                SpawSceneMinePlace();
                ShowRandomLevelHandle();
            }
            // Every client joins the battle scene, the master after its setup above.
            RangerNetwork.JoinBattleScene();
        }

        public void SpawResourcePoints()
        {
            for (int i = 0; i < resourcePoints.Count; i++)
            {
                RangerNetwork.InstantiateSceneObject(this.resourcePointPrefabs[i].name, this.resourcePoints[i].transform.position);
            }
        }

        /// <summary>
        /// Scatters a spawn up to 5 units along x and z around the camp's birth point, keeping its
        /// height. For example, a blue point at (10,0,20) gives x in 5..15 and z in 15..25.
        /// </summary>
        public Vector3 GetBirthRandomPos(Camp camp)
        {
            var pos = new Vector3();

            var x = UnityEngine.Random.Range(-5f, 5f);
            var z = UnityEngine.Random.Range(-5f, 5f);

            // Any camp other than Blue, including None, uses the red birth point.
            if (camp == Camp.Blue)
            {
                pos = blueBirthPoint.transform.position;
            }
            else
            {
                pos = redBirthPoint.transform.position;
            }

            return pos + new Vector3(x, 0f, z);
        }

        /// <summary>
        /// Spawns the local player's battle tank through the network and returns it. It returns
        /// null when there is no network player or the prefab has no Tank component. The tank's
        /// stats come from the hero's TankData after the rune buff, scaled by rate and the hero
        /// level.
        /// </summary>
        public override Tank SpawPlayer(float rate = 1f)
        {
            UserData userData = GlobalManager.getUserData();

            // The first hero flagged IsBattle is taken into battle, and its ID selects the tank
            // data.
            UserHeroData userHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);

            TankData tankData = GameData.getSingleData<TankData>(userHero.ID);
            tankData = GlobalManager.ApplyRuneBuff(tankData);

            Tank tank = null;

            if (RangerNetwork.player != null)
            {
                var birthRandomPos = GetBirthRandomPos(RangerNetwork.player.Camp);

                var obj = RangerNetwork.Instantiate(tankData.Prefabs, birthRandomPos);
                // Stored in character so ResetPlayer and CalculateResult can reach the local tank
                // later.
                character = obj;

                tank = obj.GetComponent<Tank>();

                if (tank != null)
                {
                    tank.setData(tankData, rate, userHero.Level);
                    tank.Camp = RangerNetwork.player.Camp;
                    Camera.main.GetComponent<Camera>().orthographicSize = (float)tankData.ViewSize;
                    InitCameraFollow(obj.transform);
                }
            }
            return tank;
        }

        /// <summary>
        /// Fills empty seats with networked bots, keeping camps even and scaling their strength by
        /// the user's total wins.
        /// </summary>
        public void SpawComputer()
        {
            var userData = GlobalManager.getUserData();
            // With TotalSuccessCount 50, rate is ABILITY_RATE_MIN + 0.4 and shootAccuracy is 15 -
            // 7.5 = 7.5. At 0 wins the accuracy value is 15 and at 100 it is 0. Nothing clamps
            // either value.
            float rate = ABILITY_RATE_MIN + (userData.TotalSuccessCount / (float)TEAM_SUCCESS_KILL) * 0.8f;

            float shootAccuracy = 15f - 15f * (userData.TotalSuccessCount / (float)TEAM_SUCCESS_KILL);
            if (RangerNetwork.room != null)
            {
                // This is the number of free seats: with maxPlayerCount 6 and 2 players in the
                // room, 4 bots are wanted.
                int count = maxPlayerCount - RangerNetwork.room.PlayerCount;
                int redCount = 0;
                int blueCount = 0;
                // Human players are counted per camp first so the bots even out the teams.
                foreach (var item in RangerNetwork.room.playerList)
                {
                    if (item.Camp == Camp.Red)
                    {
                        redCount++;
                    }
                    if (item.Camp == Camp.Blue)
                    {
                        blueCount++;
                    }
                }
                for (int i = 0; i < count; i++)
                {
                    if (enemys.Count < count)
                    {
                        // Each bot joins the smaller camp, with ties going to Red. With red 1 and
                        // blue 1 the bot goes Red; the next bot sees red 2 and blue 1 and goes
                        // Blue.
                        var camp = redCount <= blueCount ? Camp.Red : Camp.Blue;
                        var birthRandomPos = GetBirthRandomPos(camp);
                           
                        var enemysData = GameData.getAllData<EnemyData>();
                        var index = MathUtils.GetRandomNumber(0, (enemysData.Count - 1));
                        var item = enemysData[index];
                        var obj = RangerNetwork.InstantiateSceneObject(item.Prefabs, birthRandomPos);
                        Enemy enemy = obj.GetComponent<Enemy>();
                        // Each bot's ability is drawn within 0.2 either side of rate.
                        var ability = UnityEngine.Random.Range(rate - 0.2f, rate + 0.2f);
                        enemy.setData(item, ability);
                        enemy.shootAccuracy = shootAccuracy;
                        enemy.Camp = camp;
                        enemys.Add(enemy);
                        if(camp == Camp.Red)
                        {
                            redCount++;
                        }
                        if(camp == Camp.Blue)
                        {
                            blueCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Respawns the local tank without recreating it. It restores life and health, clears buffs
        /// and state flags, reapplies decorations, moves the tank to a fresh birth position and
        /// sends that position to the other clients by RPC.
        /// </summary>
        public override void ResetPlayer()
        {
            var userData = GlobalManager.getUserData();
            var userHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            var tank = character.GetComponent<Tank>();

            var birthRandomPos = new Vector3();
            if (tank != null)
            {
                tank.Life = tank.LifeBase;
                tank.removeAllBuff();
                tank.IsDead = false;
                tank.IsStop = false;
                // TankHealth.CurrentHealth is set alongside Life so that both start from LifeBase.
                tank.transform.GetComponent<TankHealth>().CurrentHealth = tank.LifeBase;

                //装饰皮肤设置
                if (userHero.CurrentDecorations != null && userHero.CurrentDecorations.Count > 0)
                {
                    tank.SetDecoration(userHero.CurrentDecorations);
                }

                birthRandomPos = GetBirthRandomPos(tank.Camp);

                // Other clients receive the new position as an SVector3 and the decorations; this
                // client moves itself just below.
                tank.rangerView.RPC("ResetPlayerRPC", CustomTarget.Othter, 
                    SVector3.VToSV(birthRandomPos), userHero.CurrentDecorations);
            }

            // If the object carries no Tank, birthRandomPos is still the zero vector here.
            character.transform.position = birthRandomPos;
            character.SetActive(true);
        }

        /// <summary>
        /// A per-frame state machine. None moves to Starting; Starting polls the room scores;
        /// GameOver settles the result once and moves to End, which has no case, so Update does
        /// nothing after that.
        /// </summary>
        void Update()
        {
            switch (gameState)
            {
                case GameState.None:
                    gameState = GameState.Starting;
                    break;
                case GameState.Starting:
                    if (RangerNetwork.room != null)
                    {
                        var customProperties = RangerNetwork.room.CustomProperties;

                        int redScore = 0, blueScore = 0;

                        var redTeamScore = customProperties[RED_TEAM_SCORE_PROP];
                        var blueTeamScore = customProperties[BLUE_TEAM_SCORE_PROP];

                        // While either score is absent from the room properties, the end check is
                        // skipped.
                        if (redTeamScore != null && blueTeamScore != null)
                        {
                            redScore = (int)redTeamScore;
                            blueScore = (int)blueTeamScore;
                            // For example, red 100 and blue 87 ends the match, since red has
                            // reached TEAM_SUCCESS_KILL.
                            if (redScore >= TEAM_SUCCESS_KILL || blueScore >= TEAM_SUCCESS_KILL)
                            {
                                gameState = GameState.GameOver;
                            }
                        }
                    }
                    break;
                case GameState.GameOver:
                    CalculateResult();
                    // The end panel opens and the room is left one second after the result is
                    // settled.
                    Invoke("DelayShowGameOver", 1f);
                    gameState = GameState.End;
                    break;
            }
        }

        void DelayShowGameOver()
        {
            tuc.ShowGameEndPanel();
            RangerNetwork.LeaveRoom();
        }

        /// <summary>
        /// Ranks everyone by score, derives the local player's outcome from the two team scores,
        /// shows the rewards and team lists, marks the winning team's top-ranked entries as MVP,
        /// and stores the gold, experience, play count, MVP count and kills in GlobalManager. It
        /// does nothing when there is no room or no local tank.
        /// </summary>
        public void CalculateResult()
        {
            var scoreList = GetAllPlayerAndAiList();

            var oderScoreList = scoreList.OrderByDescending(a => a.Score).ToList();

            // The descending list goes through AddPlayerListSort, whose Sort values give the local
            // player's overall place below.
            oderScoreList = AddPlayerListSort(oderScoreList);

            int playerSort = 0;

            var myScore = oderScoreList.FirstOrDefault(a => a.IsMine);
            if (myScore != null)
            {
                // playerSort stays 0 when the local player has no entry, so no MVP count is added
                // for them.
                playerSort = myScore.Sort;
            }
            if (RangerNetwork.room != null)
            {
                var customProperties = RangerNetwork.room.CustomProperties;

                int redScore = (int)customProperties[RED_TEAM_SCORE_PROP];
                int blueScore = (int)customProperties[BLUE_TEAM_SCORE_PROP];

                if (character)
                {
                    var tank = character.GetComponent<Tank>();
                    if (tank)
                    {
                        // Blue score is passed before red to match GetPlayerGameResult's parameter
                        // order.
                        var result = GetPlayerGameResult(tank.Camp, blueScore, redScore);

                        int gold = 0;
                        int exp = 0;
                        string title = string.Empty;

                        var userData = GlobalManager.getUserData();
                        // At level 5 the base is 15. A victory gives 100 gold and 15 exp, a defeat
                        // gives 10 gold and 15/2 = 7 exp, and a draw gives 30 gold and 45/4 = 11
                        // exp, all using integer division.
                        var grade = GetEexperience(userData.Level);
                        switch (result)
                        {
                            case PlayerGameResult.Vitory:
                                title = GameData.getText("13");
                                gold = GET_GOLD_BASE;
                                exp = grade;
                                break;

                            case PlayerGameResult.Defeat:
                                title = GameData.getText("14");
                                gold = 10;
                                exp = grade / 2;
                                break;

                            case PlayerGameResult.Fair:
                                title = GameData.getText("18");
                                gold = 30;
                                exp = grade * 3 / 4;
                                break;
                        }

                        var gep = tuc.gameEndPanel.GetComponent<GameEndPanel>();
                        // VIP adds a truncated 20%: 100 gold becomes 120, and 7 exp becomes 7 +
                        // (int)1.4 = 8.
                        if (userData.IsVip == 1)
                        {
                            gep.labVip.gameObject.SetActive(true);
                            gep.labVip.text = "VIP +" + 20f + "%";
                            gold += (int)(gold * 0.2f);
                            exp += (int)(exp * 0.2f);
                        }
                        else
                        {
                            gep.labVip.gameObject.SetActive(false);
                        }
                        gep.txtGoldCount.GetComponent<CountTo>().countTo(gold);
                        gep.txtExpCount.GetComponent<CountTo>().countTo(exp);
                        gep.goldCount = gold;
                        gep.expCount = exp;

                        gep.txtTitle.text = title;

                        var gedp = tuc.gameEndDataPanel.GetComponent<TeamGameEndDataPanel>();
                        var list = new List<List<TopItem>>();
                        // The team lists come from the unranked scoreList, red first and blue
                        // second, in the order ShowList receives them.
                        var redTeamList = scoreList.Where(a => a.Camp == Camp.Red).ToList();

                        var blueTeamList = scoreList.Where(a => a.Camp == Camp.Blue).ToList();

                        list.Add(redTeamList);
                        list.Add(blueTeamList);

                        // Equal scores leave winCamp at None, so nobody is marked MVP on a draw.
                        Camp winCamp = Camp.None;

                        if (redScore > blueScore)
                        {
                            winCamp = Camp.Red;
                        }
                        else if (redScore < blueScore)
                        {
                            winCamp = Camp.Blue;
                        }

                        //红队MVP
                        if (winCamp == Camp.Red)
                        {
                            var redTeamSortList = redTeamList.OrderByDescending(a => a.Score).ToList();

                            redTeamSortList = AddPlayerListSort(redTeamSortList);

                            // Every entry in the winning team with Sort 1 is flagged.
                            var mvpList = redTeamSortList.Where(a => a.Sort == 1);
                            foreach (var item in mvpList)
                            {
                                item.IsMVP = true;
                            }
                        }
                        else if (winCamp == Camp.Blue)
                        {
                            var blueTeamSortList = blueTeamList.OrderByDescending(a => a.Score).ToList();

                            blueTeamSortList = AddPlayerListSort(blueTeamSortList);

                            var mvpList = blueTeamSortList.Where(a => a.Sort == 1);
                            foreach (var item in mvpList)
                            {
                                item.IsMVP = true;
                            }
                        }

                        gedp.ShowList(list);
                        gedp.txtRedScore.text = redScore.ToString();
                        gedp.txtBlueScore.text = blueScore.ToString();

                        // A result of None adds 0 gold and matches no case below, so the play
                        // count is not changed.
                        GlobalManager.AddGold(gold);
                        switch (result)
                        {
                            case PlayerGameResult.Vitory:
                                GlobalManager.AddTotalPlay(true);
                                break;
                            case PlayerGameResult.Defeat:
                                GlobalManager.AddTotalPlay(false);
                                break;
                            case PlayerGameResult.Fair:
                                GlobalManager.AddTotalPlay();
                                break;
                        }
                        // The MVP count follows the local player's overall rank, not the team MVP
                        // flag set above.
                        if (playerSort == 1)
                        {
                            GlobalManager.AddMvpCount();
                        }
                        GlobalManager.AddKillCount(myScore != null ? myScore.KillCount : 0);
                        GlobalManager.AddLevelExperience(exp);
                    }
                }
            }
        }

        /// <summary>
        /// Level 1 gives 3, level 5 gives 3 + 12 = 15, and level 11 gives 33, which is capped to
        /// 30. Level 0 or below is raised back to 3.
        /// </summary>
        int GetEexperience(int level)
        {
            var grade = GRADE_EXPERIENCE_MIN + (level - 1) * GRADE_EXPERIENCE_ADD_RATE;
            if (grade > GRADE_EXPERIENCE_ADD_MAX)
            {
                grade = GRADE_EXPERIENCE_ADD_MAX;
            }
            if (grade < GRADE_EXPERIENCE_MIN)
            {
                grade = GRADE_EXPERIENCE_MIN;
            }
            return grade;
        }

        /// <summary>
        /// Maps the two team scores to this camp's outcome. A camp other than Red or Blue yields
        /// None, which pays no rewards.
        /// </summary>
        PlayerGameResult GetPlayerGameResult(Camp camp, int blueScore, int redScore)
        {
            if (camp == Camp.Red)
            {
                if (redScore > blueScore)
                {
                    return PlayerGameResult.Vitory;
                }
                else if (redScore < blueScore)
                {
                    return PlayerGameResult.Defeat;
                }
                else
                {
                    return PlayerGameResult.Fair;
                }
            }
            else if (camp == Camp.Blue)
            {
                if (redScore > blueScore)
                {
                    return PlayerGameResult.Defeat;
                }
                else if (redScore < blueScore)
                {
                    return PlayerGameResult.Vitory;
                }
                else
                {
                    return PlayerGameResult.Fair;
                }
            }
            return PlayerGameResult.None;
        }
    }
}
