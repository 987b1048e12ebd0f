using System.Collections.Generic;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Team results: the red camp's rows in contentPanel, the blue camp's in contentPanel2, and the scores.
/// </summary>
public class TeamGameEndDataPanel : GameEndDataPanel
{
    public Text txtRedScore;
    public Text txtBlueScore;

    /// <summary>
    /// lists[0] is red, lists[1] blue; each is drawn by ShowSettle into its own panel.
    /// </summary>
    public void ShowList(List<List<TopItem>> lists)
    {
        GameObject redPanel = contentPanel;
        ShowSettle(lists[0]);
        contentPanel = contentPanel2;
        ShowSettle(lists[1]);
        contentPanel = redPanel;
    }
}
