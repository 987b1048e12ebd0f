/*
 * Drives the match HUD. Start finds the controller and schedules repeating refreshes: ping every
 * second when online, the countdown every second, the score board every 1.5 s from 1 s, and the
 * beacon target every 3 s from 5 s. From ten seconds left, FixedUpdate blinks the twinkle image.
 * Panels open through their UIPanelBase, and ShowGameEndPanel swaps this HUD for the end canvas.
 * Pausing hands off master duty, and a pause of more than four seconds leaves the room and offers
 * a return to the Main scene.
 */
namespace BelvoTix
{
    using System.Collections.Generic;
    using System.Linq;
    using CnControls;
    using RangerNet;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 乱斗模式的UI
    /// </summary>
    public class MeleeUIController : MonoBehaviourBase
    {
        public SceneFader sceneFader;

        /// <summary>
        /// 控制器.
        /// </summary>
        private ControllerBase cb;

        /// <summary>
        /// 失败.
        /// </summary>
        public GameObject failurePanel;

        /// <summary>
        /// 成功.
        /// </summary>
        public GameObject suceessPanel;

        /// <summary>
        /// 设置.
        /// </summary>
        public GameObject setPanel;

        /// <summary>
        /// 复活.
        /// </summary>
        public GameObject resetPanel;

        /// <summary>
        /// 游戏结束.
        /// </summary>
        public GameObject gameEndPanel;

        /// <summary>
        ///游戏排行榜.
        /// </summary>
        public GameObject gameEndRankPanel;

        /// <summary>
        /// 游戏中数据.
        /// </summary>
        public GameObject gameEndDataPanel;

        public Text txtPing;

        public AudioClip bgmClip;

        public Text txtLastPerson;

        public Text txtLastTime;

        public GameObject topPanel;
        public GameObject battleTopItemPerfabs;

        public GameObject gameEndUICanvas;

        public Text killCountText;
        public Text deadCountText;

        public GameObject carrowLock;
        private Beacon beaconModel;
        public Image twinkle;
        /// <summary>
        /// isTwinkle switches blinking on and off. isTwinkleLine makes the ten-second trigger fire
        /// once, twinkleTime holds the last toggle time, and twinkleCount counts hidden phases.
        /// </summary>
        private bool isTwinkle;
        private bool isTwinkleLine;
        private float twinkleTime;
        public SimpleJoystick sj;//操作摇杆
        private int twinkleCount;

        // Start is called before the first frame update
        private void Start()
        {
            twinkle.gameObject.SetActive(false);
            isTwinkleLine = false;

            // Stored stick mode: 1 keeps the stick fixed and 2 makes it snap to the finger. A
            // stored 0 is rewritten to 1, and this match keeps the joystick as set in the scene.
            // With no stored key, nothing changes.
            if (PlayerPrefs.HasKey("RockerControl"))
            {
                int controlType = PlayerPrefs.GetInt("RockerControl");
                if (controlType == 0)
                {
                    PlayerPrefs.SetInt("RockerControl", 1);
                }
                if (controlType == 1)
                {
                    sj.GetComponent<SimpleJoystick>().SnapsToFinger = false;
                }
                if (controlType == 2)
                {
                    sj.GetComponent<SimpleJoystick>().SnapsToFinger = true;
                }
            }

            // Set before the countdown, board and beacon timers below start, since all three read
            // cb.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();

            txtPing.text = string.Empty;
            if (!RangerNetwork.OffLine)
            {
                InvokeRepeating("getPing", 0, 1);
            }
            playBackGroundMusic(bgmClip);
            InvokeRepeating("ShowLastTime", 0, 1);
            InvokeRepeating("renderTop", 1, 1.5f);
            InvokeRepeating("CarrowLock", 5, 3f);
            // Offline play needs no network manager, so the object tagged NetManager is destroyed.
            if (RangerNetwork.OffLine)
            {
                GameObject net = GameObject.FindGameObjectWithTag("NetManager");
                if (net != null)
                {
                    Destroy(net);
                }
            }

            // Taken here; CarrowLock first runs 5 s later, so beaconModel is set by then.
            beaconModel = carrowLock.GetComponent<Beacon>();
        }

