/*
 * One friend row built by FriendPanel.ShowFriendList, whose button sends a gold gift to that
 * friend's OpenId.
 */
using System;
using GemTD_API.Communication.Response;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
public class FriendPanelItem : MonoBehaviour
{

    public Image iconImage;
    public Text txtName;

    [NonSerialized]
    public string friendID;

    public Text txtStatus;
    public Button giveGoldButton;
    public string OpenId;

    public void GiveGold()
    {
	// The response's ErrorMsg is shown as a tip whatever the outcome. The button is then hidden so
	// this row can't send again.
	ResponseBase ret1 = ApiManager.GiveGold(this.OpenId);
        TipsManager.Show(ret1.ErrorMsg);
        this.giveGoldButton.gameObject.SetActive(false);
    }
}
}
