/*
 * Starts the ad SDK with one static Java call, passing the shared context's activity, the app ID
 * and a listener proxy for the result.
 */
using UnityEngine;

namespace AdUnion
{
    public class AdUnionSDK
    {
        public static void Init(string appId, OnAuInitListenerProxy listenerProxy)
        {
            AndroidJavaClass sdk = new AndroidJavaClass("com.mob4399.adunion.AdUnionSDK");
            sdk.CallStatic("init", AdUnionContext.GetInstance().GetActivity(), appId, listenerProxy);
        }
    }
}
