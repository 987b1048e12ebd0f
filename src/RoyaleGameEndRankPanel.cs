using UnityEngine.UI;

/// <summary>
/// Royale rank change: the star change of the match over the ladder title and stars.
/// </summary>
public class RoyaleGameEndRankPanel : GameEndRankPanel
{
    public Text txtAddStar;

    public void ShowRank(int addStar)
    {
        txtAddStar.text = (addStar > 0 ? "+" : string.Empty) + addStar;
        RanderRank();
    }
}
