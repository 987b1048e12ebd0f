/*
 * One friend-request row created by FriendMsgPanel; the accept and refuse handlers send the row's
 * request ID with a status code.
 */
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class FriendMsgPanelItem : MonoBehaviour
{

    public Image headImage;
    public Text playerName;
    public Button agreeButton;
    public Button refuseButton;
    public Text levelText;

    public string ID;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
	    
    }


    /// <summary>
    /// onAccept passes 1 and onRufse passes 2. The row is then deactivated, not destroyed, and
    /// FriendMsgPanel removes it on its next rebuild.
    /// </summary>
    private void processRequest(int status)
    {
        ApiManager.ProcessFriendRequest(this.ID, status);
        this.gameObject.SetActive(false);
    }

    public void onAccept()
    {
        processRequest(1);
    }

    public void onRufse()
    {
        processRequest(2);
    }
}
