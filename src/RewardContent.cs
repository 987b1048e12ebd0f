using UnityEngine;

/// <summary>
/// Data for one reward pop-up; all members may be null except where the panel reads them.
/// </summary>
public class RewardContent {
	/// <summary>
	/// Gets or sets the title.
	/// </summary>
	/// <value>The title.</value>
	public string Title {
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the tip.
	/// </summary>
	/// <value>The tip.</value>
	public string Tip {
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the icon.
	/// </summary>
	/// <value>The icon.</value>
	public Sprite Icon {
		get;
		set;
	}
}
