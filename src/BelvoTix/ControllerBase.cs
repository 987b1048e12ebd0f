/*
 * Base match controller that puts the local player's tank, AI enemies and pickup objects into the
 * scene through RangerNetwork and keeps score lists. Player spawning reads the hero marked
 * IsBattle, applies rune buffs, instantiates the networked prefab and points the camera at it. A
 * coroutine trims AI enemies so that players plus AI stay within maxPlayerCount. InvokeRepeating
 * timers started by SwitchMasterSpawHandle top up experience cubes and spawn crates and turrets.
 * Scoreboard helpers gather AI and player stats into TopItem lists and give equal scores a shared
 * rank.
 */
using BelvoTix;
using RangerNet;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelvoTix
{

    public class ControllerBase : MonoBehaviour
    {

        /// <summary>
        /// Full width and depth of the spawn area. GetMapRandomPosition samples from minus half to
        /// plus half of each axis, e.g. 80 gives -40 to 40.
        /// </summary>
        public Vector2 mapSize = new Vector2(80, 80);
        /// <summary>
        /// Cap on players plus AI enemies, enforced by ComputerCountHandle.
        /// </summary>
        public int maxPlayerCount = 6;
        public const int GOLD_PER_ONE_KILL = 5;
        /// <summary>
        /// Target number of experience cubes; SceneExperienceCubeHande stops adding once
        /// experienceCubes reaches it.
        /// </summary>
        public const int EXPERIENCE_CUBE_COUNT = 50;
        /// <summary>
        /// Repeat intervals in seconds for the InvokeRepeating timers in SwitchMasterSpawHandle.
        /// </summary>
        public const float CUBE_SPAW_TIME = 1.0f;
        public const float CRATE_SPAW_TIME = 30.0f;
        public const float TURRET_SPAW_TIME = 60f;

        public const float ABILITY_RATE_MIN = 0.7f;//能力值波动范围
        public const float ABILITY_RATE_MAX = 1.5f;

        public const int TOTAL_SUCCESS_COUNT_BASE = 100;//总成功数基数

        /// <summary>
        /// Seconds between passes of the ComputerCountHandle loop.
        /// </summary>
        private const float timeBetweenSpawn = 5.0f;
        public bool IsShowIamge = true;
        /// <summary>
        /// AI enemies this controller counts. ComputerCountHandle removes entries from the front,
        /// so the earliest added are removed first.
        /// </summary>
        [System.NonSerialized]
        public List<Enemy> enemys = new List<Enemy>();
        /// <summary>
        /// Spawned experience cubes; their Count is what limits topping up.
        /// </summary>
        [System.NonSerialized]
        public List<GameObject> experienceCubes = new List<GameObject>();

        [System.NonSerialized]
        public int rommKillCount;
        public GameObject ExperienceCubePrefabs;
        public GameObject CratePrefabs;
        public GameObject TurretNPCPrefabs;
        public GameObject SafeRoomPrefabs;
        public GameObject MinePlacePrefabs;
        [System.NonSerialized]
        public int timeCache = 0;

        [System.NonSerialized]
        public GameState gameState;

        [System.NonSerialized]
        public GameObject character;

        [System.NonSerialized]
        public Sprite[] flags;

        public List<GameObject> Levels;
        public List<GameObject> turrentPoints;
        public List<GameObject> safeRoomPoints;
        public List<GameObject> minePlacePoints;

        #region spawn handle
        /// <summary>
        /// Requires a hero with IsBattle set; with none, FirstOrDefault yields null and reading its
        /// ID throws. Rune buffs are applied before instantiation, so the prefab name, camera size
        /// and stats all come from the buffed copy.
        /// </summary>
        virtual public Tank SpawPlayer(float rate)
        {
            UserData userData = GlobalManager.getUserData();
            UserHeroData heroData = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData thData = GameData.getSingleData<TankData>(heroData.ID);

            //查符文并施加到坦克数据上
            TankData thDataWithRuneBuff = GlobalManager.ApplyRuneBuff(thData);

            Vector3 pos = GetMapRandomPosition();
            GameObject character = RangerNetwork.Instantiate(thDataWithRuneBuff.Prefabs, pos);
            this.character = character;
            Tank tk = character.GetComponent<Tank>();
            tk.setData(thDataWithRuneBuff, rate, heroData.Level);
            
            // The orthographic camera size comes from the tank's ViewSize, so each tank sets its
            // own view range.
            Camera.main.GetComponent<Camera>().orthographicSize = (float)thDataWithRuneBuff.ViewSize;
            InitCameraFollow(character.transform);
            return tk;
        }

        /// <summary>
        /// Same as the overload above, but at a caller-given position instead of a random one.
        /// </summary>
        virtual public Tank SpawPlayer(float rate, Vector3 pos)
        {
            UserData userData = GlobalManager.getUserData();
            UserHeroData heroData = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData thDataTemp = GameData.getSingleData<TankData>(heroData.ID);

            //查符文并施加到坦克数据上
            TankData thData = GlobalManager.ApplyRuneBuff(thDataTemp);

            GameObject character = RangerNetwork.Instantiate(thData.Prefabs, pos);
            this.character = character;
            Tank tk = character.GetComponent<Tank>();
            tk.setData(thData, rate, heroData.Level);
            Camera.main.GetComponent<Camera>().orthographicSize = (float)thData.ViewSize;
            InitCameraFollow(character.transform);
            return tk;
        }

        /// <summary>
        /// Scales current and base life and power by rate and truncates each result: LifeBase 15
        /// with rate 1.5 gives 22.
        /// </summary>
        public void ChangeTankAbility(Tank _playerModel, float rate)
        {
            _playerModel.LifeBase = (int)(_playerModel.LifeBase * rate);
            _playerModel.Life = (int)(_playerModel.Life * rate);
            _playerModel.Power = (int)(_playerModel.Power * rate);
            _playerModel.PowerBase = (int)(_playerModel.PowerBase * rate);
        }

        /// <summary>
        /// Needs an object named CameraRig in the scene; the null check only covers a rig without a
        /// CameraFollow component.
        /// </summary>
        public void InitCameraFollow(Transform transform)
        {
            CameraFollow tf = GameObject.Find("CameraRig").GetComponent<CameraFollow>();
            if (tf != null)
            {
                tf.m_TankToFollowTransform = transform;
            }
        }

        public Vector3 GetMapRandomPosition()
        {
            // Coordinates are whole numbers only. Y is fixed at 0.01, and the second random value
            // goes to Z.
            int x = MathUtils.GetRandomNumber(-(int)(mapSize.x / 2), (int)(mapSize.x / 2));
            int y = MathUtils.GetRandomNumber(-(int)(mapSize.y / 2), (int)(mapSize.y / 2));

            return new Vector3(x, 0.01f, y);
        }

        /// <summary>
        /// Returns null when not in a room. Otherwise it spawns a random EnemyData type as a scene
        /// object and registers it in enemys so the trim loop counts it.
        /// </summary>
        public Enemy SpawSingleComputer(Vector3 pos, float abilityRate)
        {
            if (RangerNetwork.room != null)
            {
                List<EnemyData> enemeyDatas = GameData.getAllData<EnemyData>();
                int iRandomIndex = MathUtils.GetRandomNumber(0, enemeyDatas.Count - 1);
                EnemyData enData = enemeyDatas[iRandomIndex];

                GameObject enemy = RangerNetwork.InstantiateSceneObject(enData.Prefabs, pos);
                Enemy enController = enemy.GetComponent<Enemy>();
                enController.setData(enData, abilityRate);

                enemys.Add(enController);

                return enController;
            }

            return null;
        }

        /// <summary>
        /// Runs until stopped and reads RangerNetwork.room directly, so it must only run while a
        /// room exists.
        /// </summary>
        public IEnumerator ComputerCountHandle()
        {
            while (true)
            {
                int playerCount = RangerNetwork.room.playerList.Count;

                int computerCount = enemys.Count;
                int totalCount = playerCount + computerCount;

                // Example with maxPlayerCount 6: 4 players and 5 AI give an excess of 3, which is
                // below 5, so the first 3 AI are destroyed. 7 players and 2 AI give an excess of
                // 3, not below 2, so all AI are destroyed.
                if (totalCount > maxPlayerCount)
                {
                    if (totalCount - maxPlayerCount < computerCount) // enough enemys
                    {
                        for (int i = 0; i < totalCount - maxPlayerCount; i++)
                        {
                            GameObject.Destroy(enemys[0].gameObject);
                            enemys.RemoveAt(0);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < computerCount; i++)
                        {
                            GameObject.Destroy(enemys[i].gameObject);
                        }
                        enemys.Clear();
                    }
                }

                // re-group in team mode
                if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    ChangeEnemyTeam();
                }

                yield return new WaitForSeconds(timeBetweenSpawn);
            }
        }

        /// <summary>
        /// Re-sends each AI's name and image to all clients through its rangerView, and in team
        /// mode also sends its camp to the other clients.
        /// </summary>
        public void ChangeMasterEnemyHandle()
        {
            foreach (Enemy enemy in enemys)
            {
                enemy.rangerView.RPC("SetNameRPC", CustomTarget.All, enemy.nicName.text, enemy.ImageName, 0);

                if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    enemy.rangerView.RPC("SetCamp", CustomTarget.Othter, enemy.Camp);
                }
            }
        }

        /// <summary>
        /// Collects every object tagged Enemy into enemys, appending to whatever the list already
        /// holds.
        /// </summary>
        public void AddAllEnemysToStore()
        {
            GameObject[] enemysList = GameObject.FindGameObjectsWithTag("Enemy");
            foreach (GameObject e in enemysList)
            {
                Enemy s = e.GetComponent<Enemy>();
                enemys.Add(s);
            }

        }

        /// <summary>
        /// Timers are looked up by method name, so renaming those methods stops them without an
        /// error, and each call adds another set of repeats. The first runs come after 2, 5 and 5
        /// seconds.
        /// </summary>
        public void SwitchMasterSpawHandle()
        {
            InvokeRepeating("SceneExperienceCubeHande", 2f, CUBE_SPAW_TIME);

            InvokeRepeating("SpawSingleCrate", 5f, CRATE_SPAW_TIME);

            InvokeRepeating("SceneTurretHandeInterval", 5f, TURRET_SPAW_TIME);

        }

        public void ChangeEnemyTeam()
        {
        }


        #endregion


        #region item handle


        /// <summary>
        /// Spawns the full cube count at once, with no room check and no spawn effect, unlike the
        /// single-cube methods.
        /// </summary>
        public void SpawExperienceCubes()
        {
            for (int i = 0; i < EXPERIENCE_CUBE_COUNT; i++)
            {
                Vector3 pos = GetMapRandomPosition();

                GameObject cube = RangerNetwork.InstantiateSceneObject(ExperienceCubePrefabs.name, pos);
                experienceCubes.Add(cube);
            }

        }

        public void SpawSingleExperienceCube()
        {
            if (RangerNetwork.room != null)
            {
                Vector3 pos = GetMapRandomPosition();

                GameObject cube = RangerNetwork.InstantiateSceneObject(ExperienceCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
                experienceCubes.Add(cube);
            }
        }

        public void SpawSingleExperienceCube(Vector3 pos)
        {
            if (RangerNetwork.room != null)
            {
                GameObject cube = RangerNetwork.InstantiateSceneObject(ExperienceCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
                experienceCubes.Add(cube);
            }
        }

        /// <summary>
        /// Runs every CUBE_SPAW_TIME seconds and adds at most one cube per call while below the
        /// cap.
        /// </summary>
        public void SceneExperienceCubeHande()
        {
            if (experienceCubes.Count < EXPERIENCE_CUBE_COUNT)
            {
                SpawSingleExperienceCube();
            }
        }

        public void SceneTurretHandeInterval()
        {
            SpawSceneTurret();
        }

        /// <summary>
        /// Only spawns while no TurretNPC-tagged object exists. turrentPoints must be non-empty;
        /// Random.Range with ints excludes the upper bound, so the index stays valid.
        /// </summary>
        private void SpawSceneTurret()
        {
            GameObject turret = GameObject.FindGameObjectWithTag("TurretNPC");
            if (turret == null)
            {
                int iRandomNum = Random.Range(0, turrentPoints.Count);
                Vector3 vPos = turrentPoints[iRandomNum].transform.position;

                RangerNetwork.InstantiateSceneObject(TurretNPCPrefabs.name, vPos);
            }
        }

        /// <summary>
        /// Picks a point the same way as the turret but without checking for an existing safe room;
        /// safeRoomPoints must be non-empty.
        /// </summary>
        public void SpawSceneSafeRoomPlace()
        {
            int iRandomNum = Random.Range(0, safeRoomPoints.Count);
            Vector3 vPos = safeRoomPoints[iRandomNum].transform.position;

            RangerNetwork.InstantiateSceneObject(SafeRoomPrefabs.name, vPos);
        }

        public void SpawSceneMinePlace()
        {
            int iRandomNum = Random.Range(0, minePlacePoints.Count);
            Vector3 vPos = minePlacePoints[iRandomNum].transform.position;

            RangerNetwork.InstantiateSceneObject(MinePlacePrefabs.name, vPos);

        }

        public void SpawSingleCrate()
        {
            if (RangerNetwork.room != null)
            {
                Vector3 pos = GetMapRandomPosition();
                // Crates start 10 units above the random ground point.
                RangerNetwork.InstantiateSceneObject(CratePrefabs.name, pos + new Vector3(0, 10, 0));
            }
        }


        #endregion

        public virtual void ResetPlayer()
        {

        }

        /// <summary>
        /// AI entries come first, taken from views owned by the master player and tagged Enemy,
        /// then one entry per player that has a Tank. Only the local player's entry has IsMine set.
        /// ID is always 0, and the list is not sorted.
        /// </summary>
        public List<TopItem> GetAllPlayerAndAiList()
        {
            List<TopItem> list = new List<TopItem>();
            if (RangerNetwork.room != null)
            {
                RangerPlayer master = RangerNetwork.Master;
                if (master != null)
                {
                    var aiCharacterList = master.views;
                    foreach (RangerView rangerView in aiCharacterList)
                    {
                        if (rangerView.gameObject != null && rangerView.gameObject.tag == "Enemy")
                        {
                            Enemy tkEnemy = rangerView.GetComponent<Enemy>();
                            if (tkEnemy != null)
                            {
                                list.Add(new TopItem()
                                {
                                    ID = 0,
                                    Name = tkEnemy.NickName,
                                    KillCount = tkEnemy.KillCount,
                                    DeadCount = tkEnemy.DeadCount,
                                    Score = tkEnemy.TotalScore,
                                    Camp = tkEnemy.Camp,
                                    obj = rangerView.gameObject
                                });
                            }
                        }
                    }
                }
            }

            if (RangerNetwork.room != null)
            {
                var playerList = RangerNetwork.room.playerList;

                if (playerList != null)
                {
                    foreach (RangerPlayer player in playerList)
                    {
                        if (player.playerObject != null)
                        {
                            Tank tk = player.playerObject.GetComponent<Tank>();
                            if (tk != null)
                            {
                                if (tk.rangerView.isMine)
                                {
                                    list.Add(new TopItem()
                                    {
                                        ID = 0,
                                        Name = tk.NickName,
                                        KillCount = tk.KillCount,
                                        DeadCount = tk.DeadCount,
                                        Score = tk.TotalScore,
                                        Camp = tk.Camp,
                                        IsMine = true,
                                        obj = player.playerObject
                                    });
                                }
                                else
                                {
                                    list.Add(new TopItem()
                                    {
                                        ID = 0,
                                        Name = tk.NickName,
                                        KillCount = tk.KillCount,
                                        DeadCount = tk.DeadCount,
                                        Score = tk.TotalScore,
                                        Camp = tk.Camp,
                                        obj = player.playerObject
                                    });
                                }
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Expects the list already sorted by Score descending. Equal scores share a rank, and the
        /// next lower score takes its list position: scores 50, 50 and 30 give ranks 1, 1 and 3.
        /// </summary>
        public List<TopItem> AddPlayerListSort(List<TopItem> list)
        {
            if (list.Count >= 1)
            {
                list[0].Sort = 1;

                for (int i = 1; i < list.Count; i++)
                {
                    if (list[i].Score < list[i - 1].Score)
                    {
                        list[i].Sort = i + 1;
                    }
                    else
                    {
                        list[i].Sort = list[i - 1].Sort;
                    }
                }
            }

            return list;
        }
        #region 

        /// <summary>
        /// Reuses the single AudioSource on the Sound-tagged object, so a new clip replaces
        /// whatever it was playing.
        /// </summary>
        public void playSoundEffect(AudioClip clip)
        {
            GameObject soundManager = GameObject.FindGameObjectWithTag("Sound");
            if (soundManager != null)
            {
                AudioSource source = soundManager.GetComponent<AudioSource>();

                source.clip = clip;
                source.Play();
            }
        }


        #endregion
        /// <summary>
        /// The index is applied locally first, then sent to the other clients, so every client
        /// shows the same level; without a GlobalRPCCallBack nothing happens.
        /// </summary>
        public void ShowRandomLevelHandle()
        {
            if (Levels != null && Levels.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, Levels.Count);

                GlobalRPCCallBack callback = GameObject.FindObjectOfType<GlobalRPCCallBack>();
                
                if (callback != null)
                {
                    callback.ShowRandomLevelRPC(new object[] { index });
                    RangerNet.RangerNetwork.SendGlobalRPC("ShowRandomLevelRPC", RangerNet.CustomTarget.Othter, index);
                }
            }
        }
    }
}
