/*
 * Reads a room number typed by the player and, when online, stores it in GlobalManager.roomID and
 * connects. It relies on modeCategory and CustomRoomEvent already being set, as
 * CustomSelectPanel.JoinRoomButtonClick does.
 */
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class JoinRoomPanel : MonoBehaviourBase
{
	public InputField inputRoomID;

	public GameObject customPanel;

	public Text txtTitle;

	public Button btnJoin;

	public Text labRoomId;

	private MainUIController muc;

	private void Start()
	{
		muc = GameObject.Find("UI").GetComponent<MainUIController>();
		txtTitle.text = GameData.getText("107");
		labRoomId.text = GameData.getText("109");
		btnJoin.transform.GetComponentInChildren<Text>().text = GameData.getText("108");
	}

	private void Update()
	{
	}

	public void JoinButtonClick()
	{
		string roomText = inputRoomID.text;
		if (string.IsNullOrEmpty(roomText))
		{
			return;
		}
		int roomID = 0;
		// TryParse leaves 0 on text that is not a number or overflows, so input such as "abc", "0"
		// or "-5" only plays the sound.
		int.TryParse(roomText, out roomID);
		if (roomID > 0)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				TipsUtils.ShowConifrmPanel(GameData.getText("59"), delegate
				{
					base.gameObject.SetActive(value: false);
				}, delegate
				{
				});
			}
			else
			{
				base.gameObject.SetActive(value: false);
				muc.ShowCustomRoomPanel();
				// The ID must be stored before Connect, because OnConnect reads it to send the
				// join request.
				GlobalManager.roomID = roomID;
				RangerNetwork.Connect();
			}
		}
		playSoundEffect("sound-ui-opera");
	}

	public void CloseButtonClick()
	{
		base.gameObject.SetActive(value: false);
		playSoundEffect("sound-ui-opera");
	}
}
