using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab of one rune page.
/// </summary>
public class RunePageItem : MonoBehaviour
{
    public int page;
    public Text txtPage;
    public Image image;
}
