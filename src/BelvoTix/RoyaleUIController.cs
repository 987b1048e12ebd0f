/*
 * Drives the in-match HUD for the royale mode. Start finds the controller object and then
 * refreshes the ping, survivor count, clock and minimap once a second. RoyaleController calls in
 * here to switch between the aircraft and landing buttons and to open the end-of-game panels.
 * Joystick input is turned into tank movement by playerControl. On pause, the master role is
 * handed to another player when one exists. On a resume after more than four seconds, the client
 * leaves the room and offers a return to the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CnControls;
using RangerNet;


namespace BelvoTix
{
    /// <summary>
    /// Holds a start and an end object for one route.
    /// </summary>
    public class AircfaftLine
    {
        public GameObject startPoint;
        public GameObject endPoint;
    }



    //空降登场
    public class RoyaleUIController : MonoBehaviourBase
    {
        public GameObject damageFlash;
        public SceneFader sceneFader;
        /// <summary>
        /// cb and rc are both read from the object named "Controller": cb as the base controller
        /// type for time, character and seat count, and rc for the royale-specific calls.
        /// </summary>
        private ControllerBase cb;

        public Text txtPing;
	


        public AudioClip bgmClip;


        public GameObject setPanel;
        //结束界面
        public GameObject gameEndPanel;

        public GameObject gameEndRankPanel;
        public GameObject gameEndDataPanel;

        public GameObject gameEndUICanvas;

        public Text txtLastPerson;
        public Text txtTime;

        public Text killCountText;
        public Text deadCountText;
        private RoyaleController rc;

        public Button btnParachute;


        public GameObject smallMap;
        public GameObject smallMapCircle;
        public GameObject smallPerfabs;

        public GameObject btnExpress;

        public GameObject safeCircleImagePerfab;
        public GameObject bombCircleImagePerfab;
        public SimpleJoystick sj;

        public GameObject tips;

        /// <summary>
        /// Set from the last pause notification.
        /// </summary>
        private bool isPaused = false;
        /// <summary>
        /// Real time at the last pause; 0 means no pause has happened yet.
        /// </summary>
        private float cacheTime = 0;
        void Start()
        {
            tips.gameObject.SetActive(true);
            // Whether the joystick snaps to the finger comes from Rocker().
            sj.GetComponent<SimpleJoystick>().SnapsToFinger = Rocker();
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            rc = GameObject.Find("Controller").GetComponent<RoyaleController>();
            txtPing.text = string.Empty;

            // Ping is only polled when the game is online.
            if (!RangerNetwork.OffLine)
            {
                InvokeRepeating("getPing", 0f, 1.0F);
            }
            playBackGroundMusic(bgmClip);
           
            // The survivor count, clock and minimap refresh once per second from the first frame
            // on.
            InvokeRepeating("ShowRemainPerson", 0f, 1.0F);
            InvokeRepeating("ShowLastTime", 0f, 1.0F);
            InvokeRepeating("RenderSmallMap", 0f, 1.0F);

            // Offline, any object tagged NetManager is removed.
            if (RangerNetwork.OffLine)
            {
                GameObject netManager = GameObject.FindGameObjectWithTag("NetManager");
                if (netManager != null)
                {
                    Destroy(netManager);
                }
            }

        }

        void getPing()
        {
            txtPing.text = string.Format("Ping:{0}", RangerNetwork.GetPing());
        }

        //显示空降UI
        public void ShowAircraftUI()
        {
            btnParachute.gameObject.SetActive(true);
            btnExpress.SetActive(false);
        }
        //显示地面UI
        public void ShowLandUI()
        {
            btnParachute.gameObject.SetActive(false);
            btnExpress.SetActive(true);
        }

        void ShowLastTime()
        {
            // Formats timeCache as minutes:seconds; 125 shows as "2:05".
            txtTime.text = ((cb.timeCache / 60)).ToString() + ":"  + (cb.timeCache % 60).ToString("d2");
        }

        void ShowRemainPerson()
        {
            // The count and the seat total are filled into the text template with id "154".
            int count = rc.GetPlayerAndAICount();
            txtLastPerson.text = string.Format(GameData.getText("154"),count, cb.maxPlayerCount);
        }

        void Update()
        {
            // On Android, the back key (Escape) opens the settings panel.
            if (Application.platform == RuntimePlatform.Android)
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    setPanel.GetComponent<UIPanelBase>().Show(true);
                }
        }

        /// <summary>
        /// Does nothing until the base controller has a character.
        /// </summary>
        public void playerControl()
        {
            if (cb.character)
            {
                // The joystick's horizontal and vertical axes become the x and y of the move
                // vector.
                Vector3 JoyMove = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"));
                Tank t = cb.character.GetComponent<Tank>();

                // Inputs with a squared length of 0.001 or less count as released.
                if (JoyMove.sqrMagnitude > 0.001)
                {
                    t.SenstiveMove(JoyMove);
                    t.movementImage.gameObject.SetActive(true);
                    // The direction image stretches with joystick deflection: full right (1, 0)
                    // gives x scale 1.5, and a diagonal (1, 1) gives 2.0.
                    t.movementImage.transform.localScale = new Vector2(1 + JoyMove.sqrMagnitude / 2.0f, 1);
                }
                else 
								{
									// Releasing the stick hides the direction image and stops the
									// tank's movement sound.
									t.movementImage.gameObject.SetActive(false);
									if (t != null && t.audioSource != null)
									{
											AudioSource moveAudio = t.audioSource;
											moveAudio.Stop();
									}
								}
            }
        }

        /// <summary>
        /// Hides the in-match HUD object and shows the end-of-game canvas with its data panel.
        /// </summary>
        public void ShowGameEndDataPanel()
        {
            this.gameObject.SetActive(false);
            gameEndUICanvas.SetActive(true);
            gameEndDataPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }
        //点击空降
        public void ParachuteClick()
        {
            // Creates the player's tank through the controller, then swaps in the landing buttons.
            rc.Parachute();
            ShowLandUI();

        }
        //点击设置
        public void ShowSetPanel()
        {
            setPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
        }


        //显示地图
        public void RenderSmallMap()
        {
            // Rebuilds all markers on every call: both containers are cleared and the markers are
            // recreated from current positions. The markers are the safe circle, the bomb circle,
            // and either the local tank or, before landing, the aircraft.
            smallMap.RemoveAllChildren();
            smallMapCircle.RemoveAllChildren();
            var sp = GameObject.FindGameObjectWithTag("SafePlace");

            if (sp != null)
            {
                SafePlace safePlace = sp.GetComponent<SafePlace>();
                // Half of 95% of the map image's size is the scale target. Example: a 200×200
                // image gives 95; with mapSize.x 300, a circle at x = 75 is placed 95 × 75 / 150 =
                // 47.5 from the anchor.
                Vector2 mapCenter = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95F / 2;

                GameObject circle = GameObject.Instantiate(safeCircleImagePerfab, smallMap.transform);

                circle.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapCenter.x * sp.transform.localPosition.x / (rc.mapSize.x / 2), mapCenter.y * sp.transform.localPosition.z / (rc.mapSize.y / 2));

                // The marker diameter uses the same scale: a radius of 120 on that map becomes 190
                // × 120 / 150 = 152 units wide.
                circle.GetComponent<RectTransform>().sizeDelta = new Vector2(mapCenter.x * 2 * safePlace.r / (rc.mapSize.x / 2), mapCenter.y * 2 * safePlace.r / (rc.mapSize.y / 2));
            }

            // The bomb circle is drawn the same way, but into smallMapCircle instead of smallMap.
            var bombp = GameObject.FindGameObjectWithTag("BombPlace");
            if (bombp != null)
            {
                BombPlace b = bombp.GetComponent<BombPlace>();
                Vector2 mapCenter = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95F / 2;
                GameObject ss = GameObject.Instantiate(bombCircleImagePerfab, smallMapCircle.transform);
                ss.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapCenter.x * bombp.transform.localPosition.x / (rc.mapSize.x / 2), mapCenter.y * bombp.transform.localPosition.z / (rc.mapSize.y / 2));

                ss.GetComponent<RectTransform>().sizeDelta = new Vector2(mapCenter.x * 2 * b.r / (rc.mapSize.x / 2), mapCenter.y * 2 * b.r / (rc.mapSize.y / 2));
            }

            //如果是地面画角色
            GameObject character = Tank.LocalPlayerInstance;
            // The local tank is marked once it exists; before landing, the aircraft's position is
            // marked instead.
            if (character != null)
            {
                Vector2 mapCenter = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95F / 2;
                GameObject obj = GameObject.Instantiate(smallPerfabs, smallMap.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapCenter.x * character.transform.localPosition.x / (rc.mapSize.x / 2), mapCenter.y * character.transform.localPosition.z / (rc.mapSize.y / 2));
            }
            else
            {
                GameObject aircraft = GameObject.FindGameObjectWithTag("Aircraft");
                //画空危机
                if (aircraft != null)
                {
                    Vector2 mapCenter = smallMap.GetComponent<RectTransform>().sizeDelta * 0.95F / 2;
                    GameObject obj = GameObject.Instantiate(smallPerfabs, smallMap.transform);
                    obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(mapCenter.x * aircraft.transform.localPosition.x / (rc.mapSize.x / 2), mapCenter.y * aircraft.transform.localPosition.z / (rc.mapSize.y / 2));
                }
            }

        }




        //外网并且当前状态是主机！
        void OnApplicationPause(bool pauseStatus)
        {
            // Runs when the app is paused or resumed.
            isPaused = pauseStatus;

            if (isPaused)
            {
                // The master role is only handed off when another player is in the room to take
                // it.
                if (RangerNetwork.room != null && RangerNetwork.room.PlayerCount > 1 && RangerNetwork.IsMasterClient)
                    RangerNetwork.SwitchMaster();

                cacheTime = Time.realtimeSinceStartup;

            }
            else
            {
                // A resume after more than 4 seconds of real time leaves the room and asks the
                // player to confirm a return.
                if (cacheTime > 0 && Time.realtimeSinceStartup - cacheTime > 4.0f)
                {
                    if (RangerNetwork.room != null)
                    {
                        RangerNetwork.LeaveRoom();
                    }

                    // Confirming fades to the Main scene and, when the client is no longer
                    // connected, removes the NetManager object. The cancel handler does nothing.
                    TipsUtils.ShowConifrmPanel(GameData.getText("194"), () =>
                                               {
                        sceneFader.FadeTo("Main");
                        if (NetWorkSend.Instance != null && !RangerNetwork.Connected)
                        {
                            GameObject netManager = GameObject.FindGameObjectWithTag("NetManager");
                            if (netManager != null)
                            {
                                Destroy(netManager);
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
