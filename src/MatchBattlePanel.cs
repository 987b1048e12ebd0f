/*
 * Drives the friend-party lobby. Refresh empties the member list and shows loading. SetPlayer,
 * RemoveUserPanel and SetPlayerImage keep one CustomRoomUserPanel row per player id under content.
 * SetRoomTitle shows the text for GlobalManager.MatchBattleModeCategory. Only the host, meaning a
 * room exists and RangerNetwork.IsMasterClient is true, can publish the mode or queue the room's
 * whole player list. Closing leaves any room before hiding.
 */
using BelvoTix;
using RangerNet;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Party lobby for matching with friends (mode MatchCustom): the members, the chosen mode, invites;
/// the host queues the party for the mode.
/// </summary>
public class MatchBattlePanel : UIPanelBase
{
    public GameObject startButton;
    public GameObject loadingPanel;
    public GameObject content;
    public GameObject userPanelPrefab;
    public Text txtTitle;
    public GameObject matchFriendPanel;

    /// <summary>
    /// Clears the last party and waits (loading) for the room.
    /// </summary>
    public void Refresh()
    {
        GameObjectEx.RemoveAllChildren(content);
        startButton.SetActive(false);
        loadingPanel.SetActive(true);
        SetRoomTitle();
    }

    public void SetPlayer(RangerPlayer player)
    {
        // Any row already showing this id is destroyed first, so calling again for the same player
        // replaces the row rather than duplicating it.
        RemoveUserPanel(player.ID);
        CustomRoomUserPanel panel = Object.Instantiate(userPanelPrefab, content.transform).GetComponent<CustomRoomUserPanel>();
        panel.userID = player.ID;
        panel.txtNickName.text = player.NickName;
        string headUrl = player.GetHeadUrl();
        if (!string.IsNullOrEmpty(headUrl))
        {
            AsyncImageDownload.Instance.SetAsyncImage(headUrl, panel.image);
            // imageUrl records the requested url so that SetPlayerImage can skip an image that has
            // not changed.
            panel.imageUrl = headUrl;
        }
    }

    public void RemoveUserPanel(string userID)
    {
        // Removes every row with the id, not only the first; Destroy takes effect at the end of
        // the frame.
        foreach (Transform item in content.transform)
        {
            if (item.GetComponent<CustomRoomUserPanel>().userID == userID)
            {
                Object.Destroy(item.gameObject);
            }
        }
    }

    public void SetPlayerImage(RangerPlayer player)
    {
        string headUrl = player.GetHeadUrl();
        foreach (Transform item in content.transform)
        {
            CustomRoomUserPanel panel = item.GetComponent<CustomRoomUserPanel>();
            // Downloads only for a matching row whose new url is non-empty and differs from the
            // one already requested.
            if (panel.userID == player.ID && !string.IsNullOrEmpty(headUrl) && panel.imageUrl != headUrl)
            {
                AsyncImageDownload.Instance.SetAsyncImage(headUrl, panel.image);
                panel.imageUrl = headUrl;
            }
        }
    }

    /// <summary>
    /// The host publishes the mode as the room property; the others get it in OnPropertiesChange.
    /// </summary>
    public void SetCustomBateleMode(ModeCategory modeCategory)
    {
        if (RangerNetwork.room != null && RangerNetwork.IsMasterClient)
        {
            Hashtable hashtable = new Hashtable();
            hashtable.Add(GlobalManager.ROOM_CUSTOM_MODE, modeCategory);
            RangerNetwork.room.SetCustomProperties(hashtable);
            GlobalManager.MatchBattleModeCategory = modeCategory;
        }
        // For non-hosts nothing is published; the title is just redrawn from the current global
        // mode.
        SetRoomTitle();
    }

    public void SetRoomTitle()
    {
        // Modes other than Melee, Team and Royale leave the title as it was.
        switch (GlobalManager.MatchBattleModeCategory)
        {
            case ModeCategory.Melee:
                txtTitle.text = GameData.getText("01");
                break;
            case ModeCategory.Team:
                txtTitle.text = GameData.getText("03");
                break;
            case ModeCategory.Royale:
                txtTitle.text = GameData.getText("139");
                break;
        }
    }

    /// <summary>
    /// Host's start: the whole party joins the queue of the mode.
    /// </summary>
    public void StartBattle()
    {
        // A press by a non-host only plays the sound.
        if (RangerNetwork.room != null && RangerNetwork.IsMasterClient)
        {
            RangerNetwork.StartTeamQueueUp(RangerNetwork.room.playerList);
            loadingPanel.SetActive(true);
        }
        playSoundEffect("sound-ui-opera");
    }

    public void CancelQueueClick()
    {
        RangerNetwork.LeaveQueue();
    }

    public void ShowMatchFriendPanel()
    {
        matchFriendPanel.GetComponent<UIPanelBase>().Show();
    }

    public void CloseButtonClick()
    {
        // Hide runs whether or not there was a room to leave.
        if (RangerNetwork.room != null)
        {
            RangerNetwork.LeaveRoom();
        }
        Hide();
    }
}
