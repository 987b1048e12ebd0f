// Stand-in for the Android activity com.zalnevia.jdzj.dorteren.MainActivity (channel login and pay) answering PaymentCallback.
using UnityEngine;
using com.unity3d.player;

namespace com.zalnevia.jdzj.dorteren
{
    public class MainActivity
    {
        // Test switch: set only by a test's own code to make paymentGem answer success.
        public static bool PaySucceeds;

        public static void lodingGame()
        {
            UnityPlayer.UnitySendMessage(UnityTarget.Of("PaymentCallback"), "PaymentCallbackAcceptance", "登陆成功|" + SystemInfo.deviceUniqueIdentifier);
        }

        public static void paymentGem(string price, string name, string order)
        {
            UnityPlayer.UnitySendMessage(UnityTarget.Of("PaymentCallback"), "PaymentCallbackAcceptance", (PaySucceeds ? "支付成功|" : "支付失败|") + order);
        }
    }
}
