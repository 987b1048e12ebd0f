using System;
using System.Collections.Generic;
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Friends to invite into the party: opening it asks the server for the friends' states, the answer
/// (RangerNetCallback.OnAskFriendListState) lists them; a click on an idle friend invites him.
/// </summary>
public class MatchFriendPanel : UIPanelBase
{
    public GameObject contentPanel;
    public GameObject friendItemPrefab;

    void OnEnable()
    {
        try
        {
            List<RangerFriend> list = new List<RangerFriend>();
            foreach (var item in ApiManager.GetFriendList().Data)
            {
                if (!string.IsNullOrEmpty(item.DeviceID))
                {
                    list.Add(new RangerFriend { ID = item.DeviceID, Name = item.Name, OpenId = item.OpenId, FriendStaus = FriendStaus.None, HeadImgUrl = item.HeadImgUrl });
                }
            }
            RangerNetwork.FriendList = list;
            RangerNetwork.SendAskFriendListState(list);
        }
        catch (Exception)
        {
            TipsManager.Show(GameData.getText("78"));
        }
    }

    /// <summary>
    /// One row per friend: head image, name and state; the row's button invites.
    /// </summary>
    public void ShowFriendList()
    {
        GameObjectEx.RemoveAllChildren(contentPanel);
        foreach (RangerFriend friend in RangerNetwork.FriendList)
        {
            GameObject go = Instantiate(friendItemPrefab, contentPanel.transform);
            CustomRoomUserPanel row = go.GetComponent<CustomRoomUserPanel>();
            row.userID = friend.ID;
            row.txtNickName.text = friend.Name + " " + friend.FriendStaus;
            if (!string.IsNullOrEmpty(friend.HeadImgUrl))
            {
                AsyncImageDownload.Instance.SetAsyncImage(friend.HeadImgUrl, row.image);
            }
            RangerFriend f = friend;
            go.GetComponent<Button>().onClick.AddListener(() => Invite(f));
        }
    }

    void Invite(RangerFriend friend)
    {
        if (friend.FriendStaus != FriendStaus.Idle || RangerNetwork.room == null)
        {
            return;
        }
        RangerNetwork.SendPlayerInteractMatchInvite(friend.ID, RangerNetwork.room.ID);
        TipsManager.Show("已发送邀请");
    }
}
