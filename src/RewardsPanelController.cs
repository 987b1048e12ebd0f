using System;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using BelvoTix;

/// <summary>
/// Panel that shows one RewardContent and reports its closing through a single stored callback.
/// </summary>
public class RewardsPanelController: MonoBehaviourBase {
	#region Events

	/// <summary>
	/// The _on closed.
	/// </summary>
	private Action _onClosed;

	private bool _closing;

	#endregion

	public Text titleText;
	public Text tipText;
	public Image rewardImage;

	public Button btnContinue;
	public GameObject innerPanel;

	void Start() {
		btnContinue.transform.GetComponentInChildren<Text>().text = GameData.getText("63");
	}

	public void onOkClicked() {
		// A second tap during the close animation is ignored, so the callback fires once.
		if (_closing) {
			return;
		}
		_closing = true;
		playSoundEffect ("sound-ui-opera");
		// Shrinks the inner panel over 0.2s and only then hides the object and fires the callback,
		// so the next queued pop-up cannot open mid-animation.
		innerPanel.transform.DOScale (Vector3.zero, 0.2f)
			.OnComplete (() => {
				gameObject.SetActive (false);

				if (this._onClosed != null) {
					this._onClosed ();
				}
			});
	}

	/// <summary>
	/// Show the specified panel with content and onClosed callback.
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="onClosed">On closed.</param>
	public void Show(RewardContent content, Action onClosed = null) {
		// Resets the scale left at zero by the close animation of the previous pop-up.
		innerPanel.transform.localScale = Vector3.one;
		_closing = false;

		titleText.text = content.Title;
		tipText.text = content.Tip;
		// A null Icon keeps the previous sprite.
		if (content.Icon != null) {
			rewardImage.sprite = content.Icon;
		}
			
		gameObject.SetActive (true);

		this.innerPanel.transform.DOPunchScale (new Vector3 (0.1f, 0.1f, 0), 0.5f);

		// Replaces any earlier callback; only the latest Show is notified on close.
		this._onClosed = onClosed;
	}

	#region Tests

	private void closeImmediately() {
		gameObject.SetActive (false);
		if (this._onClosed != null) {
			this._onClosed ();
		}
	}

	#endregion
}
