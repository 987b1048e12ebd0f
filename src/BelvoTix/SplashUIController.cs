/*
 * Runs the splash scene: it picks between a WX binding prompt and the normal login flow, checks
 * the game version in the background and sends the player into the game. Start chooses the branch
 * and sets which callback sdkManager.onLoginOK will call. It may also start ComparisonGameVersion
 * on a worker thread through BeginInvoke. That thread fills gameVersion and redirectURL and then
 * raises the volatile isVersionDone flag, which Update polls on the main thread to show an update
 * or retry prompt. Login callbacks, guest login and name entry all finish in StartGame, which
 * saves the user record and fades to the next scene.
 */
using GemTD_API.Communication.Response;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 开始界面控制器
    /// </summary>
    public class SplashUIController : MonoBehaviourBase
    {
        /// <summary>
        /// Used only to run ComparisonGameVersion through BeginInvoke, so the blocking version
        /// request does not stall the frame loop.
        /// </summary>
        public delegate void AsyncEventHandler();//定义异步执行任务

        const string PrivacyPolicyEnglish = "https://privacy.game.example/policy";
        const string PrivacyPolicyChinese = "https://privacy.game.example/policy";

        /// <summary>
        /// Host name that GetServerIp resolves at startup; the resulting address is stored in
        /// GlobalManager.serverIP.
        /// </summary>
        public static string SERVER_HOST = "tankserverip.game.example";

        /// <summary>
        /// Written by ComparisonGameVersion on the worker thread and read by Update; an empty value
        /// makes Update show the retry prompt instead of comparing versions.
        /// </summary>
        string gameVersion = string.Empty;
        string redirectURL = string.Empty;

        public RGSdkManager sdkManager = null;
        public AudioClip bgmClip = null; //游戏背景音乐
        public GameObject soundSprite = null;
        public GameObject musicSprite = null;

        public GameObject flagPanel = null;

        public GameObject logoImage = null;

        public Button btnFlag = null;

        public GameObject loginPanel = null;
        public GameObject setNamePanel = null;
        public GameObject startPanel = null;
        public GameObject wechatBindPanel = null;

        public SceneFader sceneFader = null;
        public InputField inputField = null;
        public Button btnStart = null;
        public Toggle toglePrivacy = null;
        public Button btnPrivacy = null;
        public Text nameText = null;

        public Text txtTip = null;
        public Text txtTip2 = null;

        public Button wechatLoginButton = null;//微信登录按钮

        [SerializeField]
        protected AudioMixer m_AudioMixer;              // AudioMixer，用于更改背景音乐音量
        [SerializeField]
        protected string m_MusicVolume = "MusicVolume"; // 获取音乐音量
        [SerializeField]
        protected string m_SfxVolume = "SFXVolume";     // 获取SFX音量
        [SerializeField]
        protected string m_MasterVolume = "MasterVolume";
        /// <summary>
        /// Handoff flag between the background version check and Update; Update clears it after
        /// handling one result, so each check produces exactly one prompt or one dismissal.
        /// </summary>
        private volatile bool isVersionDone = false;

        //--------------------进度加载条
        public GameObject loadingPanel = null;
        public EventHandle currEvent;

        protected virtual void Start()
        {
            //给Bugly平台初始化传入APP_name_ID
            BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
            //Bugly开启错误信息上报功能，还有个方法接受一个Boolean值，是在SDK出于调试目的打印日志时是否也将日志上传，默认是打印日志上传的
            BuglyAgent.EnableExceptionHandler();

            // Binding mode shows only the bind panel and routes SDK login results to onWxBindOk;
            // the audio, profile and version setup below are skipped in this mode.
            if (GlobalManager.isBindingWechat)
            {
                //绑定微信
                Debug.Log("绑定微信");
                wechatBindPanel.SetActive(true);
                sdkManager.onLoginOK = onWxBindOk;
            }
            else
            {
                // The sound and music objects are created only when no object with that tag exists
                // yet, so returning to this scene does not stack duplicate audio players.
                GameObject soundObj = GameObject.FindGameObjectWithTag("Sound");
                if (soundObj == null)
                {
                    Instantiate(soundSprite);
                }

                GameObject musicObj = GameObject.FindGameObjectWithTag("Music");
                if (musicObj == null)
                {
                    Instantiate(musicSprite);
                }
                GlobalManager.language = Language.ChineseSimplified;

                UserData user = GlobalManager.getUserData();
                // A stored user skips the login panel and goes to the start panel with the saved
                // name; a guest record sets isWechatInstalled to true, and every other case sets
                // it to false.
                if (user != null)
                {
                    GameData.initUserData();
                    nameText.text = user.Name;
                    startPanel.SetActive(true);

                    if (user.IsGuest)
                    {
                        GlobalManager.isWechatInstalled = true;
                    }
                    else
                    {
                        GlobalManager.isWechatInstalled = false;
                    }
                }
                else
                {
                    GlobalManager.isWechatInstalled = false;
                    loginPanel.SetActive(true);
                }

                playBackGroundMusic(bgmClip);
                InitAudio();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                toglePrivacy.transform.Find("Label").GetComponent<Text>().text = GameData.getText("90");
                btnPrivacy.transform.Find("Text").GetComponent<Text>().text = GameData.getText("91");

                txtTip.text = GameData.getText("168");
                txtTip2.text = GameData.getText("168");

                //加载显示
                if (!GlobalManager.isVerGameVersion)
                {
                    //将版本检查放入异步环节
                    //比较资源文件的版本
                    loadingPanel.SetActive(true);
                    AsyncEventHandler asyncEventHandler = new AsyncEventHandler(ComparisonGameVersion);
                    asyncEventHandler.BeginInvoke(null, null);
                }
                // Normal mode routes SDK login results to onWxLoginOk, which either starts the
                // game or asks for a name.
                sdkManager.onLoginOK = onWxLoginOk;
            }
            // Both branches resolve the server address and start ads initialization after the
            // branch-specific setup.
            GetServerIp();
            StartCoroutine(InitAndLoadAds());
        }

        /// <summary>
        /// 初始化ADS
        /// </summary>
        /// <returns></returns>
        IEnumerator InitAndLoadAds()
        {
            // Initializes the ads SDK, then yields once, so the coroutine ends on the next frame.
            AdsManager.InitSDK();
            yield return true;
        }

        /// <summary>
        /// Takes the first address the DNS lookup returns. Any lookup failure is swallowed, which
        /// leaves GlobalManager.serverIP as it was.
        /// </summary>
        private void GetServerIp()
        {
            try
            {
                //hostname 为域名 例如 "www.baidu.com"
                IPHostEntry hostInfo = System.Net.Dns.GetHostEntry(SERVER_HOST);
                IPAddress ipv4 = hostInfo.AddressList[0];
                GlobalManager.serverIP = ipv4.ToString();
            }
            catch (Exception)
            {

            }

        }

        #region 初始化音乐和声音
        /// <summary>
        /// Applies the saved music and sound switches to the mixer's exposed parameters, in
        /// decibels. 0 means off and becomes -80, the mixer's floor. Any other value gives 0 dB for
        /// music and -2 dB for effects. With no saved user the mixer is left untouched.
        /// </summary>
        public void InitAudio()
        {
            UserData user = GlobalManager.getUserData();
            if (user == null)
            {
                return;
            }
            if (user.IsMusic == 0)
            {
                m_AudioMixer.SetFloat(m_MusicVolume, -80);
            }
            else
            {
                m_AudioMixer.SetFloat(m_MusicVolume, 0);
            }

            if (user.IsSound == 0)
            {
                m_AudioMixer.SetFloat(m_SfxVolume, -80);
            }
            else
            {
                m_AudioMixer.SetFloat(m_SfxVolume, -2);
            }
        }
        #endregion

        #region 资源文件 版本检查

        /// <summary>
        /// 比较游戏版本
        /// </summary>
        void ComparisonGameVersion()
        {//通常情况：客户端的前三位游戏版本号与大厅的游戏版本前三位版本号一致。如 2.1 == 2.15.52 
            // Runs on a worker thread, so it touches only fields and GlobalManager values. Setting
            // isVersionDone at the end, even after an exception, makes sure Update always reacts,
            // either with a comparison or with the retry prompt.
            try
            {
                VersionResponse response = ApiManager.GetGameVersion(GlobalManager.releasePlatform);
                // When the response reports failure, gameVersion and redirectURL stay empty, and
                // Update then shows the retry prompt.
                if (response.Result)
                {
                    this.gameVersion = response.GameVersion;
                    this.redirectURL = response.RedirectURL;
                    GlobalManager.serverDateStr = response.ServerDate;
                    GlobalManager.SHOW_AD_ADVERTISEMENTS = response.AdvertisingPlatform;
                }
            }
            catch (Exception ex)
            {
                print(ex.Message);
            }

            this.isVersionDone = true;
        }



        protected virtual void Update()
        {
            if (isVersionDone)
            {
                // All three values must be present before comparing. If any is empty, the check
                // failed, and the prompt's confirm action reloads the Splash scene to try again.
                if (!string.IsNullOrEmpty(gameVersion) && !string.IsNullOrEmpty(redirectURL) && !string.IsNullOrEmpty(GlobalManager.serverDateStr))
                {
                    // Versions are compared by removing the dots and parsing the digits as
                    // integers. For example, local "1.2.3" becomes 123 and server "1.2.4" becomes
                    // 124; since 123 < 124, the update prompt is shown.
                    Int32 sourceInt = Convert.ToInt32(GlobalManager.gameVersion.Replace(".", string.Empty));
                    Int32 newVerInt = Convert.ToInt32(gameVersion.Replace(".", string.Empty));
                    if (sourceInt < newVerInt)
                    {
                        // Confirming opens the redirect page, clears the fetched values and reruns
                        // the check on the main thread after one second. That rerun sets
                        // isVersionDone again, so the prompt keeps coming back while the local
                        // version stays lower, and the loading panel stays up.
                        ConfirmHandleDelegate handle1 = delegate
                        {
                            Application.OpenURL(redirectURL);
                            gameVersion = String.Empty;
                            redirectURL = String.Empty;
                            Invoke("ComparisonGameVersion", 1);
                        };
                        ConfirmHandleDelegate handle2 = delegate { };
                        ShowConifrmPanel(GameData.getText("166"), handle1, handle2, false);
                    }
                    else
                    {
                        loadingPanel.SetActive(false);
                        GlobalManager.isVerGameVersion = true;
                    }
                }
                else
                {
                    ConfirmHandleDelegate handle1 = delegate
                    {
                        GlobalManager.loadScene("Splash");
                    };
                    ConfirmHandleDelegate handle2 = delegate { };
                    ShowConifrmPanel(GameData.getText("167"), handle1, handle2, false);
                }
                // Cleared here so that each completed check is handled only once.
                isVersionDone = false;
            }
        }
        #endregion

        #region 登录回调
        /// <summary>
        /// On an account that already has a name, the game starts at once. Otherwise the name panel
        /// opens, prefilled with a random name plus a six-digit number from 100000 to 999999,
        /// because Range's upper bound is exclusive for ints.
        /// </summary>
        public void onWxLoginOk(UserData user)
        {
            GameData.initUserData(user);
            loadingPanel.SetActive(false);
            if (!string.IsNullOrEmpty(user.Name))
            {
                StartGame();
            }
            else
            {
                loginPanel.SetActive(false);
                setNamePanel.SetActive(true);
                int seed = UnityEngine.Random.Range(100000, 1000000);
                inputField.text = NameUtils.getRandomName("China") + seed;
            }
        }
        #region 绑定回调
        /// <summary>
        /// Copies only the token and WX nickname from the SDK result into the stored user record
        /// and saves it. It then offers the nickname as the default name on the name panel.
        /// </summary>
        public void onWxBindOk(UserData user)
        {
            loadingPanel.SetActive(false);
            UserData userData = GlobalManager.getUserData();
            userData.Token = user.Token;
            userData.WxNickName = user.WxNickName;
            GlobalManager.saveUserData(userData);

            loginPanel.SetActive(false);
            setNamePanel.SetActive(true);
            inputField.text = user.WxNickName;
        }
        #endregion

        /// <summary>
        /// The order matters: the local word check runs before the server call, and a server
        /// rejection stops the flow before the local record is changed. On success the user is
        /// marked as not a guest, a role is created and StartGame saves the record.
        /// </summary>
        public void onSetNameOk()
        {
            string name = inputField.text.Trim();
            if (IsHaveSensitiveLyrics(name))
            {
                ShowTips(GameData.getText("170"));
                return;
            }

            ResponseBase response = ApiManager.SaveNickName(name);
            if (!response.Result)
            {
                ShowTips("昵称已存在");
                return;
            }

            UserData user = GlobalManager.getUserData();
            user.Name = name;
            user.IsGuest = false;
            currEvent.CreatRole(user.OpenId.ToString(), user.Name);
            StartGame();
        }
        #endregion

        #region 测试 分享截图
        /// <summary>
        /// Guest login requires the privacy toggle to be on; if it is off, the player sees a tip
        /// and gets false back.
        /// </summary>
        private bool checkTogglePrivacy()
        {
            if (!toglePrivacy.isOn)
            {
                ShowTips(GameData.getText("92"));
                return false;
            }
            return true;
        }

        public void Test1()
        {
            sdkManager.WXShareText("《绝地装甲》是一款界面简洁、上手容易的坦克射击轻竞技游戏。", WXScene.WXSceneSession);
        }

        public void Test2()
        {
            sdkManager.WXShareText("《绝地装甲》是一款界面简洁、上手容易的坦克射击轻竞技游戏。", WXScene.WXSceneTimeline);
        }

        public void Test3()
        {
            StartCoroutine(TakeScreenshot());
        }

        /// <summary>
        /// Waiting for end of frame makes sure the frame is fully rendered before ReadPixels copies
        /// the whole screen. Apply uploads the pixels, and the texture is destroyed once it has
        /// been handed to the share call.
        /// </summary>
        IEnumerator TakeScreenshot()
        {
            yield return new WaitForEndOfFrame();
            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            tex.Apply();
            sdkManager.WXShareImage(tex, WXScene.WXSceneTimeline);
            Destroy(tex);
        }
        #endregion

        #region 游戏开始
        /// <summary>
        /// Tags crash reports with the user name and stamps the device id on the record. A missing
        /// CheckinTime is set to yesterday in yyyyMMdd form. A user whose MainGuided is 0 is sent
        /// to the Loading scene, with Training as the scene to load next and training mode set, and
        /// MainGuided then becomes 1, so this happens only once. Everyone else goes to Main. The
        /// record is saved in both cases.
        /// </summary>
        public void StartGame()
        {
            UserData user = GlobalManager.getUserData();
            BuglyAgent.SetUserId(user.Name);
            user.DeviceID = SystemInfo.deviceUniqueIdentifier;
            if (string.IsNullOrEmpty(user.CheckinTime))
            {
                user.CheckinTime = DateTime.Now.AddDays(-1d).ToString("yyyyMMdd");
            }
            if (user.MainGuided == 0)
            {
                GlobalManager.loadingSceneName = "Training";
                sceneFader.FadeTo("Loading");
                GlobalManager.modeCategory = ModeCategory.Training;
                user.MainGuided = 1;
            }
            else
            {
                sceneFader.FadeTo("Main");
            }
            GlobalManager.saveUserData(user);
            playSoundEffect("sound-ui-opera");
        }

        #region 游客模式
        /// <summary>
        /// The flag and the click sound are set before the privacy check, so they happen even when
        /// the login is refused. Confirming creates a fresh guest record with the fixed prefix plus
        /// a new id as its name, saves it and starts the game.
        /// </summary>
        public void onGuestLogin()
        {
            GlobalManager.isWechatInstalled = true;
            playSoundEffect("sound-ui-opera");
            if (!checkTogglePrivacy())
            {
                return;
            }
            ShowConifrmPanel("使用游客登录？使用游客登录，无法修改昵称。", delegate
                {
                    GameData.initUserData();
                    UserData user = GlobalManager.getUserData();
                    user.Name = "游客" + new RGRandom().NewId();
                    user.IsGuest = true;
                    user.IsInited = true;
                    GlobalManager.saveUserData(user);
                    StartGame();
                }, delegate { }, true);
        }
        #endregion

        #region 微信登录
        /// <summary>
        /// The loading panel stays visible until the login callback set in Start hides it.
        /// </summary>
        public void onWxLogin()
        {
            loadingPanel.SetActive(true);
            sdkManager.WXLogin();
        }
        #endregion

        #region 微信绑定
        /// <summary>
        /// In binding mode Start set onWxBindOk as the SDK login callback, and that callback hides
        /// the loading panel shown here.
        /// </summary>
        public void onWechatBindClicked()
        {
            loadingPanel.SetActive(true);
            wechatBindPanel.SetActive(false);
            currEvent.Longin();
        }
        #endregion

        #region 取消微信绑定
        /// <summary>
        /// Leaves binding mode without changing the stored user.
        /// </summary>
        public void cancelWechatBind()
        {
            sceneFader.FadeTo("Main");
        }
        #endregion

        /// <summary>
        /// After confirmation, the stored user data is reset and the Splash scene reloads, which
        /// shows the login panel because no user is saved.
        /// </summary>
        public void onLogout()
        {
            ShowConifrmPanel("确定退出登录?", delegate
                {
                    GameData.resetUserData();
                    sceneFader.FadeTo("Splash");
                }, delegate { }, true);
        }
        #endregion

        #region 修改昵称
        /// <summary>
        /// Replaces the input with a new random name plus a six-digit number, using the same scheme
        /// as onWxLoginOk.
        /// </summary>
        public void ChangeName()
        {
            int seed = UnityEngine.Random.Range(100000, 1000000);
            inputField.text = NameUtils.getRandomName("China") + seed;
            playSoundEffect("sound-ui-opera");
        }
        #endregion

        #region 显示国旗选项
        public void ShowFlagPanel()
        {
            flagPanel.GetComponent<UIPanelBase>().Show(true);
            playSoundEffect("sound-ui-opera");
        }
        #endregion

        #region 用户条款界面
        /// <summary>
        /// Chooses the policy page by the current language: either Chinese variant gets the Chinese
        /// link, and every other language gets the English one.
        /// </summary>
        public void PrivacyPolicyClick()
        {
            if (GlobalManager.language == Language.ChineseSimplified || GlobalManager.language == Language.ChineseTraditional)
            {
                Application.OpenURL(PrivacyPolicyChinese);
            }
            else
            {
                Application.OpenURL(PrivacyPolicyEnglish);
            }
        }
        #endregion

        #region
        //判断姓名是否包含敏感词
        public bool IsHaveSensitiveLyrics(string inputName)
        {
            // The name is rejected if any entry in lists WORDS_1 to WORDS_13 appears anywhere in
            // it, using case-sensitive substring matching, and the method returns on the first
            // hit. Empty entries are skipped because Contains of an empty string is true for every
            // name.
            foreach (string word in SensitiveUtils.WORDS_1)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_2)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_3)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_4)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_5)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_6)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_7)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_8)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_9)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_10)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_11)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_12)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }

            foreach (string word in SensitiveUtils.WORDS_13)
            {
                if (!String.IsNullOrEmpty(word))
                {
                    if (inputName.Contains(word))
                    {
                        return true;
                    }
                }
            }
            // No list produced a match, so the name is allowed.
            return false;

        }
        #endregion
    }
}
