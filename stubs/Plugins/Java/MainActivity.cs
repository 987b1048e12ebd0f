// Stand-in for the Android activity com.zalnevia.jdzj.dorteren.MainActivity (channel login and pay) answering PaymentCallback.
using UnityEngine;
using com.unity3d.player;

namespace com.zalnevia.jdzj.dorteren
{
    public class MainActivity
    {
        public static void lodingGame()
        {
            UnityPlayer.UnitySendMessage(UnityTarget.Of("PaymentCallback"), "PaymentCallbackAcceptance", "登陆成功|" + SystemInfo.deviceUniqueIdentifier);
        }

        public static void paymentGem(string price, string name, string order)
        {
            UnityPlayer.UnitySendMessage(UnityTarget.Of("PaymentCallback"), "PaymentCallbackAcceptance", "支付失败|" + order);
        }
    }
}
