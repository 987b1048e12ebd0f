/*
 * Builds the achievement list panel. For every AchievementData row it instantiates an item,
 * computes progress from the user's counters and records whether the reward was already taken. It
 * then sorts the rows and parents them under contentPanel, so the layout order follows the sort.
 * getProgress maps each achievement category to one UserData counter and turns it into a fraction
 * and a display string. Reward callbacks from items show a coin notification.
 */
using BelvoTix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanelController : UIPanelBase
{
    public GameObject contentPanel;
    public GameObject itemPrefab;
    public Text txtTotalProgress;
    public Action onClosed;
    [NonSerialized]
    public AchievementPanelItem adsItem;
    
    /// <summary>
    /// Hide runs before onClosed, so listeners find the panel already inactive.
    /// </summary>
    public void Close()
    {
        Hide(true);
        if (onClosed != null)
        {
            onClosed();
        }
    }

    public void LoadDataAndInit()
    {
        UserData user = GlobalManager.getUserData();

        List<AchievementData> achievementPanelList = GameData.getAllData<AchievementData>();
        int clearedCount = 0;
        List<GameObject> AchievementItemPrefabList = new List<GameObject>();

        foreach (AchievementData data in achievementPanelList)
        {
            // Clones are created without a parent and attached only after sorting.
            GameObject itemPrefabClone = GameObject.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
            AchievementPanelItem item = itemPrefabClone.GetComponent<AchievementPanelItem>();
            // Each row gets its own handler. The gold amount the item reports fills the format
            // string of text id 82 and the "+ n" tip.
            item.onRewardReceived += (gold) =>
            {
                RewardContent content = new RewardContent();
                content.Title = string.Format(GameData.getText("82"),gold);
                content.Tip = "+ " + gold;
                content.Icon = Resources.Load<Sprite>("Graphics/GUI Kit/07_Message/icon_coin");
                RewardsNotifyManager.Show(content, null);
            };
            item.apc = this;

            AchievementProgress progress = getProgress(data, user);
            // This depends only on RewardedAchievements containing the ID, not on whether progress
            // is cleared.
            bool isReceived = user.RewardedAchievements.Any(i => i == data.ID);

            if (progress.IsCleared)
            {
                clearedCount++;
            }

            AchievementItemPrefabList.Add(itemPrefabClone);


            // progress and isRewardReceived are stored on the item because the sort below reads
            // them back through GetComponent.
            item.progress = progress;
            item.isRewardReceived = isReceived;
            item.setData(data, progress, isReceived);
            
            // The ad button follows AdsMain.isLoadVideo at build time; it is not refreshed here
            // when that flag changes later.
            if(AdsMain.isLoadVideo)
            {
                item.adButton.gameObject.SetActive(true);
            }
            else
            {
                item.adButton.gameObject.SetActive(false);
            }
            
        }

        // Orders rows by Progress descending, and on equal progress puts unclaimed rows before
        // claimed ones. Example: progresses 1 (claimed), 0.4 and 1 (unclaimed) end up as unclaimed
        // 1, claimed 1, then 0.4.
        AchievementItemPrefabList.Sort((a, b) => {

            AchievementPanelItem aItem = a.GetComponent<AchievementPanelItem>();
            AchievementPanelItem bItem = b.GetComponent<AchievementPanelItem>();
            if (aItem.progress.Progress > bItem.progress.Progress)
            {
                return -1;
            }
            else if (aItem.progress.Progress < bItem.progress.Progress)
            {
                return 1;
            }
            else
            {
                if (aItem.isRewardReceived && !bItem.isRewardReceived)
                {
                    return 1;
                }
                else if (bItem.isRewardReceived && !aItem.isRewardReceived)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        });

        // worldPositionStays false keeps the prefab's local layout values, and attaching in list
        // order sets the visible order.
        foreach (GameObject go in AchievementItemPrefabList)
        {
            go.transform.SetParent(contentPanel.transform, false);
        }

        // clearedCount counts rows whose progress reached the condition, e.g. 7 cleared of 20 shows
        // "7/20".
        txtTotalProgress.text = string.Format("{0}/{1}", clearedCount, achievementPanelList.Count);
    }

    

    private AchievementProgress getProgress(AchievementData achievementData, UserData userData)
    {
        // Categories not handled by the switch leave result at 0, so they show no progress unless
        // the condition is 0 or below.
        int condition = achievementData.Condition;
        int result = 0;
        AchievementCategory category = (AchievementCategory)achievementData.Category;

        switch (category)
        {
            case AchievementCategory.Rank:
                result = userData.Rank;
                break;
            case AchievementCategory.TotalFailure:
                result = userData.TotalFailureCount;
                break;
            case AchievementCategory.TotalKill:
                result = userData.TotalKillCount;
                break;
            case AchievementCategory.TotalPlay:
                result = userData.TotalPlayCount;
                break;
            case AchievementCategory.TotalSuccess:
                result = userData.TotalSuccessCount;
                break;
            case AchievementCategory.TotalMVP:
                result = userData.TotalMVPCount;
                break;
        }

        AchievementProgress progressData = new AchievementProgress();
        // Example: result 3 with condition 10 gives IsCleared false and Progress 0.3; result 12
        // caps Progress at 1.
        progressData.IsCleared = result >= condition;
        progressData.Progress = result < condition ? result / (float)condition : 1f;

        // An ID in CompletedAchievements forces Progress to 1 without changing IsCleared or the
        // counts shown in the display string.
        if (userData.CompletedAchievements.Contains(achievementData.ID))
        {
            progressData.Progress = 1;
        }

        // Rank shows a percentage, e.g. Progress 0.3 gives "30.00 %"; other categories show raw
        // counts such as "3/10".
        if (achievementData.Category == (int)AchievementCategory.Rank)
        {
            progressData.ProgressDisplay = string.Format("{0:F2} %", progressData.Progress * 100);
        }
        else
        {
            progressData.ProgressDisplay = string.Format("{0}/{1}", result, condition);
        }

        return progressData;
    }
}

/// <summary>
/// Plain holder for one achievement's computed state, filled by getProgress.
/// </summary>
public class AchievementProgress
{
    public bool IsCleared { get; set; }

    public float Progress { get; set; }

    public string ProgressDisplay { get; set; }
}
