/*
 * Routes WeChat login and sharing requests to a native layer chosen by platform: on Android it
 * looks up a Java object by class name and calls methods on it, on iOS it calls WxBridgeIos, and
 * in the Windows or macOS editor it only logs or, for login, runs a test login. The public
 * lower-case methods are callbacks that query ApiManager and pass the outcome to onLoginOK or
 * onLoginError. Assign those delegates before starting a login, otherwise the result is dropped
 * without notice.
 */
using UnityEngine;
using System;
using GemTD_API.Communication.Response;

public class RGSdkManager : MonoBehaviour
{

    /// <summary>
    /// Fully qualified Java class looked up on every Android call, so it has to match the class in
    /// the Android plugin.
    /// </summary>
    private string className = "com.belvotix.tankbattle2.RGSdk";
    public Action<UserData> onLoginOK;
    public Action<ResponseBase> onLoginError;


    private AndroidJavaObject GetCurrentAndroidJavaObject()
    {
        AndroidJavaClass jc = new AndroidJavaClass(className);
        // Passes this GameObject's name to the Java GetInstance; nothing is cached, so every SDK
        // call repeats the class and instance lookup.
        AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("GetInstance", gameObject.name);
        return jo;
    }

    protected void CallSdkApi(string apiName, params object[] args)
    {
        AndroidJavaObject jo = GetCurrentAndroidJavaObject();
        // The params array is forwarded as is, so argument order and types must match the Java
        // method's signature.
        jo.Call(apiName, args);
    }

    protected T CallSdkApiReturn<T>(string apiName, params object[] args)
    {
        AndroidJavaObject jo = GetCurrentAndroidJavaObject();
        T result = jo.Call<T>(apiName, args);
        return result;
    }
    ////////////////////////////////////////////////////////////////////////////////////
    //android sdk的api

    // 测试用的native方法
    public void SdkTest(string message)
    {
        // Platforms other than Android, iPhone and the two editors fall through every branch and
        // do nothing.
        if (Application.platform == RuntimePlatform.Android)
        {
            CallSdkApi("SdkTest", message);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("!!编辑器下，尝试调用native sdk");
        }
    }


    public bool IsWechatAvailable()
    {
        bool result = false;
        if (Application.platform == RuntimePlatform.Android)
        {
            // The result stays false on any platform not listed below.
            result = CallSdkApiReturn<bool>("IsWechatInstalled");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS availability is the return value of registering the app with WeChat, so each
            // check also registers.
            result = WxBridgeIos.isRegisterWx();
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            // The editor reports WeChat as available so login and share flows can be exercised
            // without a device.
            result = true;
        }
        return result;
    }

    // 分享文本到微信
    public void WXShareText
        ( string text , WXScene scene = WXScene.WXSceneSession )
    { 
        if (Application.platform == RuntimePlatform.Android)
        {
            // The scene integer goes first, then the text, whereas the iOS bridge takes the text
            // first.
            CallSdkApi("ShareText", (int)scene, text);
         }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            WxBridgeIos.WXShareText(text, (int)scene);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("!!编辑器下，尝试调用native sdk");
        }
    }

    //分享图片到微信
    public void WXShareImage
        (Texture2D texture, WXScene scene = WXScene.WXSceneSession)
    {
        // A null texture returns before any platform check, so nothing is logged even in the
        // editor.
        if (texture == null)    return;


        // Encoding happens before the platform check, so it also runs on platforms that then
        // discard the bytes.
        byte[] val = texture.EncodeToPNG();
        if (Application.platform == RuntimePlatform.Android)
        {
            CallSdkApi("ShareImage", (int)scene, val);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            WxBridgeIos.WXShareImage(val, (int)scene);
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("!!编辑器下，尝试调用native sdk");
        }
    }

    // 微信登录
    public void WXLogin()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // This only starts the login; no result comes back from this call.
            CallSdkApi("wxLogin");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            WxBridgeIos.RGAuthorizeWx();
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            Debug.Log("!!编辑器下，微信登录使用测试数据");
            // In the editor the test login runs synchronously, so a delegate fires before WXLogin
            // returns.
            onGetWXCodeTest();
        }
    }



    ///////////////////////////////////////////////////////////////////////////////////
    //供Java/Object-C 回调的方法
    public void onError(string errorCode)
    { 
        // Only logs the code; neither login delegate is raised here.
        Debug.LogError("微信回调错误码: " + errorCode); 
    }


    /// <summary>
    /// Calls ApiManager.WxLoginForTest synchronously and raises at most one delegate depending on
    /// response.Result, skipping it if unassigned.
    /// </summary>
    public void onGetWXCodeTest()
    {
        ///从server获得的响应。
        Response<UserData> response = ApiManager.WxLoginForTest();

        ///登录成功，建立新用户。
        if (response.Result && onLoginOK != null)
        {
            onLoginOK(response.Data);
            
        }

        ///登录失败，返回登录界面。
        if (!response.Result && onLoginError != null)
        {
            onLoginError(response);
        }
    }

    /// <summary>
    /// Sends code and channel to ApiManager.ChannelLogin, then raises onLoginOK with response.Data
    /// on success or onLoginError with the whole response on failure.
    /// </summary>
    public void onGetChannelCode(string code , string channel)
    {
        ///从server获得的响应。
        var response = ApiManager.ChannelLogin(code, channel);

        ///登录成功，建立新用户。
        if (response.Result && onLoginOK != null)
        {
            onLoginOK(response.Data);
        }

        ///登录失败，返回登录界面。
        if (!response.Result && onLoginError != null)
        {
            onLoginError(response);
        }

    }

    // 分享完成调用
    public void onShareOk() {
    }
}
