using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row of the in-match top list.
/// </summary>
public class BattleTopItem : MonoBehaviour
{
    public Text txtName;
    public Text txtScore;
    public Text txtSort;
    public Image icon;
    public Image oneIcon;
}
