using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the rune select panel: the rune, its stock and the equip/unequip buttons.
/// </summary>
public class RuneSelectItem : MonoBehaviour
{
    public Text descText;
    public Text titleText;
    public Text countText;
    public Image runeImage;
    public Button selectButton;
    public Button unequipButton;
    [NonSerialized] public RuneData data;
}
