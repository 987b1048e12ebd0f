/*
 * Starts Umeng analytics at startup, with GlobalManager.releasePlatform as the channel.
 */
using UnityEngine;
using Umeng;

public class UmengMain : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
        Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", GlobalManager.releasePlatform);
    }
}
