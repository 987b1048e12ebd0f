/*
 * Activates one level from the scene controller's Levels list by the index sent in an RPC and
 * deactivates every other level. A missing controller, an empty list or an out-of-range index
 * leaves the scene unchanged.
 */
using BelvoTix;
using RangerNet;
using UnityEngine;

public class GlobalRPCCallBack : MonoBehaviour
{
    /// <summary>
    /// 玩家显示当前关卡回调.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void ShowRandomLevelRPC(object[] param)
    {
        int index = (int)param[0];
        ControllerBase cb = GameObject.FindObjectOfType<ControllerBase>();
        if (cb != null)
        {
            // The range check runs before any level is turned off, so a bad index never leaves all
            // levels hidden.
            if (cb.Levels != null && cb.Levels.Count > 0 && index >= 0 && index < cb.Levels.Count)
            {
                //关闭所有level.
                foreach (GameObject level in cb.Levels)
                {
                    level.gameObject.SetActive(false);
                }

                //显示当前保存下标的level.
                if (cb.Levels[index] != null)
                {
                    cb.Levels[index].SetActive(true);
                }
            }
        }
    }

}
