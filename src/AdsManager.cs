/*
 * Bridges ad calls to native iOS functions and to Main's Android ad methods. InitSDK and LoadAds
 * call the natively linked functions only on iPhone; the C-named play and close methods forward to
 * Main's static methods, while the init and cache variants and every D-named method are empty.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// __Internal binds to functions linked into the iOS player; on other platforms the entry point
    /// cannot be resolved, so each call sits behind the platform check.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "adsSDKInit")]
    private static extern void adsSDKInit (); 

    [DllImport("__Internal", EntryPoint = "adsSDKLoad")]
    private static extern void adsSDKLoad();

    /// <summary>
    /// 程序开始时初始化广告SDK 
    /// </summary> 
    public static void InitSDK()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            adsSDKInit();
        }
    }

    /// <summary>
    /// 加载预缓存的广告
    /// </summary>
    public static void LoadAds()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            adsSDKLoad();
        }
    }

    /// <summary>
    /// 广告服务初始化
    /// </summary>
    public static void AdvertisingInitializationC()
    {
    }
    /// <summary>
    /// 插屏广告缓存
    /// </summary>
    public static void CachingAdvertisementCI()
    {
    }

    /// <summary>
    /// 激励视频广告缓存
    /// </summary>
    public static void CachingAdvertisementCS()
    {
    }

    /// <summary>
    /// 横屏广告拉起
    /// </summary>
    public static void PlayAdvertisementCB()
    {
        Main.OnBannerClick();
    }

    /// <summary>
    /// 插屏广告拉起
    /// </summary>
    public static void PlayAdvertisementCI()
    {
        // Creates a new interstitial on every call and shows it right away.
        Main.OnInterstitialClick();
    }

    /// <summary>
    /// 激励视频拉起
    /// </summary>
    public static void PlayAdvertisementCS()
    {
        // Shows the video stored in Main; throws if InitializeAdvertising or
        // OnVideoButtonCacheClick has not created it yet.
        Main.OnVideoButtonShowClick();
    }

    public static void ClosAdvertisementCF()
    {
        Main.OnBannerCloseClick();
    }
    public static void AdvertisingInitializationD()
    {
    }
    public static void CachingAdvertisementDI()
    {
    }
    public static void CachingAdvertisementDS()
    {
    }
    public static void PlayAdvertisementDB()
    {
    }
    public static void PlayAdvertisementDI()
    {
    }
    public static void PlayAdvertisementDS()
    {
    }
    public static void ClosAdvertisementDF()
    {
    }
}
