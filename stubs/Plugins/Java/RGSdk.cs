// Stand-in for the Android chat-app bridge com.belvotix.tankbattle2.RGSdk (login and share), answering RGSdkManager by UnitySendMessage.
using UnityEngine;
using com.unity3d.player;

namespace com.belvotix.tankbattle2
{
    /// <summary>
    /// The chat app "installed" here signs in this device: wxLogin answers onGetWXCodeTest (the
    /// only RGSdkManager callback that logs in with one string), whose server login is keyed by
    /// the device id. Shares answer onShareOk.
    /// </summary>
    public class RGSdk
    {
        readonly string goName;

        RGSdk(string goName)
        {
            this.goName = goName;
        }

        public static RGSdk GetInstance(string goName)
        {
            return new RGSdk(goName);
        }

        public void SdkTest(string message)
        {
            Debug.Log("RGSdk SdkTest " + message);
        }

        public bool IsWechatInstalled()
        {
            return true;
        }

        public void wxLogin()
        {
            UnityPlayer.UnitySendMessage(goName, "onGetWXCodeTest", SystemInfo.deviceUniqueIdentifier);
        }

        public void ShareText(int scene, string text)
        {
            Debug.Log("RGSdk ShareText " + scene + " " + text);
            UnityPlayer.UnitySendMessage(goName, "onShareOk", "");
        }

        public void ShareImage(int scene, byte[] image)
        {
            Debug.Log("RGSdk ShareImage " + scene + " " + image.Length + " bytes");
            UnityPlayer.UnitySendMessage(goName, "onShareOk", "");
        }
    }
}
