/*
 * Drives the rune page screen: which slots on the selected page are unlocked and filled, the
 * summed bonuses of the equipped runes, the list of pages and the player's stock of every rune.
 * Init copies the selected page into currentRunePage, hooks the buy, composite and select panels
 * so their changes redraw the stock or reload everything, and then calls loadData. loadData reads
 * user data on each call and feeds ShowPageInfo, showBuffInfo and showAvaialbeRunes. Clicking a
 * slot either opens the select panel or offers to unlock the slot for gold.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;
using BelvoTix;

public class RunePanelController : MonoBehaviourBase
{
    public GameObject contentPanel;

    public Text runeBuffText;

    public UIPanelBase buyRunePanel;

    public UIPanelBase selectRunePanel;

    public GameObject compositeRunePanel;

    public GameObject compositeNeedPanel;

    Dictionary<RuneCategory, string> _runeImages;
    /// <summary>
    /// Built on first access. The Add calls go back through this getter but find the field already
    /// assigned, so they fill the same dictionary.
    /// </summary>
    public Dictionary<RuneCategory, string> runeImages
    {
        get
        {
            if (_runeImages == null)
            {
                _runeImages = new Dictionary<RuneCategory, string>();
                runeImages.Add(RuneCategory.Attack, "Graphics/UI/rune-power");
                runeImages.Add(RuneCategory.AttackSpeed, "Graphics/UI/rune-attack-speed");
                runeImages.Add(RuneCategory.Life, "Graphics/UI/rune-life");
                runeImages.Add(RuneCategory.MoveSpeed, "Graphics/UI/rune-speed");
            }

            return _runeImages;
        }
    }

    void Start()
    {

    }

    public void Init()
    {
        var userData = GlobalManager.getUserData();
        // RuneSelectPanelController finds this component and reads currentRunePage to know which
        // page it edits.
        currentRunePage = userData.SelectRunePage;

        // The handler captures the userData object read at the start of Init and redraws from that
        // object's RunesAvaiable list.
        this.buyRunePanel.GetComponent<RuneBuyPanelController>().onBuySuccessed += () => {

            this.showAvaialbeRunes(userData.RunesAvaiable);
        };

        // Plain assignment replaces any earlier handler. The active check skips the redraw while
        // this screen is hidden.
        this.compositeNeedPanel.GetComponent<CompositeRuneNeedPanel>().onGetNewRune = () =>
        {
            if (this.gameObject.activeInHierarchy)
                this.showAvaialbeRunes(userData.RunesAvaiable);
        };
        selectRunePanel.GetComponent<RuneSelectPanelController>().onUpdated += () =>
        {
            this.loadData();
        };

        this.loadData();
    }

    public void Close()
    {
        playSoundEffect("sound-ui-opera");
        this.gameObject.SetActive(false);
    }

    public void ShowBuyRunePanel()
    {
        buyRunePanel.Show();
        // Init runs after Show and builds the rows only on its first call.
        buyRunePanel.GetComponent<RuneBuyPanelController>().Init(this.runeImages);
    }

    public void ShowCompositeRunePanel()
    {
        this.compositeRunePanel.GetComponent<UIPanelBase>().Show();
    }

    public void loadData()
    {
        var userData = GlobalManager.getUserData();
        var datas = GameData.getAllData<RuneData>();

        // Ensures at least one page exists, so index 0 of userData.Runes can be read below;
        // nothing is saved here.
        if (userData.Runes == null || userData.Runes.Count == 0)
        {
            userData.Runes = new List<List<UserRune>>();
            userData.Runes.Add(new List<UserRune>());
        }

        // Slots are the RuneItem children already under contentPanel; each one's Index is matched
        // against UserRune.Index on the current page.
        var runeItems = this.contentPanel.GetComponentsInChildren<RuneItem>();
        List<RuneData> runeListInUse = new List<RuneData>();
        foreach (var item in runeItems)
        {
            var isUnLock = this.IsUnlock(item.Index);

            var imageName = string.Empty;
            if (userData.Runes != null && userData.Runes.Count > 0)
            {
                var userRune = userData.Runes[currentRunePage].Find(r => r.Index == item.Index);
                // A RuneID of 0 or less counts as an empty slot and leaves imageName empty.
                if (userRune != null && userRune.RuneID > 0)
                {
                    var rune = datas.Find(r => r.ID == userRune.RuneID);
                    runeListInUse.Add(rune);
                    imageName = rune.Image;
                }
            }

            item.SetData(isUnLock, imageName);
            item.onRuneClicked += this.onRuneItemClicked;
        }

        this.ShowPageInfo();
        this.showBuffInfo(runeListInUse);
        this.showAvaialbeRunes(userData.RunesAvaiable);
    }

    void ShowPageInfo()
    {
        // The page list is rebuilt from scratch on each call, one entry per page in
        // userData.Runes, labelled from 1; three pages show 1, 2, 3.
        this.pageContent.RemoveAllChildren();

        UserData userData = GlobalManager.getUserData();

        int index = 0;
        if (userData.Runes != null)
        {
            foreach (var userRunes in userData.Runes)
            {
                GameObject runePageGo = GameObject.Instantiate(runePageItemPrefab, pageContent.transform);
                RunePageItem runePageItem = runePageGo.GetComponent<RunePageItem>();
                runePageItem.page = index;
                runePageItem.txtPage.text = (index + 1).ToString();

                // The selected page is drawn fully opaque and the others at 0.7 alpha.
                if (index == userData.SelectRunePage)
                {
                    runePageItem.image.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    runePageItem.image.color = new Color(1, 1, 1, 0.7f);
                }

                index++;
            }
        }
    }

    #region

    public GameObject runeCountItemPrefab;
    public GameObject runeCountContent;

    public GameObject pageContent;
    public GameObject runePageItemPrefab;

    [NonSerialized]
    public int currentRunePage = 0;

    public Toggle pageToggle;

    [NonSerialized]
    public bool isToggleDefault = false;

    public Text attackRuneCountText;
    public Text attacSpeedkRuneCountText;
    public Text lifeRuneCountText;
    public Text speedRuneCountText;
    public Text superAttackRuneCountText;
    public Text superAttacSpeedkRuneCountText;
    public Text superLifeRuneCountText;
    public Text superSpeedRuneCountText;

    /// <summary>
    /// Adds one count row per rune definition, including runes the player has none of.
    /// </summary>
    void showAvaialbeRunes(List<UserRuneCount> runeCount)
    {
        this.runeCountContent.RemoveAllChildren();
        var runeDatas = GameData.getAllData<RuneData>();

        foreach (var runeData in runeDatas)
        {
            var go = GameObject.Instantiate(runeCountItemPrefab, runeCountContent.transform);
            var item = go.GetComponent<RuneCountItem>();
            var value = getRuneCountString(runeCount, runeData.ID);
            item.icon.sprite = Resources.Load<Sprite>(runeData.Image);
            item.txtCount.text = value;
        }
    }

    /// <summary>
    /// A stock entry with Count 3 gives " x 3"; a rune with no entry gives " x 0".
    /// </summary>
    string getRuneCountString(List<UserRuneCount> runeCount, int runeId)
    {
        var result = 0;
        var usedRuneCount = runeCount.FirstOrDefault(r => r.RuneID == runeId);
        if (usedRuneCount != null)
            result = usedRuneCount.Count;
        return " x " + result.ToString();
    }
    #endregion

    void showBuffInfo(List<RuneData> runeListInUse)
    {
        // With nothing equipped, fixed text 113 is shown in place of an empty bonus list.
        if (runeListInUse.Count == 0)
        {
            this.runeBuffText.text = GameData.getText("113");
            return;
        }    

        // calcRuneBuff sums RuneValue per category; two Attack runes worth 5 and 10 give one line
        // "+15".
        Dictionary<RuneCategory, double> runeBuff = new Dictionary<RuneCategory, double>();
        foreach (var rune in runeListInUse)
        {
            calcRuneBuff(rune, runeBuff);
        }

        StringBuilder sb = new StringBuilder();
        foreach (var key in runeBuff.Keys)
        {
            switch (key)
            {
                case RuneCategory.Attack:
                    sb.AppendFormat(GameData.getText("25") + " +{0}\r\n", runeBuff[key]);
                    break;
                case RuneCategory.AttackSpeed:
                    // The speed categories are multiplied by 100 and shown with two decimals, so
                    // 0.05 prints as "+5.00%"; Attack and Life print the raw sum.
                    sb.AppendFormat(GameData.getText("27") + " +{0:F2}%\r\n", runeBuff[key]*100);
                    break;
                case RuneCategory.Life:
                    sb.AppendFormat(GameData.getText("24") + " +{0}\r\n", runeBuff[key]);
                    break;
                case RuneCategory.MoveSpeed:
                    sb.AppendFormat(GameData.getText("26") + " +{0:F2}%\r\n", runeBuff[key]*100);
                    break;
                default:
                    break;
            }
        }

        this.runeBuffText.text = sb.ToString();
    }


    void calcRuneBuff(RuneData rune,Dictionary<RuneCategory,double> runeBuff)
    {
        var runeCategory = (RuneCategory)rune.Category;
        if (runeBuff.ContainsKey(runeCategory))
            runeBuff[runeCategory] = runeBuff[runeCategory] + rune.RuneValue;
        else
            runeBuff[runeCategory] = rune.RuneValue;
    }

    bool IsUnlock(int index)
    {
        var userData = GlobalManager.getUserData();
        // Level unlocks slots by index: at Level 3, indices 0, 1 and 2 are open. Any other slot
        // counts only through BeforeRunes, the list of slots bought with gold.
        if (userData.Level > index)
        {
            return true;
        }

        if (userData.BeforeRunes != null && userData.BeforeRunes.FirstOrDefault(a => a == index) != default(int))
        {
            return true;
        }

        return false;
    }

    void onRuneItemClicked(int index,RuneItem runeItem)
    {
        this.playSoundEffect("sound-ui-opera");
        var userData = GlobalManager.getUserData();
        if (this.IsUnlock(index))
        {
            // An unlocked slot opens the select panel for this slot index.
            selectRunePanel.Show();
            selectRunePanel.GetComponent<RuneSelectPanelController>().Init(index);
        }
        else
        {
            // The price grows by 50 per slot: index 2 is level 3 and costs 100 + 2 × 50 = 200
            // gold.
            var level = index + 1;
            var needGold = 100 + (level - 1) * 50;
            TipsUtils.ShowConifrmPanel(string.Format(GameData.getText("196"), level) + "\n" + string.Format(GameData.getText("208"), needGold), () => 
            {
                // Gold is checked against the user data read when the slot was clicked, not when
                // the dialog is confirmed.
                if (userData.Gold >= needGold)
                {
                    if (runeItem != null)
                    {
                        // The slot is shown as unlocked and empty at once, without a full reload.
                        runeItem.SetData(true, string.Empty);
                    }

                    // BeforeRunes is updated on a fresh read of user data before AddGold deducts
                    // the price.
                    var updateUserData = GlobalManager.getUserData();
                    if (updateUserData.BeforeRunes != null)
                    {
                        updateUserData.BeforeRunes.Add(index);
                    }
                    else
                    {
                        updateUserData.BeforeRunes = new List<int>() { index };
                    }
                    GlobalManager.AddGold(-needGold);
                }
                else
                {
                    // When gold is short, a second dialog offers to open the store.
                    TipsUtils.ShowConifrmPanel(GameData.getText("184"), () =>
                    {
                        var mainUIController = GameObject.FindObjectOfType<MainUIController>();
                        mainUIController.ShowStorePanel(0);
                    }, () => { }, true);
                }
            }, () => { }, true);
        }
    }
}
