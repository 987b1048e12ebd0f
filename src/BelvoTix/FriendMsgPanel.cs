/*
 * Lists pending friend messages each time the panel is enabled, rebuilding contentPanel from a
 * synchronous FriendRequestList call. Entries of Type 1 become request rows that
 * FriendMsgPanelItem can accept or refuse. Entries of Type 2 become gold-gift rows handled by
 * FriendsMsgGoldItem, and other types produce no row. Closing through HidePanel runs the onClose
 * callback, which FriendPanel sets so that its counts reload after requests were handled.
 */
using System;
using System.Collections.Generic;
using RangerNet;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
public class FriendMsgPanel : MonoBehaviour
{

    public Action onClose;

    public List<FriendDataModel> items = new List<FriendDataModel>() {
        new FriendDataModel(){ friendID = string.Empty, imageName = "picture_defualt", friendName = "测试玩家一"},
        new FriendDataModel(){ friendID = string.Empty, imageName = "picture_defualt", friendName = "测试玩家二"},
    };


    public GameObject friendMsgPanelItemPerfab;
		//新增金币预制体
	public GameObject friendMsgGoldPerfab;
    public GameObject contentPanel;
    

    // Use this for initialization
    void Start()
    {

    }

    private void OnEnable()
    {
        // Old rows are removed before rebuilding, so reopening the panel never shows a message
        // twice.
        GameObjectEx.RemoveAllChildren(contentPanel);
        var ret2 = ApiManager.FriendRequestList();
        foreach (var item in ret2.Data)
        {
            if (item.Type == 1)
            {
                var itemObj = GameObject.Instantiate(friendMsgPanelItemPerfab, Vector3.zero, Quaternion.identity);
                itemObj.transform.SetParent(contentPanel.transform, false);

                var comp = itemObj.GetComponent<FriendMsgPanelItem>();

                // Only an exactly empty URL skips the download; the row then keeps its prefab head
                // image.
                if (item.HeadImgUrl != string.Empty)
                {
                    AsyncImageDownload.Instance.SetAsyncImage(item.HeadImgUrl, comp.headImage);
                }

                comp.levelText.text = GlobalManager.GetRankTitle(item.Level);
                comp.playerName.text = item.Name;
                comp.ID = item.ID;
            }
						//判断是否是金币留言

						if(item.Type==2)
						{
								var itemObj = GameObject.Instantiate(friendMsgGoldPerfab, Vector3.zero, Quaternion.identity);
								itemObj.transform.SetParent(contentPanel.transform, false);

								var comp = itemObj.GetComponent<FriendsMsgGoldItem>();
	
								if (item.HeadImgUrl != string.Empty)
								{
											AsyncImageDownload.Instance.SetAsyncImage(item.HeadImgUrl, comp.headImage);
								}
	
								// The amount is kept on the row so TakeGold can credit it, and it
								// is also shown in the message text.
								comp.gold =item.Gold;
								comp.goldText.text = string.Format("赠送你 {0} 金币！",item.Gold);
								comp.playerName.text = item.Name;
								comp.ID = item.ID;
						}
        }
    }

    // Update is called once per frame
    void Update()
    {
	    
    }

    public void HidePanel()
    {
        this.gameObject.SetActive(false);

        // The callback is optional, so it runs only when one was assigned. Deactivation happens
        // first, so the callback sees the panel already closed.
        if (this.onClose != null)
        {
            this.onClose(); 
        }
    }
}

public class FriendMsgDataModel
{
    public string friendID;
    public string imageName;
    public string friendName;
}
}
