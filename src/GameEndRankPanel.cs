/*
 * End-of-match rank screen: RanderRank finds the ladder tier for the user's rank and shows its
 * title and icon. It then adds one star per rank point above the tier's starting rank.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class GameEndRankPanel : MonoBehaviour
{
    public Text txtTitle;
    public Image imageRank;
    public GameObject contentPanel;
    public GameObject startPerfab;
    public Text txtRankTitle;
    public Button btnKnow;
    public GameObject sparkEffect;
    public GameObject gameEndDataPanel;

    void Start()
    {
        txtTitle.text = GameData.getText("49");
        btnKnow.transform.GetComponentInChildren<Text>().text = GameData.getText("115");
    }

    public void ButtonNextClick()
    {
        this.gameObject.SetActive(false);
        sparkEffect.SetActive(false);
        this.gameEndDataPanel.GetComponent<UIPanelBase>().Show();
    }

    public void ShowRank()
    {
        RanderRank();
    }

    public void RanderRank()
    {
        var ud = GlobalManager.getUserData();

        var rank = ud.Rank;

        var ladderLevels = GameData.getAllData<LadderLevelData>();
        LadderLevelData ladderLevelData = new LadderLevelData();
        //下一等级所需积分
        int everyRank = 0;
        int currentRank = 0;
        // Scans tiers as consecutive ranges from one Rank up to the next, with the last tier
        // open-ended. With tiers at 0, 5 and 10, rank 7 falls in the second tier. If no tier
        // matches, the default-constructed LadderLevelData stays in use.
        for (int i = 0; i < ladderLevels.Count; i++)
        {
            if (i != ladderLevels.Count - 1)
            {
                if (rank>= ladderLevels[i].Rank && rank < ladderLevels[i + 1].Rank)
                {
                    ladderLevelData = ladderLevels[i];
                    everyRank = ladderLevels[i + 1].Rank - ladderLevels[i].Rank;
                    break;
                }
            }
            else
            {
                if (rank >= ladderLevels[i].Rank)
                {
                    ladderLevelData = ladderLevels[i];
                }

            }
        }
        // In that example, 7 - 5 = 2 stars are instantiated. The icon path appends the tier ID, so
        // ID 3 loads rank_03.
        currentRank = ud.Rank - ladderLevelData.Rank;
        txtRankTitle.text = ladderLevelData.Title;
        imageRank.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/UI/Sliced Images/rank_0" + ladderLevelData.ID);

        for (int i = 0; i < currentRank; i++)
        {
            GameObject.Instantiate(startPerfab, contentPanel.transform);
        }
    }
}
