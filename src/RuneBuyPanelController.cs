/*
 * Builds one purchase row for each level-1 rune definition and, on a click, spends gold to add one
 * of that rune to the player's stock. Init fills the layout once with rows wired to buyRune.
 * buyRune checks gold and offers the store when short; otherwise it updates and saves user data,
 * deducts gold and shows a reward notice whose callback raises onBuySuccessed.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using BelvoTix;

public class RuneBuyPanelController : UIPanelBase
{
    public GameObject layoutPanel;

    public GameObject buyItemPrefab;

    public Action onBuySuccessed;

    /// <summary>
    /// Set only after every row is built, so later Init calls add no second set of rows.
    /// </summary>
    bool _isInited;

    /// <summary>
    /// The category-to-sprite-path map passed to Init, kept so buyRune can load the reward icon.
    /// </summary>
    Dictionary<RuneCategory, string> _runeImages;

    public void Init(Dictionary<RuneCategory, string> runeImages)
    {
        if (_isInited)
            return;

        var allDatas = GameData.getAllData<RuneData>().Where(a => a.Level == 1);
        this._runeImages = runeImages;
        foreach (var data in allDatas)
        {
            var go = GameObject.Instantiate(buyItemPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(this.layoutPanel.transform, false);

            var runeBuyItem = go.GetComponent<RuneBuyItem>();
            runeBuyItem.descText.text = data.Description;
            runeBuyItem.priceText.text = data.Price.ToString();
            // The category number is cast to RuneCategory, so the map needs an entry for every
            // category among the listed runes or the lookup throws.
            runeBuyItem.runeImage.sprite = Resources.Load<Sprite>(runeImages[(RuneCategory)data.Category]);
            runeBuyItem.buyButton.onClick.AddListener(() => buyRune(data));
        }

        _isInited = true;
    }

    void buyRune(RuneData data)
    {
        this.playSoundEffect("sound-ui-opera");
        var userData = GlobalManager.getUserData();
        // Gold equal to the price is enough to buy.
        if (userData.Gold < data.Price)
        {
            TipsUtils.ShowConifrmPanel(GameData.getText("184"), () => 
            {
                var mainUIController = GameObject.FindObjectOfType<MainUIController>();
                mainUIController.ShowStorePanel(0);
            }, () => { }, true);
            return;
        }

        // First needs an existing stock entry for this rune ID and throws without one; the save
        // happens before AddGold deducts the price.
        userData.RunesAvaiable.First(r => r.RuneID == data.ID).Count += 1;
        GlobalManager.saveUserData(userData);
        GlobalManager.AddGold(-data.Price);

        var content = new RewardContent()
        {
            Title =GameData.getText("95"),
            Tip = "购买成功！",
            Icon = Resources.Load<Sprite>(_runeImages[(RuneCategory)data.Category])
        };

        // onBuySuccessed is passed as the notice's callback, so listeners react only through that
        // callback.
        RewardsNotifyManager.Show(content, () => 
        {
            if (this.onBuySuccessed != null)
                this.onBuySuccessed();
        });
    }
}
