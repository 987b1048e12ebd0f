using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop row of the rune buy panel.
/// </summary>
public class RuneBuyItem : MonoBehaviour
{
    public Text descText;
    public Text priceText;
    public Image runeImage;
    public Button buyButton;
}
