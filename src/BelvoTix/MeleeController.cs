/*
 * Runs a timed free-for-all match. Start spawns the local player's tank and hooks its kill and
 * death counts to the HUD. Only the master client seeds the room's kill counter, creates the
 * network manager and schedules the AI, experience cubes, crates and turrets. Update moves
 * gameState from None to Starting, and to GameOver once the MELEE_TIME seconds counted by
 * timeCache run out. It then finishes the match once: it ranks every player and AI by score,
 * grants rewards by placement, fills the end panels through muc and leaves the room a second
 * later.
 */
namespace BelvoTix
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using RangerNet;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    /// <summary>
    /// 单机模式,也叫乱斗
    /// </summary>
    public class MeleeController : ControllerBase
    {
        /// <summary>
        /// 时间
        /// </summary>
        public const int MELEE_TIME = 200;

        /// <summary>
        /// 最小奖励经验
        /// </summary>
        public const int GRADE_EXPERIENCE_MIN = 5;

        /// <summary>
        /// 奖励经验添加比例
        /// </summary>
        public const int GRADE_EXPERIENCE_ADD_RATE = 5;

        /// <summary>
        /// 最大奖励经验数
        /// </summary>
        public const int GRADE_EXPERIENCE_ADD_MAX = 50;

        /// <summary>
        /// 第一名奖励金币数
        /// </summary>
        public const int GET_GOLD_BASE = 80;

        /// <summary>
        /// 第一名奖励碎片数
        /// </summary>
        public const int GET_SHARD_BASE = 20;

        /// <summary>
        /// Not serialized because Start looks it up at runtime on the object named "UI". It is null
        /// until Start has run, and every HUD and reward call here goes through it.
        /// </summary>
        [NonSerialized]
        public MeleeUIController muc;

        // Start is called before the first frame update
        private void Start()
        {
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            muc = GameObject.Find("UI").GetComponent<MeleeUIController>();
            // The callbacks copy the counts the tank reports straight into the HUD text, so the
            // HUD follows tank events and is never polled.
            Tank player = SpawPlayer(1f);
            player.onDead += count =>
            {
                muc.deadCountText.text = count.ToString();
            };

            player.onKill += count =>
            {
                muc.killCountText.text = count.ToString();
            };

            // Only the master client does scene setup. These timers use method names as strings,
            // so each named method must exist on this component or its base, and the timers run on
            // this machine alone. Computers spawn at 1 s and cubes at 2 s. Cube upkeep runs every
            // second from 5 s, a crate spawns every 30 s from 30 s, and turret upkeep runs every
            // 60 s from 20 s.
            if (RangerNetwork.IsMasterClient)
            {
                Hashtable customInfo = new Hashtable();
                customInfo.Add("ROOM_KILL_COUNT", 0);
                RangerNetwork.room.SetCustomProperties(customInfo);
                RangerNetwork.InstantiateSceneObject("RangerNetManager", new Vector3());
                Invoke("SpawComputer", 1);
                Invoke("SpawExperienceCubes", 2);
                InvokeRepeating("SceneExperienceCubeHande", 5, 1);
                InvokeRepeating("SpawSingleCrate", 30, 30);
                InvokeRepeating("SceneTurretHandeInterval", 20, 60);
                SpawSceneSafeRoomPlace();
                SpawSceneMinePlace();
                ShowRandomLevelHandle();
            }

            RangerNetwork.JoinBattleScene();
        }

        public override Tank SpawPlayer(float rate)
        {
            //生成玩家
            UserData data = GlobalManager.getUserData();
            // Takes the first hero flagged IsBattle. If none is flagged, hero is null and reading
            // hero.ID throws NullReferenceException before any tank is created.
            UserHeroData hero = data.Heros.FirstOrDefault(a => a.IsBattle == true);
            // Tank data is looked up by hero ID and passed through ApplyRuneBuff, so the spawned
            // tank carries rune bonuses; the hero's level goes to setData separately.
            TankData tankdata = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(hero.ID));
            Vector3 pos = GetMapRandomPosition();

            GameObject character = RangerNetwork.Instantiate(tankdata.Prefabs, pos);
            this.character = character;
            Tank tank = character.GetComponent<Tank>();
            tank.setData(tankdata, rate, hero.Level);

            Camera.main.GetComponent<Camera>().orthographicSize = (float)tankdata.ViewSize;
            InitCameraFollow(character.transform);
            return tank;
        }

        /// <summary>
        /// 生成电脑
        /// </summary>
        public void SpawComputer()
        {
            UserData ud = GlobalManager.getUserData();
            // AI difficulty scales with the player's total wins: each win adds 0.008 to the fire
            // rate over ABILITY_RATE_MIN and takes 0.15 off the accuracy value. With 50 wins the
            // rate gains 0.4 and accuracy is 15 - 7.5 = 7.5. At 100 wins accuracy is 0, and above
            // 100 it goes negative because nothing clamps it.
            float shootRate = ABILITY_RATE_MIN + ud.TotalSuccessCount / 100f * 0.8f;
            float shootAccuracy = 15 - 15 * (ud.TotalSuccessCount / 100f);

            if (RangerNetwork.room != null)
            {
                // AI fills the seats humans leave empty: with maxPlayerCount 6 and 2 players in
                // the room, count is 4. The inner check stops adding once enemys holds count
                // entries. With 1 enemy already listed, only 3 more spawn, and a repeat call with
                // the same count adds none.
                int count = maxPlayerCount - RangerNetwork.room.PlayerCount;
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (enemys.Count < count)
                        {
                            Vector3 pos = GetMapRandomPosition();
                            List<EnemyData> enemyDatas = GameData.getAllData<EnemyData>();
                            int index = MathUtils.GetRandomNumber(0, enemyDatas.Count - 1);
                            EnemyData enemyData = enemyDatas[index];

                            //随机有差异的攻击速度
                            GameObject enemyChar = RangerNetwork.InstantiateSceneObject(enemyData.Prefabs, pos);
                            Enemy enemy = enemyChar.GetComponent<Enemy>();
                            // Each AI draws its own fire rate within 0.2 of shootRate, both ends
                            // inclusive for float Range, so bots at one difficulty still differ;
                            // they all share one accuracy.
                            float random = UnityEngine.Random.Range(shootRate - 0.2f, shootRate + 0.2f);
                            enemy.setData(enemyData, random);
                            enemy.shootAccuracy = shootAccuracy;
                            enemys.Add(enemy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 复活重置玩家
        /// </summary>
        public override void ResetPlayer()
        {
            Vector3 pos = GetMapRandomPosition();
            // Revives without spawning a new tank. The existing character object is reused and its
            // health, buffs and flags are restored locally. The same position and decorations are
            // sent to the other clients, and then the object is moved and re-enabled. With no
            // character, nothing happens.
            if (character != null)
            {
                var tank = character.GetComponent<Tank>();
                if (tank != null)
                {
                    tank.Life = tank.LifeBase;
                    tank.removeAllBuff();
                    tank.IsDead = false;
                    tank.IsStop = false;
                    tank.IsProtection = false;
                    // Health is held both in Tank.Life and in TankHealth, so both are reset to
                    // LifeBase.
                    tank.transform.GetComponent<TankHealth>().CurrentHealth = tank.LifeBase;
                    if (tank.currentDecorations != null && tank.currentDecorations.Count > 0)
                    {
                        tank.SetDecoration(tank.currentDecorations);
                    }

                    // The RPC carries pos, converted with SVector3.VToSV, and the decorations, so
                    // other clients place and dress the revived tank the same way.
                    tank.rangerView.RPC("ResetPlayerRPC", CustomTarget.Othter, new object[] { SVector3.VToSV(pos), tank.currentDecorations });
                }

                character.transform.position = pos;
                character.SetActive(true);
            }
        }

        // Update is called once per frame
        void Update()
        {
            // gameState only moves forward. GameOver does its work in one frame and then becomes
            // End, which no case handles, so results and rewards are settled once.
            switch (gameState)
            {
                case GameState.None:
                    gameState = GameState.Starting;
                    break;
                case GameState.Starting:
                    //处理游戏时间
                    if (GlobalManager.modeCategory == ModeCategory.Melee || GlobalManager.modeCategory == ModeCategory.OffLine)
                    {
                        // Remaining seconds: timeCache 195 leaves 5, and 200 or more leaves 0 or
                        // less, which ends the match. Only Melee and OffLine modes end on time
                        // here.
                        int currentTime = MELEE_TIME - timeCache;
                        if (currentTime > 0 && currentTime < 5)
                        {
                        }
                        if (currentTime <= 0 && gameState != GameState.End)
                        {
                            //超出游戏时间,游戏结束,并且上个游戏状态不为游戏结束状态
                            gameState = GameState.GameOver;
                        }
                    }

                    if (timeCache > 60 && RangerNetwork.IsMasterClient && RangerNetwork.room != null)
                    {
                    }
                    break;
                case GameState.GameOver:
                    // Rewards are settled and the screenshot taken before DelayShowGameOver shows
                    // the end panel one second later and leaves the room.
                    CaluateResult();
                    if (character != null)
                    {
                        TankCapture tc = character.GetComponent<TankCapture>();
                        if (tc != null)
                        {
                            Debug.Log("截图");
                            tc.TakeCapture();
                        }
                    }
                    Invoke("DelayShowGameOver", 1.0f);
                    gameState = GameState.End;
                    break;
            }
        }

        /// <summary>
        /// 统计结果
        /// </summary>
        private void CaluateResult()
        {
            // Everyone is sorted by Score, highest first, and then passed through
            // AddPlayerListSort, whose returned list supplies each entry's Sort. The local entry's
            // Sort is the placement used for rewards. If no entry IsMine, sort stays 0 and gets
            // the rewards for places below third.
            List<TopItem> allTopList = GetAllPlayerAndAiList();
            List<TopItem> orderList = allTopList.OrderByDescending(a => a.Score).ToList();
            orderList = AddPlayerListSort(orderList);

            int sort = 0;
            TopItem topItem = orderList.FirstOrDefault(a => a.IsMine == true);
            if (topItem != null)
            {
                sort = topItem.Sort;
            }

            //前N名
            var topN = orderList.Where(a => a.Sort == 1);
            foreach (var item in topN)
            {
                item.IsMVP = true;
            }

            //评级
            GameEndPanel gameEndPanel = muc.gameEndPanel.GetComponent<GameEndPanel>();
            UserData ud = GlobalManager.getUserData();
            int gold = GetSortGold(sort);
            int shard = GetSortShard(sort);
            int experience = GetEexperience(ud.Level);

            // VIP adds 20% to each reward, truncated. 80 gold becomes 96, 20 shards become 24 and
            // 25 experience becomes 30, but 8 gold gains only (int)1.6 = 1, giving 9.
            if (ud.IsVip == 1)
            {
                gameEndPanel.labVip.gameObject.SetActive(true);
                gameEndPanel.labVip.text = "VIP +" + 20f + "%";
                gold += (int)(gold * 0.2f);
                shard += (int)(shard * 0.2f);
                experience += (int)(experience * 0.2f);
            }
            else
            {
                gameEndPanel.labVip.gameObject.SetActive(false);
            }

            GlobalManager.AddGold(gold);
            GlobalManager.AddShareCount(shard);
            // Only first place adds an MVP and passes true to AddTotalPlay; every other placement,
            // including 0, counts as a plain play.
            if (sort == 1)
            {
                GlobalManager.AddMvpCount();
                GlobalManager.AddTotalPlay(true);
            }
            else
            {
                GlobalManager.AddTotalPlay();
            }

            GlobalManager.AddKillCount(topItem != null ? topItem.KillCount : 0);
            GlobalManager.AddLevelExperience(experience);
            // CountTo animates each total on screen, and the same values are also stored on
            // gameEndPanel.
            gameEndPanel.txtGoldCount.GetComponent<CountTo>().countTo(gold);
            gameEndPanel.txtExpCount.GetComponent<CountTo>().countTo(experience);
            gameEndPanel.txtShardCount.GetComponent<CountTo>().countTo(shard);
            gameEndPanel.goldCount = gold;
            gameEndPanel.expCount = experience;
            gameEndPanel.shardCount = shard;

            GameEndDataPanel gameEndDataPanel = muc.gameEndDataPanel.GetComponent<GameEndDataPanel>();
            gameEndDataPanel.ShowSettle(orderList);
        }

        /// <summary>
        /// 获得的经验
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private int GetEexperience(int level)
        {
            // Experience depends on account level, not placement: 5 plus 5 for each level above 1,
            // kept between 5 and 50. Level 1 gives 5 and level 5 gives 25. Level 11 would give 55
            // and is cut to 50, and level 0 is raised to 5.
            int count = GRADE_EXPERIENCE_MIN + (level - 1) * GRADE_EXPERIENCE_ADD_RATE;
            if (count > GRADE_EXPERIENCE_ADD_MAX)
            {
                count = GRADE_EXPERIENCE_ADD_MAX;
            }
            if (count < GRADE_EXPERIENCE_MIN)
            {
                count = GRADE_EXPERIENCE_MIN;
            }
            return count;
        }

        /// <summary>
        /// 名次对应的金币数.
        /// </summary>
        /// <param name="sort">The sort.</param>
        /// <returns>System.Int32.</returns>
        public int GetSortGold(int sort)
        {
            // Gold is 80, 52 or 26 for places 1 to 3, and (int)(80 * 0.1f) = 8 for any other
            // value, including 0.
            int gold = 0;
            if (sort == 1)
            {
                gold = GET_GOLD_BASE;
            }
            else if (sort == 2)
            {
                gold = 52;
            }
            else if (sort == 3)
            {
                gold = 26;
            }
            else
            {
                gold = (int)(GET_GOLD_BASE * 0.1f);
            }
            return gold;
        }

        /// <summary>
        /// 名次对应的碎片数.
        /// </summary>
        /// <param name="sort">The sort.</param>
        /// <returns>System.Int32.</returns>
        public int GetSortShard(int sort)
        {
            // Shards are 20, 13, then (int)(20 * 0.32f) = 6 for third, and (int)(20 * 0.1f) = 2
            // for any other value.
            int shard = 0;
            if (sort == 1)
            {
                shard = GET_SHARD_BASE;
            }
            else if (sort == 2)
            {
                shard = 13;
            }
            else if (sort == 3)
            {
                shard = (int)(GET_SHARD_BASE * 0.32f);
            }
            else
            {
                shard = (int)(GET_SHARD_BASE * 0.1f);
            }
            return shard;
        }

        /// <summary>
        /// 名次对应的道具数.
        /// </summary>
        /// <param name="sort">The sort.</param>
        /// <returns>System.Int32.</returns>
        public int GetSortRank(int sort)
        {
            // Gives 1 for the top two places, 0 for third and fourth, and -1 for anything else,
            // including 0.
            int rank = 0;
            if (sort == 1)
            {
                rank = 1;
            }
            else if (sort == 2)
            {
                rank = 1;
            }
            else if (sort == 3)
            {
                rank = 0;
            }
            else if (sort == 4)
            {
                rank = 0;
            }
            else
            {
                rank = -1;
            }
            return rank;
        }

        private void DelayShowSuccess()
        {
            muc.ShowSuccessPanel();
            RangerNetwork.LeaveRoom();
        }

        private void DelayShowFailure()
        {
            muc.ShowFailurePanel();
            RangerNetwork.LeaveRoom();
        }

        private void DelayShowGameOver()
        {
            // The end panel is shown before the room is left; rewards were already granted by
            // CaluateResult a second earlier.
            muc.ShowGameEndPanel();
            RangerNetwork.LeaveRoom();
        }
    }
}
