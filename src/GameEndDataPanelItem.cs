/*
 * Holds the widgets of one score-table row, which GameEndDataPanel.ShowSettle fills per player.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameEndDataPanelItem : MonoBehaviour
{
    public Text txtSort;
    public Image imgSort;
    public Text txtName;
    public Text txtKill;
    public Text txtDead;
    public Text txtScore;
    public Image currentImage;
    public Text labMVP;
    public Text txtCube;
}
