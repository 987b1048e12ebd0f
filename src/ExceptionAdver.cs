/*
 * Implements the ad interface by calling static methods on Android Java classes: banner load and
 * close share one class, while interstitial and reward video each use their own. Only the three
 * play methods and banner close do anything; cache, init and the other close methods are empty.
 */
using UnityEngine;

public class ExceptionAdver : AdvertisementInterface
{
    public void CacheAdvertisementBanner()
    {
        
    }
    public void CacheAdvertisementInter()
    {
        
    }

    public void CacheAdvertisementVideo()
    {
        
    }

    public void ClosAdvertisementBanner()
    {
        // A new AndroidJavaClass wrapper is created on every call; the Java class must exist in
        // the Android build, or the call throws.
        AndroidJavaClass activity = new AndroidJavaClass("com.advertisement.quick.quickthirdpartyadvertising.ThirdBannerActivity");
        activity.CallStatic("closBanner");
    }

    public void ClosAdvertisementInter()
    {

    }

    public void ClosAdvertisementVideo()
    {
        
    }

    public void InitAdvertisement()
    {
        
    }
    public void InitAdvertisementBanner()
    {
        
    }

    public void InitAdvertisementInter()
    {
        
    }

    public void InitAdvertisementVideo()
    {
       
    }

    public void PlayAdvertisementBanner()
    {
        AndroidJavaClass activity = new AndroidJavaClass("com.advertisement.quick.quickthirdpartyadvertising.ThirdBannerActivity");
        activity.CallStatic("loadBannerAd");
    }

    public void PlayAdvertisementInter()
    {
        AndroidJavaClass activity = new AndroidJavaClass("com.advertisement.quick.quickthirdpartyadvertising.ThirdInteractionActivity");
        activity.CallStatic("loadInteractionAd");
    }

    public void PlayAdvertisementVideo()
    {
        AndroidJavaClass activity = new AndroidJavaClass("com.advertisement.quick.quickthirdpartyadvertising.ThirdRewardVideoActivity");
        activity.CallStatic("loadAd");
    }
}
