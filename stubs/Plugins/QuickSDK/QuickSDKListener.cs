// Stand-in for QuickSDK's listener base class: the SDK's callbacks, overridden by the game.
using UnityEngine;

namespace quicksdk
{
    public abstract class QuickSDKListener : MonoBehaviour
    {
        public virtual void onInitSuccess() { }
        public virtual void onInitFailed(ErrorMsg errMsg) { }
        public virtual void onLoginSuccess(UserInfo userInfo) { }
        public virtual void onLoginFailed(ErrorMsg errMsg) { }
        public virtual void onSwitchAccountSuccess(UserInfo userInfo) { }
        public virtual void onLogoutSuccess() { }
        public virtual void onPaySuccess(PayResult payResult) { }
        public virtual void onPayCancel(PayResult payResult) { }
        public virtual void onPayFailed(PayResult payResult) { }
        public virtual void onExitSuccess() { }
    }
}
