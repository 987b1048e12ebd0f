/*
 * Runs one battle-royale match as a time-driven state machine keyed to the elapsed-time counter
 * timeCache. Start prepares the room; on the master client only, it also seeds the room kill
 * counter, bots and props. Update then moves royaleState from the aircraft flight through landing,
 * a bombing wave and three safe-circle stages. The master client creates the networked scene
 * objects (aircraft, bomb circle and points, first safe circle), while every client shows the tips
 * and swaps the safe circle locally. A repeating survivor check sets GameOver once at most one
 * tank or bot remains, which leads to CaluateResult, the star and gold rewards, and the end panels
 * of RoyaleUIController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using RangerNet;

namespace BelvoTix
{
    //空降登场
    public class RoyaleController : ControllerBase
    {
        /// <summary>
        /// Radius given to the first safe circle when the BombStart stage ends at 55 seconds.
        /// </summary>
        public const float DEFAULT_SAFE_RADIUS = 120;
        /// <summary>
        /// Spread radius for single bomb points around the bomb circle centre chosen at 40 seconds.
        /// </summary>
        public const float DEFAULT_Bomb_RADIUS = 100;
        /// <summary>
        /// Safe-circle radius after the first shrink at 105 seconds.
        /// </summary>
        public const float TwoRound_SAFE_RADIUS = 80;
        /// <summary>
        /// Safe-circle radius after the second shrink at 135 seconds; the circle is removed
        /// entirely at 165 seconds.
        /// </summary>
        public const float ThreeRound_SAFE_RADIUS = 40;
        private const float PARACHUTE_START = 2F;
        /// <summary>
        /// Time in seconds by which everyone must have landed: bots spawn before it, the aircraft
        /// stage forces a jump at it, and the survivor count switches from the room kill counter to
        /// tagged objects after it.
        /// </summary>
        private const float PARACHUTE_END = 35F;
        /// <summary>
        /// Experience passed to AddLevelExperience at the end of every match.
        /// </summary>
        public const int GRADE_EXPERIENCE = 0;
        /// <summary>
        /// Scatter radius for props placed around each building point.
        /// </summary>
        public const float PROP_RADIUS = 30;
        //基础金币
        public const int GET_GOLD_BASE = 100;
        //名次每减一减10
        public const int GET_GOLD_BASE_REDUCE = 10;
        //每击杀一个人奖励10金币
        public const int GET_GOLD_BASE_PER_KILL = 10;
        //获得基础钻石奖励
        public const int GET_GEM_BASE = 3;
        /// <summary>
        /// Found by name in Start on the object called "UI"; every stage and the result code write
        /// through it.
        /// </summary>
        [NonSerialized]
        public RoyaleUIController ruc;
        //飞机

        [NonSerialized]
        public int totalKillCount;

        /// <summary>
        /// Only its name is used, to instantiate the aircraft as a networked scene object.
        /// </summary>
        public GameObject aircraftPrefab;

        public int safePoisonInterval = 30;

        //游戏状态
        public RoyaleState royaleState;

        //建筑物地点
        public List<GameObject> bulidingPoints;

        /// <summary>
        /// Target radius for the current safe-circle stage; it is written to each replacement
        /// SafePlace.
        /// </summary>
        [NonSerialized]
        //安全区域半径
        public float safePlaceRadius;

        /// <summary>
        /// Stays 0 until the 75-second stage, then follows safePlaceRadius, and returns to 0 when
        /// the safe area disappears at 165 seconds.
        /// </summary>
        public float realSafePlaceRadius = 0;
        [NonSerialized]
        //安全区域消失
        public bool isSafePlaceDisappear = false;

        public GameObject safePlaceCirclePrefab;
        public GameObject bombPlaceCirclePrefab;
        /// <summary>
        /// Set by the master client at 40 seconds; SpawBombPoint scatters around it.
        /// </summary>
        private Vector3 bombPlaceCenterPoint;

        /// <summary>
        /// Set by ExecutePersonCount when at most one combatant remains, so CaluateResult awards
        /// first place instead of counting survivors.
        /// </summary>
        private bool isKing = false;

        //飞机路线
        public List<GameObject> aircraftStartPoints;
        /// <summary>
        /// Indexed in parallel with aircraftStartPoints: the same random index picks a route's
        /// start and end.
        /// </summary>
        public List<GameObject> aircraftEndPoints;

        /// <summary>
        /// Base power rate for bots, computed in SpawComputer from the player's win count.
        /// </summary>
        [NonSerialized]
        private float computerAblitityRate = 0;

        /// <summary>
        /// Base shoot-accuracy value for bots, also derived from the win count; each bot gets it
        /// with random jitter.
        /// </summary>
        [NonSerialized]
        private float computerShootAccuracy;




        public GameObject bombPointPrefab;
        /// <summary>
        /// Runs once on every client: it loads the flag sprites, then lets the master client alone
        /// build the shared scene. It schedules ExecutePersonCount every 3 seconds, starting after
        /// PARACHUTE_END seconds, and finally joins the battle scene.
        /// </summary>
        void Start()
        {
            //加载资源到缓存中
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            ruc = GameObject.Find("UI").GetComponent<RoyaleUIController>();

            if (RangerNetwork.IsMasterClient)
            {

                // Starts the shared kill counter at 0; GetPlayerAndAICount subtracts it from
                // maxPlayerCount during the landing phase.
                Hashtable c = new Hashtable();
                c.Add("ROOM_KILL_COUNT", 0);
                RangerNetwork.room.SetCustomProperties(c);

                RangerNetwork.InstantiateSceneObject("RangerNetManager", Vector3.zero);
            
                // Bots are scheduled here, on the master only, so they are created once for the
                // whole room.
                SpawComputer();
                //创建道具建筑物
                var pdatas = GameData.getAllData<RoyalePropData>();
                // For every building point, every prop definition and each of its Count copies,
                // one placement is tried at a random offset inside PROP_RADIUS on the ground
                // plane.
                foreach (var item in bulidingPoints)
                {
                    foreach (var data in pdatas)
                    {
                        for (int i = 0; i < data.Count; i++)
                        {
                            // Category 0 props are always placed; other categories are placed only
                            // when GetRandomNumber(0, 1) returns 1.
                            if (data.Category == 0)
                            {
                                Vector2 v2 = UnityEngine.Random.insideUnitCircle * PROP_RADIUS;
                                Vector3 pos = item.transform.position + new Vector3(v2.x, 0, v2.y);
                                RangerNetwork.InstantiateSceneObject(data.Prefabs, pos);
                            }
                            else
                            {
                                int number = MathUtils.GetRandomNumber(0, 1);
                                if (number == 1)
                                {
                                    Vector2 v2 = UnityEngine.Random.insideUnitCircle * PROP_RADIUS;
                                    Vector3 pos = item.transform.position + new Vector3(v2.x, 0, v2.y);
                                    RangerNetwork.InstantiateSceneObject(data.Prefabs, pos);
                                }
                            }
                        }
                    }

                }
                // Runs here at room setup and runs again when the Start state spawns the aircraft.
                ShowRandomLevelHandle();
                //创建重机枪瞭望塔
                InvokeRepeating("SceneTurretHandeInterval", 20.0f, 60.0f);

                // Scene turrets start 20 seconds after setup and repeat every 60 seconds through
                // the InvokeRepeating above.
                SpawSceneMinePlace();
            }
            //每隔3秒钟判断是否还有玩家
            InvokeRepeating("ExecutePersonCount", PARACHUTE_END, 3.0f);
            //进入战场
            RangerNetwork.JoinBattleScene();





        }

        /// <summary>
        /// Invoked up to 50 times by the Battle stage; each call drops one networked bomb point at
        /// a random spot within DEFAULT_Bomb_RADIUS of bombPlaceCenterPoint.
        /// </summary>
        private void SpawBombPoint()
        {
            Vector2 v2 = UnityEngine.Random.insideUnitCircle * DEFAULT_Bomb_RADIUS;
            Vector3 pos = bombPlaceCenterPoint + new Vector3(v2.x, 0, v2.y);
            RangerNetwork.InstantiateSceneObject(bombPointPrefab.name, pos);
        }


        /// <summary>
        /// Repeating survivor check. It has no effect before everyone has landed or after the match
        /// has ended.
        /// </summary>
        private void ExecutePersonCount()
        {
            //大于最后降落时间，并且游戏没有结束
            if (timeCache >= PARACHUTE_END && royaleState != RoyaleState.End)
            {

                int count = GetPlayerAndAICount();
                // One survivor or none ends the match, and that case counts as a win for the local
                // result.
                if (count <= 1)
                {
                    royaleState = RoyaleState.GameOver;
                    isKing = true;
                }
            }

        }

        //降落
        public void Parachute()
        {
            // The player drops from the aircraft's current position, or from the world origin when
            // no object carries the Aircraft tag.
            var aircraft = GameObject.FindGameObjectWithTag("Aircraft");
            Vector3 pos = default(Vector3);
            if (aircraft != null)
            {
                pos = aircraft.transform.position;
            }

            var tank = SpawPlayer(1.0f, pos);

            // The tank reports running death and kill totals; kills are copied into
            // totalKillCount, which feeds the kill line and gold reward in CaluateResult.
            tank.onDead += (count) =>
            {
                ruc.deadCountText.text = count.ToString();
            };
            tank.onKill += (count) =>
            {
                ruc.killCountText.text = count.ToString();
                totalKillCount = count;
            };

            // Leaving the Aircraft state here stops Update from calling ParachuteClick again, and
            // the 40-second bomb check starts.
            royaleState = RoyaleState.Battle;

        }

        //创建角色
        public override Tank SpawPlayer(float rate, Vector3 pos)
        {
            // Uses the first hero marked IsBattle. Its tank data, with rune buffs applied, decides
            // the prefab, stats and the camera's orthographic view size.
            UserData userData = GlobalManager.getUserData();
            UserHeroData hed = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData data = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(hed.ID));
            GameObject player = RangerNetwork.Instantiate(data.Prefabs, pos);
            character = player;
            Tank tank = player.GetComponent<Tank>();
            tank.setData(data, rate, hed.Level);
            Camera.main.GetComponent<Camera>().orthographicSize = (float)data.ViewSize;
            InitCameraFollow(player.transform);
            return tank;
        }

        /// <summary>
        /// Fills the empty seats with bots, each spawned at its own random time within the landing
        /// window.
        /// </summary>
        public void SpawComputer()
        {
            UserData userData = GlobalManager.getUserData();
            // Bots scale with the player's win count: at 40 wins the power rate is 1 + 0.4 × 0.5 =
            // 1.2 and the accuracy value is 10 − 4 = 6.
            computerAblitityRate = 1 + userData.TotalSuccessCount / 100.0f * 0.5f;
            computerShootAccuracy = 10 - (10 * (userData.TotalSuccessCount / 100.0f));
            // With no room, no bots are scheduled at all.
            if (RangerNetwork.room != null)
            {
                // Example: with maxPlayerCount 20 and 3 players in the room, 17 bots are
                // scheduled.
                int count = (maxPlayerCount - RangerNetwork.room.PlayerCount);

                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Each bot gets its own delay between 2 and 35 seconds, so bots drop from
                        // the aircraft during the flight.
                        float time = UnityEngine.Random.Range(2.0f, PARACHUTE_END);
                        Invoke("SpawSingleComputer", time);
                    }
                }
            }
        }

        public void SpawSingleComputer()
        {
            // Delayed calls may still fire after the match has ended; this check stops them from
            // spawning then.
            if (royaleState != RoyaleState.End)
            {
                var aircraft = GameObject.FindGameObjectWithTag("Aircraft");
                Vector3 pos = default(Vector3);
                if (aircraft != null)
                {
                    // Bots appear 2 units below the aircraft; if no aircraft exists, they appear
                    // at the origin.
                    pos = aircraft.transform.position - new Vector3(0, 2, 0);
                }
                var datas = GameData.getAllData<EnemyData>();
                //随机角色头像
                int rindex = MathUtils.GetRandomNumber(0, datas.Count - 1);
                var data = datas[rindex];

                GameObject enemyObj = RangerNetwork.InstantiateSceneObject(data.Prefabs, pos);

                Enemy enemy = enemyObj.GetComponent<Enemy>();
                // Rate is jittered by ±0.2 around the base; with a base of 1.2 it falls between
                // 1.0 and 1.4.
                float rate = UnityEngine.Random.Range(computerAblitityRate - 0.2f, computerAblitityRate + 0.2f);
                enemy.setData(data, rate);
                // Accuracy is jittered by ±2 around the base value from SpawComputer.
                float shootAcuracy = UnityEngine.Random.Range(computerShootAccuracy - 2f, computerShootAccuracy + 2f);
                enemy.shootAccuracy = shootAcuracy;
                // Bots are kept in the inherited enemys list as well as in the scene.
                enemys.Add(enemy);
            }
        }


        /// <summary>
        /// Each stage waits until timeCache reaches its threshold, does its one-time work, then
        /// moves to the next state. Each transition therefore runs once per client. Work that must
        /// be shared is limited to the master client.
        /// </summary>
        void Update()
        {

            switch (royaleState)
            {
                case RoyaleState.None:
                    royaleState = RoyaleState.Start;
                    break;
                case RoyaleState.Start:
                    if (RangerNetwork.IsMasterClient)
                    {
                        //获取线路
                        int index = UnityEngine.Random.Range(0, 4);
                        // The route index is 0 to 3, so both route lists need at least four
                        // entries.
                        var aircraft = RangerNetwork.InstantiateSceneObject(aircraftPrefab.name, aircraftStartPoints[index].transform.position);
                        Aircraft a = aircraft.GetComponent<Aircraft>();
                        a.endPoint = aircraftEndPoints[index].transform.position;

                        ShowRandomLevelHandle();

                    }

                    ruc.ShowAircraftUI();
                    royaleState = RoyaleState.Aircraft;

                    break;
                case RoyaleState.Aircraft:
                    // At 35 seconds, anyone still on board is forced out through the same path as
                    // the parachute button.
                    if (timeCache >= PARACHUTE_END)
                    {
                        ruc.ParachuteClick();
                    }

                    break;
                case RoyaleState.Battle:

                    // Every client shows the bombing tip; only the master client places the bomb
                    // circle and bomb points.
                    if (timeCache >= 40)
                    {
                        TipsUtils.ShowTips(GameData.getText("162"));

                        if (RangerNetwork.IsMasterClient)
                        {
                            //第1波轰炸
                            Vector2 v2 = UnityEngine.Random.insideUnitCircle * 135;
                            // The bomb circle centre is random within 135 units of the world
                            // origin on the ground plane.
                            bombPlaceCenterPoint = new Vector3(v2.x, 0, v2.y);
                            RangerNetwork.InstantiateSceneObject(bombPlaceCirclePrefab.name, bombPlaceCenterPoint);

                            // Schedules 50 bomb drops, each with a whole-second delay from 0 to
                            // 19, so the bombing runs for about 20 seconds.
                            for (int i = 0; i < 50; i++)
                            {
                                int tt = UnityEngine.Random.Range(0, 20);
                                Invoke("SpawBombPoint", tt);
                            }

                        }

                        royaleState = RoyaleState.BombStart;
                    }

                    break;
                //开始轰炸
                case RoyaleState.BombStart:
                    // At 55 seconds, the safe radius is set on every client, but the networked
                    // safe circle is created only by the master client.
                    if (timeCache >= 55)
                    {
                        TipsUtils.ShowTips(GameData.getText("150"));
                        safePlaceRadius = RoyaleController.DEFAULT_SAFE_RADIUS;

                        if (RangerNetwork.IsMasterClient)
                        {
                            Vector2 v2 = UnityEngine.Random.insideUnitCircle * 135;
                            Vector3 pos = new Vector3(v2.x, 0, v2.y);
                            RangerNetwork.InstantiateSceneObject(safePlaceCirclePrefab.name, pos);
                        }

                        royaleState = RoyaleState.SafeRefresh;

                    }
                    break;
                case RoyaleState.SafeRefresh:
                    // At 60 seconds, each client removes its own copy of the bomb circle.
                    if (timeCache >= 60)
                    {
                        TipsUtils.ShowTips(GameData.getText("163"));
                        var obj = GameObject.FindGameObjectWithTag("BombPlace");
                        if (obj != null)
                        {
                            RangerNetwork.DestoryLocal(obj);
                        }
                        royaleState = RoyaleState.PoisonusTip;
                    }

                    break;
                case RoyaleState.PoisonusTip:
                    if (timeCache >= 65)
                    {
                        TipsUtils.ShowTips(GameData.getText("147"));
                        royaleState = RoyaleState.BombEnd;
                    }
                    break;
                case RoyaleState.BombEnd:
                    if (timeCache >= 75)
                    {
                        TipsUtils.ShowTips(GameData.getText("151"));
                        // From 75 seconds on, realSafePlaceRadius holds the first circle's 120.
                        realSafePlaceRadius = safePlaceRadius;
                        royaleState = RoyaleState.PoisonousFamine;
                    }
                    break;

                case RoyaleState.PoisonousFamine:
                    //毒圈缩小
                    if (timeCache >= 105)
                    {
                        // The first shrink keeps the circle's centre. Each client destroys its
                        // local copy, instantiates a plain local circle at the same position, and
                        // gives it radius 80.
                        TipsUtils.ShowTips(GameData.getText("152"));
                        safePlaceRadius = RoyaleController.TwoRound_SAFE_RADIUS;

                        var sp = GameObject.FindGameObjectWithTag("SafePlace");
                        if (sp != null)
                        {

                            Vector3 pos = sp.transform.position;
                            RangerNetwork.DestoryLocal(sp);

                            var rc = Instantiate(safePlaceCirclePrefab, pos, Quaternion.identity);
                            var safePlace = rc.GetComponent<SafePlace>();
                            if (safePlace != null)
                            {
                                safePlace.r = safePlaceRadius;
                            }

                        }

                        // The shrunken radius is mirrored into realSafePlaceRadius.
                        realSafePlaceRadius = safePlaceRadius;
                        royaleState = RoyaleState.SafeSmallOne;

                    }

                    break;

                case RoyaleState.SafeSmallOne:
                    // The second shrink, at 135 seconds, repeats the same local replacement with
                    // radius 40.
                    if (timeCache >= 135)
                    {
                        TipsUtils.ShowTips(GameData.getText("152"));

                        safePlaceRadius = RoyaleController.ThreeRound_SAFE_RADIUS;
                        var sp = GameObject.FindGameObjectWithTag("SafePlace");
                        if (sp != null)
                        {
                            Vector3 pos = sp.transform.position;
                            RangerNetwork.DestoryLocal(sp);
                            var rc = Instantiate(safePlaceCirclePrefab, pos, Quaternion.identity);
                            var safePlace = rc.GetComponent<SafePlace>();
                            if (safePlace != null)
                            {
                                safePlace.r = safePlaceRadius;
                            }
                        }


                        realSafePlaceRadius = safePlaceRadius;
                        royaleState = RoyaleState.SafeSmallTwo;

                    }
                    break;
                case RoyaleState.SafeSmallTwo:
                    // At 165 seconds, the radius drops to 0 and the safe area is flagged as gone.
                    if (timeCache >= 165)
                    {
                        realSafePlaceRadius = 0;
                        //安全区域消失
                        isSafePlaceDisappear = true;

                        TipsUtils.ShowTips(GameData.getText("153"));

                        var sp = GameObject.FindGameObjectWithTag("SafePlace");
                        if (sp != null)
                        {
                            // The last circle is removed with Destroy; the earlier stages use
                            // DestoryLocal.
                            Destroy(sp);
                        }
                        royaleState = RoyaleState.SafeDisappear;
                    }
                    break;
                // Reached from ExecutePersonCount. Results are computed once, the end panel
                // follows 3 seconds later, and End stops further stage changes and bot spawns.
                case RoyaleState.GameOver:
                    CaluateResult();//计算结果
                                    //延时显示界面
                    Invoke("DelayShowGameOver", 3.0f);
                    royaleState = RoyaleState.End;


                    break;
            }
        }


        /// <summary>
        /// Shows the end data panel, then leaves the network room.
        /// </summary>
        void DelayShowGameOver()
        {
            ruc.ShowGameEndDataPanel();
            RangerNetwork.LeaveRoom();
        }


        /// <summary>
        /// Example: with maxPlayerCount 20 and ROOM_KILL_COUNT 3 during landing, the result is 17.
        /// After landing, it counts the objects tagged Tank and Enemy.
        /// </summary>
        public int GetPlayerAndAICount()
        {
            int ret = 0;

            // Up to 35 seconds, combatants may not exist yet, so survivors are taken as the seat
            // count minus the kills recorded in the room.
            if (timeCache <= PARACHUTE_END)
            {
                int killCount = 0;
                if (RangerNetwork.room != null)
                {
                    var prop = RangerNetwork.room.CustomProperties;
                    if (prop["ROOM_KILL_COUNT"] != null)
                        killCount = (int)prop["ROOM_KILL_COUNT"];
                }

                ret = maxPlayerCount - killCount;
            }
            else
            {
                var tanks = GameObject.FindGameObjectsWithTag("Tank");
                var enemys = GameObject.FindGameObjectsWithTag("Enemy");

                ret = tanks.Length + enemys.Length;
            }
            return ret;
        }

        //计算结果
        void CaluateResult()
        {
            // Works out the local player's place, applies star, win, kill, experience and gold
            // changes to GlobalManager, then fills and opens the end panels.
            int count = 0;
            int sort = 0;
            //不是最后的反转
            if (!isKing)
            {
                count = GetPlayerAndAICount();
                // A player who did not outlast everyone places one behind the survivors: with 5
                // still alive, the place is 6.
                sort = count + 1;
            }
            else
            {
                sort = 1;
            }

            //排名
            int addstar = GetSortRank(sort);

            // The star change from GetSortRank is +1, 0 or −1 and is applied before the panels
            // show it.
            GlobalManager.AddStar(addstar);

            // First place also counts as an MVP and a win; any other place is recorded as a loss.
            if (sort == 1)
            {
                GlobalManager.AddMvpCount();
                GlobalManager.AddChickenCount(1);
                GlobalManager.AddTotalPlay(true);
            }
            else
            {
                GlobalManager.AddTotalPlay(false);
            }

            GlobalManager.AddKillCount(totalKillCount);


            GlobalManager.AddLevelExperience(GRADE_EXPERIENCE);

            //刷新显示页面
            var gameEndPanel = ruc.gameEndPanel.GetComponent<RoyaleGameEndPanel>();
            // The rank line fills the place into a fixed Chinese template.
            gameEndPanel.txtRank.text = string.Format("第<color=#00EC15FF>{0}</color>名", sort);
            //显示级别变动
            var gameEndRankPanel = ruc.gameEndRankPanel.GetComponent<RoyaleGameEndRankPanel>();
            // The rank panel receives the same star change that was applied above.
            gameEndRankPanel.ShowRank(addstar);

            //显示结果
            UserData gud = GlobalManager.getUserData();
            var gameEndDataPanel = ruc.gameEndDataPanel.GetComponent<RoyaleGameEndDataPanel>();
            gameEndDataPanel.txtName.text = gud.Name;
            if (sort == 1)
            {
                gameEndDataPanel.txtDes.text = GameData.getText("142");
            }
            else
            {
                gameEndDataPanel.txtDes.text = GameData.getText("143");
            }

            //奖励计算
            if (gud.IsVip == 1)
            {
                // The "+20%" shown here matches the 20% gold bonus added below.
                gameEndDataPanel.labVip.gameObject.SetActive(true);
                gameEndDataPanel.labVip.text = "VIP +" + 20 + "%";
            }
            else
            {
                gameEndDataPanel.labVip.gameObject.SetActive(false);
            }

            int gold = GetSortGold(sort);
            if (gud.IsVip == 1)
            {
                // The VIP bonus is truncated to an integer: 130 gold becomes 130 + 26 = 156.
                gold += (int)(gold * 0.2f);
            }
            gameEndDataPanel.imgGold.sprite = Resources.Load<Sprite>("Graphics/GUI Kit/07_Message/icon_coin");
            gameEndDataPanel.txtGetGold.text = gold.ToString();

            GlobalManager.AddGold(gold);

            // With no star change, the star reward panel is hidden. Otherwise the label shows an
            // increase or a decrease, and the count below is shown as an absolute value.
            if (addstar == 0)
            {
                gameEndDataPanel.starRewardPanel.gameObject.SetActive(false);

            }
            else if (addstar == 1)
            {
                gameEndDataPanel.labStartReward.text = "增加:";
            }
            else if (addstar == -1)
            {
                gameEndDataPanel.labStartReward.text = "减少:";
            }

            gameEndDataPanel.txtGetStar.text = Mathf.Abs(addstar).ToString();
            gameEndDataPanel.txtJuxian.text = GlobalManager.GetRankTitle(gud.Rank) + " Lv" + gud.Level.ToString();
            gameEndDataPanel.txtKill.text = string.Format(GameData.getText("30"), totalKillCount);
            gameEndDataPanel.txtRank.text = string.Format(GameData.getText("144"), sort, maxPlayerCount);



            //如果能增加星数则显示增加星数界面，否则显示结果界面
            if (addstar == 0)
            {
                // With no star change, the data panel opens directly; otherwise the rank panel
                // opens first.
                gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
            }
            else
            {
                gameEndRankPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
            }
        }

        /// <summary>
        /// Gem count by place: 3 for first, 2 for second, 1 for third, 0 for every other place.
        /// </summary>
        public int GetSortGem(int sort)
        {
            int ret = 0;
            //第1名奖励3钻石
            if (sort == 1)
            {
                ret = GET_GEM_BASE;

            }
            //第2名奖励2钻石
            else if (sort == 2)
            {
                ret = 2;

            }
            //第3名奖励1
            else if (sort == 3)
            {
                ret = 1;
            }

            return ret;
        }

        //智勇奖励
        public int GetSortGold(int sort)
        {
            // Gold is a place reward plus 10 per kill in totalKillCount.
            int ret = 0;
            //第1名奖励100
            if (sort == 1)
            {
                ret += GET_GOLD_BASE;

            }
            //第2名到第9名奖励100-名次乘以10
            else if (sort >= 2 && sort <= 9)
            {
                // For places 2 to 9, the reward is 100 − place × 10: place 2 gets 80, place 9 gets
                // 10. For example, place 5 with 2 kills gets 50 + 20 = 70.
                ret += GET_GOLD_BASE - sort * GET_GOLD_BASE_REDUCE;
            }
            //第10名之后奖10
            else if (sort >= 10)
            {
                // Place 10 and later get a flat 10. A place of 0 or below gets no place reward,
                // only the kill part.
                ret += 10;
            }

            //加上杀人个数*10
            ret += totalKillCount * GET_GOLD_BASE_PER_KILL;

            return ret;
        }

        //排名奖励
        public int GetSortRank(int sort)
        {
            // Maps place to a star change: 1–3 gives +1, 4–8 gives 0, anything else gives −1,
            // including values below 1.
            int ret = 0;

            //第1到第3增加一星
            if (sort >= 1 && sort <= 3)
            {
                ret = 1;
            }
            //第4名到第8名
            else if (sort >= 4 && sort <= 8)
            {
                ret = 0;

            }
            //否则减一星
            else
            {
                ret = -1;

            }

            return ret;
        }


    }
}
