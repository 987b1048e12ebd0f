/*
 * Drives the Android ad SDK from static Unity entry points: InitializeAdvertising starts the SDK
 * and creates the video ad, and the other static methods create or show banner, interstitial and
 * video ads on demand. Each created ad is kept in a static field, so a later call, such as closing
 * the banner or showing the video, acts on whatever object an earlier call stored there.
 * OnAuInitListenerProxy carries the SDK's init result back into Unity as log lines.
 */
using UnityEngine;
using UnityEngine.UI;
using AdUnion;


public class Main : MonoBehaviour
{
    private const string APP_ID = "YOUR_APP_ID"; 
    private const string BANNER_POS_ID = "YOUR_BANNER_POS_ID";//banner广告的inputID
    private const string VIDEO_POS_ID = "YOUR_VIDEO_POS_ID";//视频广告的inputID
    private const string SPLASH_POS_ID = "YOUR_SPLASH_POS_ID";//开屏广告的inputID
    private const string INTERSTITIAL_POS_ID = "YOUR_INTERSTITIAL_POS_ID";//插屏广告的inputID

    private Button bannerButton;//banner广告按钮
    private Button bannerCloseButton;//banner广告关闭按钮
    private Button interstitialButton;//插屏广告按钮
    private Button splashButton;//splash广告按钮
    private Button videoAdButton;//视频广告按钮
    private Button videoAdButton2;//视频广告按钮(先预加载，后播放）
    private Button nativeAdButton;//原生模板广告按钮
    public Text tt;

    // 定义全局变量
    private static AdUnionContext adUnionContext;
    /// <summary>
    /// Holds only the latest banner; each OnBannerClick replaces it, so OnBannerCloseClick closes
    /// just the most recent one.
    /// </summary>
    private static AdUnionBanner banner;//创建banner广告
    private AndroidJavaObject interstitial;//创建插屏广告
    private static AdUnionInterstitial adUnionInterstitial;//创建插屏广告
    /// <summary>
    /// Set by InitializeAdvertising or OnVideoButtonCacheClick; until one of them runs it is null,
    /// and OnVideoButtonShowClick then throws NullReferenceException.
    /// </summary>
    private static AdUnionVideo adUnionVideo;//创建视频广告
    public static int aa = 55;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 初始化广告SDK并加载激励视频广告
    /// </summary>
    public static void InitializeAdvertising()
    {
        // OnSplashClick reads this context, so splash ads need this method to run first.
        adUnionContext = AdUnionContext.GetInstance();
        // The proxy object goes to the Java side so the SDK can report back through onSucceed or
        // onFailed.
        AdUnionSDK.Init(APP_ID, new OnAuInitListenerProxy());
        // Fills adUnionVideo in the same way as OnVideoButtonCacheClick, so OnVideoButtonShowClick
        // has an object to show.
        adUnionVideo = new AdUnionVideo(VIDEO_POS_ID);
    }

    /// <summary>
    /// 拉起横幅广告
    /// </summary>
    public static void OnBannerClick()
    {
        banner = new AdUnionBanner(BANNER_POS_ID);
        banner.loadBanner();
    }

    /// <summary>
    /// 关闭横幅广告
    /// </summary>
    public static void OnBannerCloseClick()
    {
        if(banner != null)
        banner.closeBanner();
    }

    /// <summary>
    /// 拉起插屏广告
    /// </summary>
    public  static void OnInterstitialClick()
    {
        adUnionInterstitial = new AdUnionInterstitial(INTERSTITIAL_POS_ID);
        if(adUnionInterstitial != null)
        adUnionInterstitial.show();
    }

    /// <summary>
    /// 拉起开屏广告
    /// </summary>
    void OnSplashClick()
    {       
        // The splash is built on the Android UI thread through the context; if adUnionContext is
        // still null this line throws.
        adUnionContext.RunOnUIThread(new AndroidJavaRunnable(() => {
            AdUnionSplash splash = new AdUnionSplash(SPLASH_POS_ID);     
        }));
    }

    /// <summary>
    /// 点击事件：加载视频广告
    /// </summary>
    public  static void OnVideoButtonCacheClick()
    {
        // Replaces any earlier video object, which is dropped without being shown.
        adUnionVideo = new AdUnionVideo(VIDEO_POS_ID);
    }

    /// <summary>
    /// 点击事件：展示视频广告
    /// </summary>
    public  static void OnVideoButtonShowClick()
    {
        adUnionVideo.show();
    }

    /// <summary>
    /// 拉起原生模板广告
    /// </summary>
    void OnNativeAdClick()
    {
        AdUnionNative adUnionNative = new AdUnionNative("3378");//具体查看联盟广告平台提供的参数 3378-模板广告  3379-垂直广告
    }
}


/// <summary>
/// 初始化SDK回调（OnAuInitListener）的代理对象OnAuInitListenerProxy：把Android的回调通知传递给Unity的OnAuInitListener
/// </summary>
namespace AdUnion
{
    public class OnAuInitListenerProxy : AndroidJavaProxy
    {
        /// <summary>
        /// The base constructor names the Java interface this proxy implements; Unity routes calls
        /// on that interface to the C# methods with matching names, so onSucceed and onFailed must
        /// keep those exact names and parameter lists.
        /// </summary>
        public OnAuInitListenerProxy() : base("com.mob4399.adunion.listener.OnAuInitListener")
        {
        }

        public void onSucceed()
        {
            Debug.Log("初始化成功");
        }

        public void onFailed(string msg)
        {
            Debug.Log("初始化失败，" + msg);
        }
    }
}
