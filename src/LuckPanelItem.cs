using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prize cell of the lucky-draw wheel; imageBase carries the highlight colour.
/// </summary>
public class LuckPanelItem : MonoBehaviour
{
    public Image image;
    public Text txtTitle;
    public Image imageBase;
}
