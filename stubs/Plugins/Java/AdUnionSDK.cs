// Stand-in for the Android AdUnion SDK entry com.mob4399.adunion.AdUnionSDK (init reports to its listener).
using UnityEngine;

namespace com.mob4399.adunion
{
    public class AdUnionSDK
    {
        public static void init(object activity, string appId, AndroidJavaProxy listener)
        {
            Engine.Post(() => listener.Invoke("onSucceed", new object[0]));
        }
    }
}
