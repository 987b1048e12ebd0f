using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static queue of reward pop-ups shown one at a time on a single shared panel; the next opens only
/// after the current one closes.
/// </summary>
public class RewardsNotifyManager {
	private static GameObject rewardPanelObj;

	/// <summary>
	/// The reward panel object.
	/// </summary>
	/// <value>The reward panel object.</value>
	public static GameObject RewardPanelObj {
		get {
			if (rewardPanelObj != null) {
				return rewardPanelObj;
			}

			// Get the panel from scene.
			rewardPanelObj = GameObject.FindGameObjectWithTag ("rewardPanel");
			if (rewardPanelObj != null) {
				return rewardPanelObj;
			}

			// Instanciate panel.
			UnityEngine.Object rewardPanelPrefab = Resources.Load ("Prefabs/UI/RewardsPanel");
			rewardPanelObj = (GameObject)UnityEngine.Object.Instantiate (rewardPanelPrefab);
			return rewardPanelObj;
		}
	}

	/// <summary>
	/// The operations.
	/// </summary>
	private static Queue<RewardContent> operations;

	/// <summary>
	/// Determine whether this instance is active.
	/// </summary>
	/// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
	private static bool isActive = false;

	/// <summary>
	/// Show the panel with the specified content and callback.
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="onClosed">On closed.</param>
	public static void Show(RewardContent content, Action onClosed = null) {
		if (operations == null) {
			operations = new Queue<RewardContent>();
		}

		// Content is always queued, even while a pop-up is open, so nothing is dropped; duplicates
		// are allowed here.
		operations.Enqueue(content);
		if (!isActive) {
			// Only the onClosed of the call that starts an idle queue is kept; callbacks passed
			// while a pop-up is open are ignored.
			startQueue(onClosed);
		}
	}

	/// <summary>
	/// Startqueue.
	/// </summary>
	public static void startQueue(Action onClosed) {
		// On an empty queue this does nothing and isActive stays false, so the next Show restarts
		// the chain.
		if (operations.Count > 0) {
			isActive = true;

			var content = operations.Dequeue ();

			// The same onClosed runs after every pop-up in this chain, not just the first.
			RewardPanelObj.GetComponent<RewardsPanelController> ().Show(content, () => {
				if (onClosed != null) {
					onClosed();
				}

				// Cleared before recursing so startQueue can set it again for the next item, or
				// leave it false when the queue is empty.
				isActive = false;
				startQueue(onClosed);
			});
		}
	}
}
