/*
 * Lobby screen for a custom room, with a list of player rows for each of the red and blue camps
 * and three mode toggles. Network callbacks in RangerNetCallback drive it: OnJoinCustomRoom fills
 * both lists and the room ID, OnCampChanged and OnLevelRoom add or remove rows, and
 * OnPropertiesChange mirrors the room mode. A local camp click moves the player's row at once and
 * then sends the change. Only the master client writes the mode into the room's custom properties.
 * Rows are found again by their stored userID, so the child lists are the only record of who sits
 * where.
 */
using BelvoTix;
using RangerNet;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CustomRoom : MonoBehaviourBase
{
	/// <summary>
	/// Shown only on the master client, as set by RangerNetCallback.
	/// </summary>
	public GameObject startButton;

	/// <summary>
	/// Parent of one CustomRoomUserPanel row per red player; its childCount is the team size that
	/// BluePanelClick and RedPanelClick check.
	/// </summary>
	public GameObject redContent;

	public GameObject blueContent;

	/// <summary>
	/// Must carry a CustomRoomUserPanel, because RemoveUserPanel and SetPlayerImage read that
	/// component from every child row.
	/// </summary>
	public GameObject customRoomUserPanelPrefab;

	public Text txtRoomID;

	/// <summary>
	/// Shown by Refresh and hidden by OnJoinCustomRoom once the room is filled.
	/// </summary>
	public GameObject loadingPanel;

	public Text labRoomID;

	/// <summary>
	/// The camp labels are visible only in Team mode, through SetToggle.
	/// </summary>
	public Text labRed;

	public Text labBlue;

	public Button btnStart;

	public Button btnClose;

	public Button btnLoadingClose;

	/// <summary>
	/// SetToggle turns exactly one of these three on; the master sends the choice to the room and
	/// other clients only mirror it.
	/// </summary>
	public Toggle toggleMelee;

	public Toggle toggleTeam;

	public Toggle toggleRoyale;

	private void Start()
	{
		// Each label is filled from GameData.getText by key.
		toggleMelee.transform.Find("Label").GetComponent<Text>().text = GameData.getText("01");
		toggleTeam.transform.Find("Label").GetComponent<Text>().text = GameData.getText("03");
		toggleRoyale.transform.Find("Label").GetComponent<Text>().text = GameData.getText("139");
		labRoomID.text = GameData.getText("109");
		labRed.text = GameData.getText("110");
		labBlue.text = GameData.getText("111");
		btnStart.transform.GetComponentInChildren<Text>().text = GameData.getText("21");
		btnClose.transform.GetComponentInChildren<Text>().text = GameData.getText("15");
		// isOn is assigned before the listeners are attached, so the initial Melee choice fires no
		// handler and sends no room update.
		toggleMelee.isOn = true;
		toggleTeam.isOn = false;
		toggleRoyale.isOn = false;
		toggleMelee.onValueChanged.AddListener(OnToggleMeleeChange);
		toggleTeam.onValueChanged.AddListener(OnToggleTeamChange);
		toggleRoyale.onValueChanged.AddListener(OnToggleRoyaleChange);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Resets the screen to a waiting state before any room is known; OnJoinCustomRoom later undoes
	/// each of these steps.
	/// </summary>
	public void Refresh()
	{
		txtRoomID.text = string.Empty;
		GameObjectEx.RemoveAllChildren(redContent);
		GameObjectEx.RemoveAllChildren(blueContent);
		loadingPanel.SetActive(value: true);
	}

	/// <summary>
	/// There is no master check here; the button that leads here is shown only to the master
	/// client.
	/// </summary>
	public void StartBattle()
	{
		RangerNetwork.StartBattle();
		playSoundEffect("sound-ui-opera");
	}

	public void RedPanelClick()
	{
		// The player moves to red only from blue, and only while red holds fewer than 3 rows. With
		// 3 red rows the click only plays the sound. The row moves locally before the server is
		// told.
		int userCount = GetUserCount(Camp.Red);
		if (userCount < 3 && RangerNetwork.player != null && RangerNetwork.player.Camp == Camp.Blue)
		{
			RangerNetwork.player.Camp = Camp.Red;
			SetCamp(RangerNetwork.player, Camp.Red);
			NetWorkSend.Instance.SendOpCustomCampChange(RangerNetwork.player);
		}
		playSoundEffect("sound-ui-opera");
	}

	public void BluePanelClick()
	{
		int userCount = GetUserCount(Camp.Blue);
		if (userCount < 3 && RangerNetwork.player != null && RangerNetwork.player.Camp == Camp.Red)
		{
			RangerNetwork.player.Camp = Camp.Blue;
			SetCamp(RangerNetwork.player, Camp.Blue);
			NetWorkSend.Instance.SendOpCustomCampChange(RangerNetwork.player);
		}
		playSoundEffect("sound-ui-opera");
	}

	/// <summary>
	/// Counts child objects, not players. Unity's Destroy takes effect at the end of the frame, so
	/// a row removed this frame is still counted. A camp other than Red or Blue gives 0.
	/// </summary>
	private int GetUserCount(Camp camp)
	{
		int count = 0;
		if (camp == Camp.Red)
		{
			count = redContent.transform.childCount;
		}
		if (camp == Camp.Blue)
		{
			count = blueContent.transform.childCount;
		}
		print(count);
		return count;
	}

	/// <summary>
	/// Removes this player's row from both sides first, so a repeated call moves the row instead of
	/// adding a second one. A camp that is neither Red nor Blue removes the row and adds none. An
	/// avatar download starts only for a non-empty head URL, and imageUrl is not set here.
	/// </summary>
	public void SetCamp(RangerPlayer player, Camp camp)
	{
		if (player == null)
		{
			return;
		}
		RemoveUserPanel(player.ID);
		if (camp == Camp.Red)
		{
			GameObject panelObject = Object.Instantiate(customRoomUserPanelPrefab, redContent.transform);
			CustomRoomUserPanel userPanel = panelObject.GetComponent<CustomRoomUserPanel>();
			userPanel.userID = player.ID;
			string headUrl = player.GetHeadUrl();
			if (!string.IsNullOrEmpty(headUrl))
			{
				AsyncImageDownload.Instance.SetAsyncImage(headUrl, userPanel.image);
			}
			userPanel.txtNickName.text = player.NickName;
		}
		else if (camp == Camp.Blue)
		{
			GameObject panelObject = Object.Instantiate(customRoomUserPanelPrefab, blueContent.transform);
			CustomRoomUserPanel userPanel = panelObject.GetComponent<CustomRoomUserPanel>();
			userPanel.userID = player.ID;
			string headUrl = player.GetHeadUrl();
			if (!string.IsNullOrEmpty(headUrl))
			{
				AsyncImageDownload.Instance.SetAsyncImage(headUrl, userPanel.image);
			}
			userPanel.txtNickName.text = player.NickName;
		}
	}

	/// <summary>
	/// Scans both sides and destroys every row whose userID matches, duplicates included. Every
	/// child must carry a CustomRoomUserPanel for the comparison to work.
	/// </summary>
	public void RemoveUserPanel(string userID)
	{
		foreach (Transform child in redContent.transform)
		{
			CustomRoomUserPanel userPanel = child.GetComponent<CustomRoomUserPanel>();
			if (userPanel.userID == userID)
			{
				Object.Destroy(child.gameObject);
			}
		}
		foreach (Transform child in blueContent.transform)
		{
			CustomRoomUserPanel userPanel = child.GetComponent<CustomRoomUserPanel>();
			if (userPanel.userID == userID)
			{
				Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Runs each time the panel is shown, not only the first time.
	/// </summary>
	private void OnEnable()
	{
		AdsMain.PlayAdvertising(AdvertisementType.横幅);
	}

	public void CloseButtonClick()
	{
		// The player leaves the room only if one is set; the panel is hidden either way.
		if (RangerNetwork.room != null)
		{
			RangerNetwork.LeaveRoom();
		}
		base.gameObject.SetActive(value: false);
		playSoundEffect("sound-ui-opera");
	}

	public void OnToggleMeleeChange(bool value)
	{
		// Only the toggle being switched on sends a mode; the one switched off just plays the
		// sound.
		if (value)
		{
			SetCustomBateleMode(ModeCategory.Melee);
		}
		playSoundEffect("sound-ui-opera");
	}

	public void OnToggleTeamChange(bool value)
	{
		if (value)
		{
			SetCustomBateleMode(ModeCategory.Team);
		}
		playSoundEffect("sound-ui-opera");
	}

	public void OnToggleRoyaleChange(bool value)
	{
		if (value)
		{
			SetCustomBateleMode(ModeCategory.Royale);
		}
		playSoundEffect("sound-ui-opera");
	}

	/// <summary>
	/// Only the master client in a room writes the mode. Other clients receive it through
	/// OnPropertiesChange, which calls SetToggle. When SetToggle turns on a toggle that was off,
	/// its listener calls this method again with the same mode. That second pass changes nothing,
	/// so the chain ends.
	/// </summary>
	public void SetCustomBateleMode(ModeCategory modeCategory)
	{
		if (RangerNetwork.room != null && RangerNetwork.IsMasterClient)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add(GlobalManager.ROOM_CUSTOM_MODE, modeCategory);
			RangerNetwork.room.SetCustomProperties(hashtable);
			SetToggle(modeCategory);
		}
	}

	/// <summary>
	/// Sets one toggle on and the other two off, and shows the camp labels only for Team. Any other
	/// mode changes nothing.
	/// </summary>
	public void SetToggle(ModeCategory modeCategory)
	{
		if (modeCategory == ModeCategory.Melee)
		{
			toggleMelee.isOn = true;
			toggleTeam.isOn = false;
			toggleRoyale.isOn = false;
			labBlue.gameObject.SetActive(value: false);
			labRed.gameObject.SetActive(value: false);
		}
		if (modeCategory == ModeCategory.Team)
		{
			toggleTeam.isOn = true;
			toggleMelee.isOn = false;
			toggleRoyale.isOn = false;
			labBlue.gameObject.SetActive(value: true);
			labRed.gameObject.SetActive(value: true);
		}
		if (modeCategory == ModeCategory.Royale)
		{
			toggleRoyale.isOn = true;
			toggleTeam.isOn = false;
			toggleMelee.isOn = false;
			labBlue.gameObject.SetActive(value: false);
			labRed.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Looks only in the list for the player's current camp. A player with no head URL, no camp, or
	/// no row is skipped. A row whose imageUrl already equals the URL is left alone. Because
	/// SetCamp leaves imageUrl unset, the first call after a row is created always starts a
	/// download.
	/// </summary>
	public void SetPlayerImage(RangerPlayer player)
	{
		if (player == null)
		{
			return;
		}
		string headUrl = string.Empty;
		Hashtable customProperties = player.CustomProperties;
		if (customProperties != null && customProperties[GlobalManager.PLAYER_CUSTOM_HEAD_IMAGE] != null)
		{
			headUrl = (string)customProperties[GlobalManager.PLAYER_CUSTOM_HEAD_IMAGE];
		}
		if (string.IsNullOrEmpty(headUrl))
		{
			return;
		}
		Transform content = null;
		if (player.Camp == Camp.Red)
		{
			content = redContent.transform;
		}
		else if (player.Camp == Camp.Blue)
		{
			content = blueContent.transform;
		}
		if (content == null)
		{
			return;
		}
		foreach (Transform child in content)
		{
			CustomRoomUserPanel userPanel = child.GetComponent<CustomRoomUserPanel>();
			if (userPanel.userID == player.ID)
			{
				if (userPanel.imageUrl == headUrl)
				{
					break;
				}
				if (!string.IsNullOrEmpty(headUrl))
				{
					AsyncImageDownload.Instance.SetAsyncImage(headUrl, userPanel.image);
				}
				userPanel.imageUrl = headUrl;
				break;
			}
		}
	}
}
