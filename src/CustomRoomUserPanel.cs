/*
 * A room list row: player ID, avatar, nickname and loaded image URL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomRoomUserPanel : MonoBehaviour
{
	[NonSerialized]
	public string userID;

	public Image image;

	public Text txtNickName;

	[NonSerialized]
	public string imageUrl;
}
