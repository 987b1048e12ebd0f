/*
 * Static wrappers over native iOS functions linked into the app binary through "__Internal",
 * giving RGSdkManager WeChat registration, authorization and text or image sharing.
 */
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// 提供 objectivec 和 unity之前的连接。
/// </summary>
public static class WxBridgeIos
{
	[DllImport("__Internal")]
	private static extern bool RegisterWx();

    ///  向微信注册应用。
    public static bool isRegisterWx()
    {
        return RegisterWx();
    }



	[DllImport("__Internal")]
	private static extern void AuthorizeWx();

    //让微信应用授权
    public static void RGAuthorizeWx()
    {
        AuthorizeWx();
    }

	[DllImport("__Internal")]
    private static extern void ShareText(string content, int scene);

    //分享文本到微信
    public static void WXShareText( string text, int scene)
    {
        ShareText(text, scene);
    }


    [DllImport("__Internal")]
    private static extern void ShareImage( byte[] val, int size, int scene);

    //分享图片到微信
    public static void WXShareImage( byte[] val , int scene )
    {
        // The length goes as a separate argument because the native side receives the array as a
        // pointer with no size of its own.
        ShareImage( val ,val.Length, scene );
    }

}
