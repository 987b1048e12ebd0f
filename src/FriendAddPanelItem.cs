/*
 * One search-result row from FriendAddPanel; sendFriendRequest sends a friend request for the
 * row's OpenId and updates the row.
 */
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class FriendAddPanelItem : MonoBehaviour
{

    public Image headImage;
    public Text playerName;
    public Button addButton;
    public Text levelText;
    public string OpenId;
    public string deviceID;
    public GameObject tipText;
    public Button requestButton;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void sendFriendRequest()
    {
        // The button is disabled before the call and then hidden, with tipText shown in its place.
        // The device notification is sent only when a device ID is known.
        this.requestButton.enabled = false;
        ApiManager.NewFriendRequest(OpenId);
        this.requestButton.gameObject.SetActive(false);
        this.tipText.SetActive(true);

        if (!string.IsNullOrEmpty(this.deviceID))
        {
            RangerNetwork.SendPlayerInteractFriendMessageNotify(deviceID);
        }
    }

}
