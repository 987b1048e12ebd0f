/*
 * Shows a tip as a panel that widens, drifts upward, then flattens and hides, calling the optional
 * onClosed only after the last tween finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipsController : MonoBehaviour {
	public Text tipText;

	public void Show(string content, Action onClosed = null) {
		// Each call starts from zero width at y 350, so the chain below moves the panel from y 350
		// to y 450 over two seconds.
		transform.localScale = new Vector3 (0, 1, 1);
		transform.localPosition = new Vector3 (0, 350, 0);
		tipText.text = content;
		gameObject.SetActive (true);

		transform.DOScaleX(1, 0.3f)
			.OnComplete(() => {
				transform.DOLocalMoveY(450, 2f)
					.OnComplete(() => {
						transform.DOScaleY (0, 0.3f)
							.OnComplete (() => {
								gameObject.SetActive (false);

								if (onClosed != null) {
									onClosed();
								}
							});
					});
			});
	}
}
