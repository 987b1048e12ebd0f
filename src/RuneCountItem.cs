using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stock row of the rune panel: icon and " x N".
/// </summary>
public class RuneCountItem : MonoBehaviour
{
    public Image icon;
    public Text txtCount;
}