        private void FixedUpdate()
        {
            // Toggles the image after at least half a second, so one on-off cycle takes at least a
            // second. Each hide adds to twinkleCount, and after 200 hides blinking stops with the
            // image hidden, which takes at least 200 seconds.
            if (isTwinkle && Time.time - twinkleTime > 0.5f)
            {
                if (twinkle.gameObject.activeInHierarchy)
                {
                    twinkle.gameObject.SetActive(false);
                    twinkleCount++;
                    if (twinkleCount >= 200)
                    {
                        isTwinkle = false;
                        twinkleCount = 0;
                    }
                }
                else
                {
                    twinkle.gameObject.SetActive(true);
                }
                twinkleTime = Time.time;
            }
        }

        /// <summary>
        /// 镜头锁定
        /// </summary>
        private void CarrowLock()
        {
            // Points the beacon from the local tank to the top scorer. Nothing changes while the
            // list is empty or the leader has no object.
            List<TopItem> allTopList = cb.GetAllPlayerAndAiList();
            var orderList = allTopList.OrderByDescending(a => a.Score).ToList();
            if (orderList.Count > 0 && orderList[0].obj != null)
            {
                beaconModel.target = orderList[0].obj.transform;
                beaconModel.player = Tank.LocalPlayerInstance.transform;
            }
        }

        /// <summary>
        /// 每秒显示剩余时间.
        /// </summary>
        private void ShowLastTime()
        {
            // Counts down from the same MELEE_TIME as MeleeController: timeCache 135 shows 2:15,
            // with the seconds padded to two digits. Below zero the text keeps its last value.
            int lastTime = MeleeController.MELEE_TIME - cb.timeCache;
            if (lastTime >= 0)
            {
                txtLastTime.text = "倒计时：" + lastTime / 60 + ":" + (lastTime % 60).ToString("d2");
            }

            // Blinking starts at ten seconds or less, and only once, because isTwinkleLine stays
            // true.
            if (lastTime <= 10 && !isTwinkleLine)
            {
                isTwinkle = true;
                isTwinkleLine = true;
            }
        }

        private void getPing()
        {
            //显示ping值
            txtPing.text = string.Format("Ping:{0}", RangerNetwork.GetPing().ToString());
        }
        private void Update()
        {
            if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            {
                // On Android the back key opens the settings panel instead of leaving.
                setPanel.GetComponent<UIPanelBase>().Show();
            }
        }

        /// <summary>
        /// 玩家控制.
        /// </summary>
        public void playerControl()
        {
            if (cb.character)
            {
                Vector3 vec = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
                Tank tank = cb.character.GetComponent<Tank>();
                // Stick input whose squared length is 0.001 or less counts as idle, which hides
                // the arrow and stops the tank's sound. While moving, the arrow stretches along x
                // by 1 + squared length / 2: 1.5 at full push on one axis and 2 at (1,1).
                if (vec.sqrMagnitude > 0.001f)
                {
                    //移动
                    tank.SenstiveMove(vec);

                    tank.movementImage.gameObject.SetActive(true);
                    tank.movementImage.transform.localScale = new Vector2(1 + vec.sqrMagnitude / 2, 1);
                }
                else
                {
                    tank.movementImage.gameObject.SetActive(false);
                    if (tank != null && tank.audioSource != null)
                    {
                        tank.audioSource.Stop();
                    }
                }
            }
        }

        public void CancelButtonClick()
        {
            // The network score is reset to 0 before fading to the Main scene.
            RangerNetwork.player.SetScore(0);
            sceneFader.FadeTo("Main");
        }

