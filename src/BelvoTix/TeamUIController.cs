/*
 * Drives the in-match HUD for team mode. Each second it redraws the team scores from the room's
 * custom properties, counts captured resource points, updates the ping readout when online and
 * redraws the minimap marker for the local tank. TeamController calls ShowGameEndPanel and fills
 * the end panels, and the other Show methods open panels on request. OnApplicationPause hands off
 * the master role when the app is backgrounded and leaves the room after more than four seconds
 * away.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RangerNet;

namespace BelvoTix
{
    public class TeamUIController : MonoBehaviourBase
    {
        public SceneFader sceneFader;
        public GameObject teamSuccessPanel;
        public GameObject resetPanel;

        public GameObject setPanel;

        public GameObject gameEndUICanvas;
        public GameObject gameEndPanel;

        public GameObject gameEndRankPanel;
        public GameObject gameEndDataPanel;

        public GameObject occupationProcessBar;
        public Text txtTeamScoreRed;
        public Text txtTeamScoreBlue;

        public Text txtRedPointCount;
        public Text txtBluePointCount;

        public Text labFactory;
        public Text labWell;
        public Text labWaterTower;

        public Text txtPing;

        public Text killCountText;
        public Text deadCountText;

        public AudioClip bgmClip;

        public CnControls.SimpleJoystick sj;

        // 地图相关
        private ControllerBase cb;
        public GameObject smallMap;
        public GameObject smallPerfabs;

        private bool isPaused;
        /// <summary>
        /// Holds the real time of the last pause; it stays 0 until the first pause, which keeps the
        /// resume check from firing.
        /// </summary>
        private float cacheTime;

        void Start()
        {
            // A stored value of 1 turns finger snapping off and 2 turns it on. A value of 0 is
            // rewritten to 1 for later runs, but this run leaves the joystick as it is, as does a
            // missing key.
            if (PlayerPrefs.HasKey("RockerControl"))
            {
                var value = PlayerPrefs.GetInt("RockerControl");
                if (value == 0)
                {
                    PlayerPrefs.SetInt("RockerControl", 1);
                }
                if (value == 1)
                {
                    this.sj.GetComponent<CnControls.SimpleJoystick>().SnapsToFinger = false;
                }
                if (value == 2)
                {
                    this.sj.GetComponent<CnControls.SimpleJoystick>().SnapsToFinger = true;
                }
            }

            // These timers are started by method name, so the method names must not change.
            InvokeRepeating("renderTeamScore", 0f, 1f);

            txtPing.text = string.Empty;
            // Ping is only polled when online; offline the ping text stays empty.
            if (!RangerNetwork.OffLine)
            {
                InvokeRepeating("getPing", 0f, 1f);
            }

            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();

            Invoke("ShowGuide", 1.5f);

            playBackGroundMusic(this.bgmClip);

            // Offline, the object tagged NetManager is destroyed if present.
            if (RangerNetwork.OffLine)
            {
                GameObject NetManager = GameObject.FindGameObjectWithTag("NetManager");
                if (NetManager != null)
                {
                    Destroy(NetManager);
                }
            }
            InvokeRepeating("RenderSmallMap", 0f, 1f);
        }

        public void ShowGuide()
        {
            ShowTips(GameData.getText("46"));
        }

        void getPing()
        {
            txtPing.text = string.Format("Ping:{0}", RangerNetwork.GetPing().ToString());
        }

        void renderTeamScore() 
        {
            // Only team mode inside a room shows team scores; otherwise this tick does nothing.
            if (GlobalManager.modeCategory == ModeCategory.Team && RangerNetwork.room != null)
            {
                var customProperties = RangerNetwork.room.CustomProperties;
                var redTeam = customProperties[TeamController.RED_TEAM_SCORE_PROP];
                var blueTeam = customProperties[TeamController.BLUE_TEAM_SCORE_PROP];
                if (redTeam != null && blueTeam != null)
                {
                    this.txtTeamScoreRed.text = customProperties[TeamController.RED_TEAM_SCORE_PROP].ToString();
                    this.txtTeamScoreBlue.text = customProperties[TeamController.BLUE_TEAM_SCORE_PROP].ToString();
                }

                //计算占领点数量
                var resourcePoints =  GameObject.FindGameObjectsWithTag("ResourcePoint");

                // Each ResourcePoint is counted toward the camp that holds it; points held by
                // neither camp count toward neither total.
                int redCount = 0, blueCount = 0;

                foreach (var item in resourcePoints)
                {
                    var resource = item.GetComponent<ResourcePoint>();
                    if (resource != null)
                    {
                        if(resource.camp == Camp.Red)
                        {
                            redCount++;
                        }else if(resource.camp == Camp.Blue)
                        {
                            blueCount++;
                        }
                    }
                }
                this.txtRedPointCount.text = redCount.ToString();
                this.txtBluePointCount.text = blueCount.ToString();
            }
        }

        public void ShowResetPanel()
        {
            resetPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        void Update()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
            }
        }

        public void CancelButtonClick()
        {
            // The player's score is zeroed before returning to Main.
            RangerNetwork.player.SetScore(0);
            this.sceneFader.FadeTo("Main");
        }

        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndPanel()
        {
            // Deactivates this HUD object and switches to the end-of-game canvas.
            gameObject.SetActive(false);
            gameEndUICanvas.SetActive(true);
            gameEndPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndRankPanel()
        {
            gameEndRankPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void ShowGameEndDataPanel()
        {
            gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }

        public void RenderSmallMap()
        {
            // The minimap is rebuilt each second: all markers are removed and one marker is placed
            // for the local tank, if any.
            GameObjectEx.RemoveAllChildren(smallMap);
            //获取自己的坦克
            var player = Tank.LocalPlayerInstance;
            if (player != null)
            {
                // The marker position maps the tank's local x and z onto 95% of half the minimap
                // size, over half of 1.25 times mapSize. With mapSize.x 100 and a 200 px map, x
                // 31.25 gives 31.25/62.5 × 95 = 47.5 px.
                var sizeDelta = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95f / 2;
                var sign = Instantiate<GameObject>(this.smallPerfabs, this.smallMap.transform);
                sign.GetComponent<RectTransform>().anchoredPosition = new Vector2(sizeDelta.x * player.transform.localPosition.x / (this.cb.mapSize.x * 1.25f / 2),
                    sizeDelta.y * player.transform.localPosition.z / (this.cb.mapSize.y * 1.25f / 2));
            }


        }

        void OnApplicationPause(bool pauseStatus)
        {
            isPaused = pauseStatus;
            if (isPaused)
            {
                // The master role is handed off only when other players remain in the room.
                if (RangerNetwork.room != null && RangerNetwork.room.PlayerCount > 1 && RangerNetwork.IsMasterClient)
                {
                    RangerNetwork.SwitchMaster();
                }
                cacheTime = Time.realtimeSinceStartup;
            }
            else if (cacheTime > 0 && Time.realtimeSinceStartup - cacheTime > 4f)
            {
                if (RangerNetwork.room != null)
                {
                    RangerNetwork.LeaveRoom();
                }
                TipsUtils.ShowConifrmPanel(GameData.getText("194"), () =>
                {
                    this.sceneFader.FadeTo("Main");
                    if (NetWorkSend.Instance != null && !RangerNetwork.Connected)
                    {
                        GameObject NetManager = GameObject.FindGameObjectWithTag("NetManager");
                        if (NetManager != null)
                        {
                            Destroy(NetManager);
                        }
                    }
                }, () => { }, false);
            }
        }
    }
}
