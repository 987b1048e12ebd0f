// Stand-in for the Android third-party ad activities (banner, interstitial, rewarded video) that report to AdsMain.AcceptanceMessage.
using com.unity3d.player;

namespace com.advertisement.quick.quickthirdpartyadvertising
{
    static class Ads
    {
        public static void Report(params string[] messages)
        {
            string target = UnityTarget.Of("AdsMain");
            foreach (string m in messages) UnityPlayer.UnitySendMessage(target, "AcceptanceMessage", m);
        }
    }

    public class ThirdBannerActivity
    {
        static bool shown;

        public static void loadBannerAd()
        {
            shown = true;
            Ads.Report("展示横幅");
        }

        public static void closBanner()
        {
            if (!shown) return;
            shown = false;
            Ads.Report("关闭广告+横幅");
        }
    }

    public class ThirdInteractionActivity
    {
        public static void loadInteractionAd()
        {
            Ads.Report("关闭广告+插屏", "缓存广告成功+插屏");
        }
    }

    public class ThirdRewardVideoActivity
    {
        // The video is watched to the end, then closed, and the next one is cached.
        public static void loadAd()
        {
            Ads.Report("完成广告", "关闭广告+视频", "缓存广告成功+视频");
        }
    }
}
