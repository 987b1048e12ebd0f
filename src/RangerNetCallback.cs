/*
 * Receives network events through IRunCallback and routes each one to the lobby panel currently in
 * the scene, found by type. Most handlers first check GlobalManager.modeCategory and
 * RangerHandle.isInBattleScene, so one event updates CustomRoom in Custom mode, MatchBattlePanel
 * in MatchCustom mode, and does nothing in battle. OnConnect turns the mode and CustomRoomEvent
 * that the UI stored before RangerNetwork.Connect into a queue, create or join request. Join and
 * property callbacks then fill the panels, and master-client checks decide who sees the start
 * button and who may change the mode.
 */
using BelvoTix;
using RangerNet;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RangerNetCallback : MonoBehaviour, IRunCallback
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Picks the request from the mode stored before connecting. Queued modes pass the user's rank
	/// cast to short. Custom and MatchCustom create or join according to CustomRoomEvent. None only
	/// registers the user. Any other mode sends nothing.
	/// </summary>
	public void OnConnect()
	{
		UserData userData = GlobalManager.getUserData();
		switch (GlobalManager.modeCategory)
		{
		case ModeCategory.Melee:
			RangerNetwork.SendQueueMelee((short)userData.Rank);
			break;
		case ModeCategory.Team:
			RangerNetwork.SendQueueTeam((short)userData.Rank);
			break;
		case ModeCategory.Custom:
			// A CustomRoomEvent that is neither Create nor Join sends nothing.
			if (GlobalManager.CustomRoomEvent == CustomRoomEvent.Create)
			{
				RangerNetwork.SendCreateRoom(6);
			}
			else if (GlobalManager.CustomRoomEvent == CustomRoomEvent.Join)
			{
				RangerNetwork.SendJoinRoom(GlobalManager.roomID);
			}
			break;
		case ModeCategory.MatchCustom:
			if (GlobalManager.CustomRoomEvent == CustomRoomEvent.Create)
			{
				RangerNetwork.SendCreateRoom(4);
			}
			else if (GlobalManager.CustomRoomEvent == CustomRoomEvent.Join)
			{
				RangerNetwork.SendJoinRoom(GlobalManager.roomID);
			}
			break;
		case ModeCategory.Royale:
			RangerNetwork.SendQueueRoyale((short)userData.Rank);
			break;
		case ModeCategory.None:
			RangerNetwork.SendUserRegistration();
			break;
		}
	}

	/// <summary>
	/// Only Custom mode reacts. The confirm callback looks up UI by name and hides customRoomPanel,
	/// and skips the hide if the object or component is missing.
	/// </summary>
	public void OnError()
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom)
		{
			TipsUtils.ShowConifrmPanel(GameData.getText("169"), delegate
			{
				GameObject ui = GameObject.Find("UI");
				if (ui != null)
				{
					MainUIController mainUI = ui.GetComponent<MainUIController>();
					if (mainUI != null)
					{
						mainUI.customRoomPanel.SetActive(false);
					}
				}
			}, delegate
			{
			});
		}
	}

	/// <summary>
	/// The player's camp is read from RangerHandle's copy. SetCamp then drops the old row from
	/// either side and adds one to that camp. Unknown IDs are ignored.
	/// </summary>
	public void OnCampChanged(string userID)
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom && !RangerHandle.isInBattleScene)
		{
			RangerPlayer player = RangerHandle.GetPlayer(userID);
			if (player != null)
			{
				CustomRoom customRoom = UnityEngine.Object.FindObjectOfType<CustomRoom>();
				if (customRoom != null)
				{
					customRoom.SetCamp(player, player.Camp);
				}
			}
		}
	}

	/// <summary>
	/// Called with the leaving user's ID. After the row is removed, master status is checked again,
	/// since the client that left may have been the master. The current master gets the start
	/// button and re-enabled mode toggles; other clients only hide the button.
	/// </summary>
	public void OnLevelRoom(string userID)
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom && !RangerHandle.isInBattleScene)
		{
			CustomRoom customRoom = UnityEngine.Object.FindObjectOfType<CustomRoom>();
			if (customRoom != null)
			{
				customRoom.RemoveUserPanel(userID);
				if (RangerNetwork.IsMasterClient)
				{
					customRoom.startButton.gameObject.SetActive(value: true);
					customRoom.toggleMelee.enabled = true;
					customRoom.toggleTeam.enabled = true;
					customRoom.toggleRoyale.enabled = true;
				}
				else
				{
					customRoom.startButton.gameObject.SetActive(value: false);
				}
			}
		}
		else
		{
			// In any mode other than MatchCustom, or while in battle, nothing happens.
			if (GlobalManager.modeCategory != ModeCategory.MatchCustom || RangerHandle.isInBattleScene)
			{
				return;
			}
			MatchBattlePanel matchBattlePanel = UnityEngine.Object.FindObjectOfType<MatchBattlePanel>();
			if (matchBattlePanel != null)
			{
				matchBattlePanel.RemoveUserPanel(userID);
				if (RangerNetwork.IsMasterClient)
				{
					matchBattlePanel.startButton.gameObject.SetActive(value: true);
				}
				else
				{
					matchBattlePanel.startButton.gameObject.SetActive(value: false);
				}
			}
		}
	}

	public void OnMasterSwitch()
	{
		// Acts only in a Melee or Team battle, and only on the client that is master after the
		// switch. That client's controller calls AddAllEnemysToStore and then
		// SwitchMasterSpawHandle.
		if ((GlobalManager.modeCategory == ModeCategory.Melee || GlobalManager.modeCategory == ModeCategory.Team) && RangerHandle.isInBattleScene && RangerNetwork.IsMasterClient)
		{
			GameObject controller = GameObject.Find("Controller");
			if (controller != null)
			{
				ControllerBase controllerBase = controller.GetComponent<ControllerBase>();
				controllerBase.AddAllEnemysToStore();
				controllerBase.SwitchMasterSpawHandle();
			}
		}
	}

	/// <summary>
	/// Builds the whole room view on join: one SetCamp per player, the room ID, a start button only
	/// for the master, then the loading panel is hidden. The master then writes Melee as the room
	/// mode, which resets its own toggles and reaches other clients through OnPropertiesChange.
	/// </summary>
	public void OnJoinCustomRoom()
	{
		if (GlobalManager.modeCategory == ModeCategory.Custom && !RangerHandle.isInBattleScene && RangerNetwork.room != null && RangerNetwork.room.playerList != null)
		{
			CustomRoom customRoom = UnityEngine.Object.FindObjectOfType<CustomRoom>();
			if (customRoom != null)
			{
				foreach (RangerPlayer player in RangerNetwork.room.playerList)
				{
					customRoom.SetCamp(player, player.Camp);
				}
				customRoom.txtRoomID.text = RangerNetwork.room.ID.ToString();
				if (RangerNetwork.IsMasterClient)
				{
					customRoom.startButton.gameObject.SetActive(value: true);
				}
				else
				{
					customRoom.startButton.gameObject.SetActive(value: false);
				}
				customRoom.loadingPanel.SetActive(value: false);
				if (RangerNetwork.IsMasterClient)
				{
					customRoom.SetCustomBateleMode(ModeCategory.Melee);
					// The return skips disabling the toggles, which applies only to non-master
					// clients so that they cannot change the mode.
					return;
				}
				customRoom.toggleMelee.enabled = false;
				customRoom.toggleTeam.enabled = false;
				customRoom.toggleRoyale.enabled = false;
			}
		}
	}

	/// <summary>
	/// Same order as OnJoinCustomRoom, but the master sends GlobalManager.MatchBattleModeCategory
	/// instead of a fixed mode, and non-master toggles are not touched.
	/// </summary>
	public void OnJoinMatchCustomRoom()
	{
		if (GlobalManager.modeCategory == ModeCategory.MatchCustom && !RangerHandle.isInBattleScene && RangerNetwork.room != null && RangerNetwork.room.playerList != null)
		{
			MatchBattlePanel matchBattlePanel = UnityEngine.Object.FindObjectOfType<MatchBattlePanel>();
			if (matchBattlePanel != null)
			{
				foreach (RangerPlayer player in RangerNetwork.room.playerList)
				{
					matchBattlePanel.SetPlayer(player);
				}
				if (RangerNetwork.IsMasterClient)
				{
					matchBattlePanel.startButton.gameObject.SetActive(value: true);
				}
				else
				{
					matchBattlePanel.startButton.gameObject.SetActive(value: false);
				}
				matchBattlePanel.loadingPanel.SetActive(value: false);
				if (RangerNetwork.IsMasterClient)
				{
					matchBattlePanel.SetCustomBateleMode(GlobalManager.MatchBattleModeCategory);
				}
			}
		}
	}

	/// <summary>
	/// Adds one late joiner's row to MatchBattlePanel; unknown user IDs are ignored.
	/// </summary>
	public void OnNewPlayerJoinMatchCustomRoom(string userID)
	{
		if (GlobalManager.modeCategory != ModeCategory.MatchCustom || RangerHandle.isInBattleScene)
		{
			return;
		}
		RangerPlayer player = RangerHandle.GetPlayer(userID);
		if (player != null)
		{
			MatchBattlePanel matchBattlePanel = UnityEngine.Object.FindObjectOfType<MatchBattlePanel>();
			if (matchBattlePanel != null)
			{
				matchBattlePanel.SetPlayer(player);
			}
		}
	}

	public void OnReceiveMatchInvite(object[] param)
	{
		// param must hold a string name at index 0 and an int room ID at index 1; other types fail
		// the casts.
		string friendName = (string)param[0];
		int roomID = (int)param[1];
		MainUIController mainUIController = UnityEngine.Object.FindObjectOfType<MainUIController>();
		// The invite prompt is shown only while this client is in no room.
		if (mainUIController != null && RangerNetwork.room == null)
		{
			mainUIController.ShowMatchCustomBattleConfirm(friendName, roomID);
		}
	}

	public void OnReceiveFriendMessageNotify()
	{
		// The friend request is shown only while this client is in no room.
		MainUIController mainUIController = UnityEngine.Object.FindObjectOfType<MainUIController>();
		if (mainUIController != null && RangerNetwork.room == null)
		{
			mainUIController.showFriendRequest();
		}
	}

	public void OnJoinRoomError(ErrorCode errCode)
	{
		// Each listed error shows its own message and, on confirm, hides both the custom room and
		// match battle panels. Other codes are ignored.
		switch (errCode)
		{
		case ErrorCode.AlreadyInPlatoon:
			TipsUtils.ShowConifrmPanel(GameData.getText("122"), delegate
			{
				GameObject ui = GameObject.Find("UI");
				if (ui != null)
				{
					MainUIController mainUI = ui.GetComponent<MainUIController>();
					if (mainUI != null)
					{
						mainUI.customRoomPanel.SetActive(value: false);
						mainUI.matchBattlePanel.SetActive(value: false);
					}
				}
			}, delegate
			{
			});
			break;
		case ErrorCode.PlatoonFull:
			TipsUtils.ShowConifrmPanel(GameData.getText("123"), delegate
			{
				GameObject ui = GameObject.Find("UI");
				if (ui != null)
				{
					MainUIController mainUI = ui.GetComponent<MainUIController>();
					if (mainUI != null)
					{
						mainUI.customRoomPanel.SetActive(value: false);
						mainUI.matchBattlePanel.SetActive(value: false);
					}
				}
			}, delegate
			{
			});
			break;
		case ErrorCode.PlatoonNotExist:
			TipsUtils.ShowConifrmPanel(GameData.getText("124"), delegate
			{
				GameObject ui = GameObject.Find("UI");
				if (ui != null)
				{
					MainUIController mainUI = ui.GetComponent<MainUIController>();
					if (mainUI != null)
					{
						mainUI.customRoomPanel.SetActive(value: false);
						mainUI.matchBattlePanel.SetActive(value: false);
					}
				}
			}, delegate
			{
			});
			break;
		}
	}

	public void OnPropertiesChange(PropertiesChangedTarget target)
	{
		// Only room targets are handled. In Custom mode, the value stored under ROOM_CUSTOM_MODE
		// by SetCustomBateleMode is mirrored on the toggles. In MatchCustom mode, the room's mode
		// is cached in GlobalManager.MatchBattleModeCategory, which OnJoinMatchCustomRoom sends
		// when this client is master, and the title is refreshed.
		if (target == PropertiesChangedTarget.Room)
		{
			if (GlobalManager.modeCategory == ModeCategory.Custom)
			{
				if (RangerNetwork.room != null)
				{
					Hashtable customProperties = RangerNetwork.room.CustomProperties;
					if (customProperties != null && customProperties[GlobalManager.ROOM_CUSTOM_MODE] != null)
					{
						ModeCategory modeCategory = (ModeCategory)customProperties[GlobalManager.ROOM_CUSTOM_MODE];
						CustomRoom customRoom = UnityEngine.Object.FindObjectOfType<CustomRoom>();
						if (customRoom != null)
						{
							customRoom.SetToggle(modeCategory);
						}
					}
				}
			}
			else if (GlobalManager.modeCategory == ModeCategory.MatchCustom && RangerNetwork.room != null)
			{
				ModeCategory customModeCategory = RangerNetwork.room.GetCustomModeCategory();
				GlobalManager.MatchBattleModeCategory = customModeCategory;
				MatchBattlePanel matchBattlePanel = UnityEngine.Object.FindObjectOfType<MatchBattlePanel>();
				if (matchBattlePanel != null)
				{
					matchBattlePanel.SetRoomTitle();
				}
			}
		}
	}

	public void OnPlayerPropertiesChange(string userID)
	{
		// Routes an avatar update to the panel for the current mode, which compares the head URL
		// with its cached one before downloading.
		RangerPlayer player = RangerHandle.GetPlayer(userID);
		if (player == null)
		{
			return;
		}
		if (GlobalManager.modeCategory == ModeCategory.MatchCustom)
		{
			if (RangerNetwork.room != null)
			{
				MatchBattlePanel matchBattlePanel = UnityEngine.Object.FindObjectOfType<MatchBattlePanel>();
				if (matchBattlePanel != null)
				{
					matchBattlePanel.SetPlayerImage(player);
				}
			}
		}
		else if (GlobalManager.modeCategory == ModeCategory.Custom && RangerNetwork.room != null)
		{
			CustomRoom customRoom = UnityEngine.Object.FindObjectOfType<CustomRoom>();
			if (customRoom != null)
			{
				customRoom.SetPlayerImage(player);
			}
		}
	}

	/// <summary>
	/// Refreshes each friend list panel that is present, whatever the mode.
	/// </summary>
	public void OnAskFriendListState()
	{
		FriendPanel friendPanel = UnityEngine.Object.FindObjectOfType<FriendPanel>();
		if (friendPanel != null)
		{
			friendPanel.ShowFriendList();
		}
		MatchFriendPanel matchFriendPanel = UnityEngine.Object.FindObjectOfType<MatchFriendPanel>();
		if (matchFriendPanel != null)
		{
			matchFriendPanel.ShowFriendList();
		}
	}

	public void OnLeaveQueue()
	{
		// In MatchCustom mode the user must confirm first; cancelling leaves room set and the
		// scene unchanged. In every other mode, room is cleared and Main is loaded at once.
		// Clearing room lets checks such as the invite handlers treat the player as outside any
		// room.
		if (GlobalManager.modeCategory == ModeCategory.MatchCustom)
		{
			TipsUtils.ShowConifrmPanel(GameData.getText("195"), delegate
			{
				RangerNetwork.room = null;
				GlobalManager.loadScene("Main");
			}, delegate
			{
			});
		}
		else
		{
			RangerNetwork.room = null;
			GlobalManager.loadScene("Main");
		}
	}
}
