/*
 * One gold-gift row created by FriendMsgPanel; TakeGold credits the stored amount locally, hides
 * the button and marks the message read by ID.
 */
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class FriendsMsgGoldItem : MonoBehaviour
{
    public Image headImage;
    public Text playerName;

    public Text goldText;
    public int gold;

		public Button takeButton;
		public string ID;

		public void TakeGold()
		{
				GlobalManager.AddGold(gold);
				//删除领取金币的按钮
				this.takeButton.gameObject.SetActive(false);
				ApiManager.SetMessageRead(this.ID);
		}
}
