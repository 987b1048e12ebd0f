// Stand-in for the QuickSDK channel SDK (login, role report, pay, exit) with this device as the channel account.
using UnityEngine;

namespace quicksdk
{
    /// <summary>
    /// Channel SDK: answers the listener on the main thread next frame. Login gives this device's
    /// uid; pay answers failed (unpaid) unless a test sets PaySucceeds.
    /// </summary>
    public class QuickSDK
    {
        // Test switch: set only by a test's own code to make pay answer success.
        public static bool PaySucceeds;

        static QuickSDK instance;
        QuickSDKListener listener;

        public static QuickSDK getInstance()
        {
            if (instance == null) instance = new QuickSDK();
            return instance;
        }

        public void setListener(QuickSDKListener l)
        {
            listener = l;
            Engine.Post(() => { if (listener != null) listener.onInitSuccess(); });
        }

        public string getConfigValue(string key)
        {
            return key == "ChannelName" ? "Local" : string.Empty;
        }

        public void login()
        {
            UserInfo user = new UserInfo { uid = SystemInfo.deviceUniqueIdentifier };
            Engine.Post(() => { if (listener != null) listener.onLoginSuccess(user); });
        }

        public void logout()
        {
            Engine.Post(() => { if (listener != null) listener.onLogoutSuccess(); });
        }

        public void createRole(GameRoleInfo role)
        {
            Debug.Log("QuickSDK createRole " + role.gameRoleID + " " + role.gameRoleName);
        }

        public void enterGame(GameRoleInfo role)
        {
            Debug.Log("QuickSDK enterGame " + role.gameRoleID + " " + role.gameRoleName);
        }

        public void updateRole(GameRoleInfo role)
        {
            Debug.Log("QuickSDK updateRole " + role.gameRoleID + " " + role.gameRoleName);
        }

        public void pay(OrderInfo order, GameRoleInfo role)
        {
            PayResult result = new PayResult { extraParam = order.extrasParams };
            bool paid = PaySucceeds;
            Engine.Post(() =>
            {
                if (listener == null) return;
                if (paid) listener.onPaySuccess(result);
                else listener.onPayFailed(result);
            });
        }

        // This channel has no exit dialog of its own.
        public bool isChannelHasExitDialog()
        {
            return false;
        }

        public void exit()
        {
            Engine.Post(() => { if (listener != null) listener.onExitSuccess(); });
        }

        public void exitGame()
        {
            Application.Quit();
        }
    }
}
