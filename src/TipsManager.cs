using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Static queue of tip messages shown one after another on a single tips object.
/// </summary>
public class TipsManager {
	private static GameObject tipsPanelObj;

	/// <summary>
	/// The tips panel object.
	/// </summary>
	/// <value>The tips panel object.</value>
	public static GameObject TipsPanelObj {
		get {
			if (tipsPanelObj != null) {
				return tipsPanelObj;
			}

			// Get the panel from scene.
			tipsPanelObj = GameObject.FindGameObjectWithTag ("Tips2");
			if (tipsPanelObj != null) {
				return tipsPanelObj;
			}

			var ui = GameObject.Find ("UI");
			if (ui != null) {
				// Instanciate panel.
				UnityEngine.Object tipsPanelPrefab = Resources.Load ("Prefabs/UI/Tips2");
				// Created only when an object named "UI" exists; otherwise this returns null.
				tipsPanelObj = (GameObject)UnityEngine.Object.Instantiate (tipsPanelPrefab);
				tipsPanelObj.transform.SetParent (ui.transform, false);
			}

			return tipsPanelObj;
		}
	}

	/// <summary>
	/// The operations.
	/// </summary>
	private static Queue<KeyValuePair<string, Action>> operations;

	/// <summary>
	/// Determine whether this instance is active.
	/// </summary>
	/// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
	private static bool isActive = false;

	public static void Show(string content, Action onClosed = null) {
		if (operations == null) {
			operations = new Queue<KeyValuePair<string, Action>>();
		}

		// Only the front of the queue is compared, so a repeat is skipped only when it matches
		// that head entry.
		if (operations.Count == 0 || operations.Peek ().Key != content) {
			operations.Enqueue (new KeyValuePair<string, Action> (content, onClosed));
		}

		if (!isActive) {
			startQueue ();
		}
	}

	/// <summary>
	/// Startqueue.
	/// </summary>
	public static void startQueue() {
		// Without a tips object the queue waits for a later Show.
		if (operations.Count > 0 && TipsPanelObj != null) {
			isActive = true;

			var operation = operations.Dequeue ();

			TipsPanelObj.GetComponent<TipsController> ().Show(operation.Key, () => {
				if (operation.Value != null) {
					operation.Value ();
				}
				isActive = false;
				startQueue();
			});
		}
	}
}
