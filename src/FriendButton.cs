/*
 * Fills a request-count badge each time the button is enabled, using the same two API calls as
 * FriendPanel.
 */
using System;
using RangerNet;
using UnityEngine;
using GemTD_API.Communication.Response;

public class FriendButton : MonoBehaviour
{
    public UnityEngine.UI.Text messageCount;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        try
        {
            var ret1 = ApiManager.GetFriendList();
            var ret2 = ApiManager.FriendRequestList();

            var friendRequests = ret2.Data;

            // A positive count shows as its number, so 2 gives "2", and zero leaves the text
            // empty. Any exception, such as a null Data list, shows text 78 instead.
            if (friendRequests.Count > 0)
            {
                this.messageCount.text = friendRequests.Count.ToString();
            }
            else
            {
                this.messageCount.text = string.Empty;
            }
        }
        catch (Exception ex)
        {
            TipsManager.Show(GameData.getText("78"));
        }
    }
}
