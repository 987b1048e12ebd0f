/*
 * Searches players by a typed key and lists each match as a row made from a prefab under
 * contentPanel. onSearch clears old rows, calls the search API synchronously and passes the
 * returned list to ShowResult, which fills each row and decides whether its request button shows.
 * That decision reads RangerNetwork.FriendList, which FriendPanel fills with entries keyed by
 * device ID, and RangerNetwork.userID. A player who is already a friend, or the player themself,
 * gets no request button.
 */
using GemTD_API.Communication.Response;
using BelvoTix;
using RangerNet;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
public class FriendAddPanel : MonoBehaviour {

    public InputField searchText;
    public GameObject loadingPanel;
    public GameObject noDataText;

    public List<FriendDataModel> items = new List<FriendDataModel>() {
        new FriendDataModel(){ friendID = string.Empty, imageName = "picture_defualt", friendName = "测试玩家一"},
    };


    public GameObject friendAddPanelItemPerfab;
    public GameObject contentPanel;

    // Use this for initialization
    void Start () {
	}

    private void OnEnable()
    {
        // Each time the panel opens, rows from an earlier search are removed so it starts empty.
        GameObjectEx.RemoveAllChildren(contentPanel);
    }

    // Update is called once per frame
    void Update () {
	}

    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }




    public void ShowResult(List<UserBriefInfo> infos)
    {
        foreach (var item in infos)
        {
            var itemObj = GameObject.Instantiate(friendAddPanelItemPerfab, Vector3.zero, Quaternion.identity);
            itemObj.transform.SetParent(contentPanel.transform, false);

            var comp = itemObj.GetComponent<FriendAddPanelItem>();

            if (!string.IsNullOrEmpty(item.HeadImgUrl))
            {
                AsyncImageDownload.Instance.SetAsyncImage(item.HeadImgUrl, comp.headImage);
            }

            comp.playerName.text = item.Name;
            comp.levelText.text = GlobalManager.GetRankTitle(item.Level);
            comp.OpenId = item.OpenId;
            comp.deviceID = item.DeviceID;
            print(RangerNetwork.userID);
            print(item.DeviceID);

            if (RangerNetwork.FriendList != null
                && RangerNetwork.FriendList.Count > 0)
            {
                // Friends are matched on ID against the result's DeviceID, because FriendPanel
                // stores the device ID as each friend's ID. A match hides the button, and continue
                // skips the final SetActive(true).
                var count = RangerNetwork.FriendList.Count(a => a.ID == item.DeviceID);
                if (count > 0)
                {
                    comp.requestButton.gameObject.SetActive(false);
                    continue;
                }
            }
            // A result whose DeviceID equals the local user's ID is the player themself, so no
            // request can be sent.
            if (RangerNetwork.userID == item.DeviceID)
            {
                comp.requestButton.gameObject.SetActive(false);
                continue;
            }

            comp.requestButton.gameObject.SetActive(true);
        }
    }

    public void onSearch()
    {
        string key = searchText.text.Trim();

        GameObjectEx.RemoveAllChildren(contentPanel);

        loadingPanel.SetActive(true);

        // An empty or whitespace-only key sends no request. The rows stay cleared, noDataText
        // keeps its previous state and the loading panel is hidden again.
        if (!string.IsNullOrEmpty(key))
        {
            var res1 = ApiManager.SearchUser(key, 1);

            // A failed call or a zero record count shows the no-data text. Otherwise each entry of
            // Data.list becomes a row.
            if (!res1.Result
                || res1.Data.recordCount == 0)
            {
                noDataText.SetActive(true);
            }
            else
            {
                noDataText.SetActive(false);

                ShowResult(res1.Data.list);
            }
        }
        loadingPanel.SetActive(false);
    }
}
}
