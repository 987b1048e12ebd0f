// Stand-in for the AdUnion Unity wrappers (context, banner, interstitial, video, splash, native ads); no ad network here.
using UnityEngine;

namespace AdUnion
{
    public class AdUnionContext
    {
        static AdUnionContext instance;

        public static AdUnionContext GetInstance()
        {
            if (instance == null) instance = new AdUnionContext();
            return instance;
        }

        // There is no Android activity here.
        public AndroidJavaObject GetActivity()
        {
            return null;
        }

        public void RunOnUIThread(AndroidJavaRunnable runnable)
        {
            Engine.Post(() => runnable());
        }
    }

    public class AdUnionBanner
    {
        readonly string posId;
        bool shown;

        public AdUnionBanner(string posId)
        {
            this.posId = posId;
        }

        public void loadBanner()
        {
            shown = true;
            Debug.Log("AdUnion banner shown " + posId);
        }

        public void closeBanner()
        {
            if (shown) Debug.Log("AdUnion banner closed " + posId);
            shown = false;
        }
    }

    public class AdUnionInterstitial
    {
        readonly string posId;

        public AdUnionInterstitial(string posId)
        {
            this.posId = posId;
        }

        public void show()
        {
            Debug.Log("AdUnion interstitial shown " + posId);
        }
    }

    public class AdUnionVideo
    {
        readonly string posId;

        public AdUnionVideo(string posId)
        {
            this.posId = posId;
        }

        public void show()
        {
            Debug.Log("AdUnion video shown " + posId);
        }
    }

    public class AdUnionSplash
    {
        public AdUnionSplash(string posId)
        {
            Debug.Log("AdUnion splash shown " + posId);
        }
    }

    public class AdUnionNative
    {
        public AdUnionNative(string posId)
        {
            Debug.Log("AdUnion native ad shown " + posId);
        }
    }
}
