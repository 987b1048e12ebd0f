/*
 * Drives the friend screen: when enabled, and again whenever the message subpanel closes, loadData
 * fetches the friend list and the pending requests from the API. The request count goes to two
 * badge texts, one on this screen and one on the main UI, and their parent objects show only when
 * the count is above zero. Friends with a device ID become RangerFriend entries, which are stored
 * in RangerNetwork.FriendList and sent through SendAskFriendListState. ShowFriendList renders that
 * shared list, and FriendAddPanel reads it to hide request buttons.
 */
using System;
using System.Collections.Generic;
using GemTD_API.Communication.Response;
using BelvoTix;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
public class FriendPanel : MonoBehaviourBase
{

    public GameObject friendAddPanel;
    public GameObject friendMsgPanel;

    public UnityEngine.UI.Text messageCount;
    public UnityEngine.UI.Text messageCountMainUI;

    public GameObject loadingImage;

    public List<FriendMessageInfo> friendRequests;

    // Use this for initialization
    void Start()
    {
        // Closing the message panel may have accepted or refused requests, so its close callback
        // reloads the data to refresh the badges.
        friendMsgPanel.GetComponent<FriendMsgPanel>().onClose = onFriendMsgPanelClosed; 
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        loadData();
    }

    private void onFriendMsgPanelClosed()
    {
        Debug.Log("onFriendMsgPanelClosed");
        loadData();
    }

    private void loadData()
    {
        try
        {
            loadingImage.SetActive(true);
            var ret1 = ApiManager.GetFriendList();
            var ret2 = ApiManager.FriendRequestList();

            loadingImage.SetActive(false);


            this.friendRequests = ret2.Data;


            // For example, 3 requests show "3" and both badges become visible. 0 gives empty text
            // and hides both badge parents below.
            this.messageCount.text = this.friendRequests.Count > 0 ? this.friendRequests.Count.ToString() : string.Empty;

            this.messageCountMainUI.text = this.messageCount.text;

            if (this.friendRequests.Count > 0)
            {
                this.messageCount.transform.parent.gameObject.SetActive(true);

                this.messageCountMainUI.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                this.messageCount.transform.parent.gameObject.SetActive(false);

                this.messageCountMainUI.transform.parent.gameObject.SetActive(false);
            }

            List<RangerFriend> list = new List<RangerFriend>();
            foreach (var item in ret1.Data)
            {
                // Friends without a DeviceID are dropped, because the device ID becomes the
                // RangerFriend ID that FriendAddPanel compares against search results.
                if (!string.IsNullOrEmpty(item.DeviceID))
                {
                    RangerFriend rg = new RangerFriend();
                    rg.ID = item.DeviceID;
                    rg.Name = item.Name;
                    rg.OpenId = item.OpenId;
                    // Status starts as None, which GetStatusString turns into empty text.
                    rg.FriendStaus = FriendStaus.None;
                    rg.HeadImgUrl = item.HeadImgUrl;
                    list.Add(rg);
                }
            }
            RangerNetwork.FriendList = list;

            RangerNetwork.SendAskFriendListState(list);
        }
        catch (Exception ex)
        {
            // Any failure in either call or in the processing, such as a null Data list, shows
            // text 78 from GameData. The finally block hides the loading image on every path.
            TipsManager.Show(GameData.getText("78"));
        }
        finally
        {
            loadingImage.SetActive(false);
        }
    }

    public void HidePanel()
    {
        this.gameObject.SetActive(false);
        playSoundEffect("sound-ui-opera");
    }

    public void AddButtonClick()
    {
        friendMsgPanel.gameObject.SetActive(false);

        // The add and message subpanels are kept mutually exclusive: the other one is closed
        // first. Show is called only when this subpanel is not already active, so repeated clicks
        // don't show it again.
        if (!friendAddPanel.activeInHierarchy)
        {
            friendAddPanel.GetComponent<UIPanelBase>().Show();
        }
    }

    public void MsgButonClick()
    {
        friendAddPanel.gameObject.SetActive(false);
        if (!friendMsgPanel.activeInHierarchy)
        {
            friendMsgPanel.GetComponent<UIPanelBase>().Show();
        }
    }

    public GameObject friendPanelItemPerfab;
    public GameObject contentPanel;

    public void ShowFriendList()
    {
        // Rows are rebuilt from scratch, one per entry of RangerNetwork.FriendList, so this shows
        // whatever loadData last stored.
        GameObjectEx.RemoveAllChildren(contentPanel);

        foreach (var item in RangerNetwork.FriendList)
        {
            var itemObj = GameObject.Instantiate(friendPanelItemPerfab, Vector3.zero, Quaternion.identity);
            itemObj.transform.SetParent(contentPanel.transform, false);

            var comp = itemObj.GetComponent<FriendPanelItem>();

            if (!string.IsNullOrEmpty(item.HeadImgUrl))
            {
                AsyncImageDownload.Instance.SetAsyncImage(item.HeadImgUrl, comp.iconImage);
            }

            comp.txtName.text = item.Name;
            comp.txtStatus.text = GetStatusString(item.FriendStaus);
            comp.OpenId = item.OpenId;
            comp.friendID = item.ID;
        }
    }

    /// <summary>
    /// Maps a friend status to a rich-text label. Offline gets its own color, the three active
    /// states share one, and None or any other value gives empty text.
    /// </summary>
    public string GetStatusString(FriendStaus status)
    {
        switch (status)
        {
            case FriendStaus.Offline:
                return string.Format("<color=#BFC6C6FF>{0}</color>", "离线");
            case FriendStaus.Idle:
                return string.Format("<color=#30FF15FF>{0}</color>", "空闲");
            case FriendStaus.InMatch:
                return string.Format("<color=#30FF15FF>{0}</color>", "匹配中");
            case FriendStaus.InBattle:
                return string.Format("<color=#30FF15FF>{0}</color>", "游戏中");
            default:
                return string.Empty;
        }
    }
}

public class FriendDataModel
{
    public string friendID;
    public string imageName;
    public string friendName;
    public int status;
}
}
