/*
 * A panel that lets the player create or join a custom room. Create checks network reachability,
 * records Create as the pending event, opens the room panel and connects; OnConnect then reads
 * modeCategory and CustomRoomEvent to choose its request. Join only records the Join event and
 * opens the join panel, which connects later.
 */
using BelvoTix;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

public class CustomSelectPanel : MonoBehaviourBase
{
	private MainUIController muc;

	public Button createButton;

	public Button joinButton;

	private void Start()
	{
		muc = GameObject.Find("UI").GetComponent<MainUIController>();
		createButton.transform.GetComponentInChildren<Text>().text = GameData.getText("201");
		joinButton.transform.GetComponentInChildren<Text>().text = GameData.getText("107");
	}

	private void Update()
	{
	}

	public void CloseButtonClick()
	{
		base.gameObject.SetActive(value: false);
		playSoundEffect("sound-ui-opera");
	}

	public void CreateRoomButtonClick()
	{
		// Offline, a confirm prompt is shown instead, and no state is changed.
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
			GlobalManager.CustomRoomEvent = CustomRoomEvent.Create;
			muc.ShowCustomRoomPanel();
			// modeCategory must be Custom before Connect, so that OnConnect sends a create
			// request.
			GlobalManager.modeCategory = ModeCategory.Custom;
			RangerNetwork.Connect();
			base.gameObject.SetActive(value: false);
		}
		playSoundEffect("sound-ui-opera");
	}

	public void JoinRoomButtonClick()
	{
		GlobalManager.CustomRoomEvent = CustomRoomEvent.Join;
		muc.ShowJoinCustomRoomPanel();
		GlobalManager.modeCategory = ModeCategory.Custom;
		base.gameObject.SetActive(value: false);
		playSoundEffect("sound-ui-opera");
	}
}