        public void ShowFailurePanel()
        {
            failurePanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowSuccessPanel()
        {
            suceessPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowGameEndPanel()
        {
            // Deactivating this HUD object stops its Update and FixedUpdate, so the back key and
            // blinking stop once the end canvas is up.
            this.gameObject.SetActive(false);
            gameEndUICanvas.SetActive(true);
            gameEndPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowGameEndRankPanel()
        {
            gameEndRankPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowGameEndDataPanel()
        {
            gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        public void ShowResetPanel()
        {
            resetPanel.gameObject.GetComponent<UIPanelBase>().Show();
        }

        /// <summary>
        /// 显示杀敌数,死亡数及击杀排行榜
        /// </summary>
        public void renderTop()
        {
            // Rebuilds the board each call in score order. The loop breaks only after building a
            // sixth row, so up to six rows show. Places 1 to 3 get their sprites, only first place
            // keeps oneIcon, and lower rows lose their icon Image. The local player's row is
            // green.
            topPanel.RemoveAllChildren();
            var list = cb.GetAllPlayerAndAiList();
            var orderArr = list.OrderByDescending(a => a.Score);
            int count = 0;
            foreach (var item in orderArr)
            {
                count++;
                GameObject go = Instantiate(battleTopItemPerfabs, topPanel.transform);
                go.transform.localScale = new Vector2(1, 1);
                BattleTopItem bti = go.GetComponent<BattleTopItem>();
                bti.txtName.text = item.Name;
                bti.txtScore.text = item.Score.ToString();
                bti.txtSort.text = count.ToString();

                if (count == 1)
                {
                    Sprite oneSprite = Resources.Load<Sprite>("Graphics/UI/ui-top-one");
                    bti.icon.sprite = oneSprite;
                }
                else if (count == 2)
                {
                    Sprite twoSprite = Resources.Load<Sprite>("Graphics/UI/ui-top-two");
                    bti.icon.sprite = twoSprite;
                    bti.oneIcon.gameObject.SetActive(false);
                }
                else if (count == 3)
                {
                    Sprite threeSprite = Resources.Load<Sprite>("Graphics/UI/ui-top-three");
                    bti.icon.sprite = threeSprite;
                    bti.oneIcon.gameObject.SetActive(false);
                }
                else
                {
                    bti.oneIcon.gameObject.SetActive(false);
                    Destroy(bti.icon.transform.GetComponent<Image>());
                }

                if (item.IsMine)
                {
                    bti.txtName.color = Color.green;
                    bti.txtScore.color = Color.green;
                }
                if (count > 5)
                {
                    break;
                }
            }
        }

        private float cacheTime;
        private bool isPaused;
        /// <summary>
        /// On pause, a master client in a room with others hands master duty to someone else, and
        /// the real time is stored. On resume after more than 4 seconds of real time, the room is
        /// left and a confirm panel appears. The cacheTime &gt; 0 check skips this when no pause
        /// was recorded. Confirming fades to Main and, when NetWorkSend.Instance exists but the
        /// network is not connected, removes the NetManager object. Cancelling does nothing.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            isPaused = pauseStatus;
            if (isPaused)
            {
                if (RangerNetwork.room != null && RangerNetwork.room.PlayerCount > 1 && RangerNetwork.IsMasterClient)
                {
                    RangerNetwork.SwitchMaster();
                }
                cacheTime = Time.realtimeSinceStartup;
            }
            else
            {
                if (cacheTime > 0 && Time.realtimeSinceStartup - cacheTime > 4)
                {
                    //切换网络
                    if (RangerNetwork.room != null)
                    {
                        RangerNetwork.LeaveRoom();
                    }
                    TipsUtils.ShowConifrmPanel(GameData.getText("194"), () =>
                    {
                        sceneFader.FadeTo("Main");
                        if (NetWorkSend.Instance != null && !RangerNetwork.Connected)
                        {
                            GameObject net = GameObject.FindGameObjectWithTag("NetManager");
                            if (net != null)
                            {
                                Destroy(net);
                            }
                        }

                    }, () =>
                    {

                    }, false);
                }
            }
        }
    }
}
