using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ladder rank of the player; opening it uploads the player's ladder values to the server.
/// </summary>
public class RankPanel : UIPanelBase
{
    public Text txtName;
    public Text txtRankTitle;
    public Text txtStar;
    public Text txtChicken;
    public Text txtLevel;

    public void showLadderRank()
    {
        UserData user = GlobalManager.getUserData();
        ApiManager.Update(user.DeviceID, user.Level, user.Rank, user.ChickenCount, user.Wave);
        txtName.text = user.Name;
        txtRankTitle.text = GlobalManager.GetRankTitle(user.Rank);
        txtStar.text = user.Rank.ToString();
        txtChicken.text = user.ChickenCount.ToString();
        txtLevel.text = "Lv" + user.Level;
    }
}
