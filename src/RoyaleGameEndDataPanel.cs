using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Royale results: texts filled by RoyaleController, buttons back to the menu or again.
/// </summary>
public class RoyaleGameEndDataPanel : MonoBehaviourBase
{
    public Text txtName;
    public Text txtDes;
    public Text labVip;
    public Image imgGold;
    public Text txtGetGold;
    public GameObject starRewardPanel;
    public Text labStartReward;
    public Text txtGetStar;
    public Text txtJuxian;
    public Text txtKill;
    public Text txtRank;

    public void ButtonReturnClick()
    {
        GlobalManager.loadScene("Main");
        playSoundEffect("sound-ui-opera");
    }

    public void ButtonAgainClick()
    {
        GlobalManager.loadScene("Loading");
        playSoundEffect("sound-ui-opera");
    }
}
