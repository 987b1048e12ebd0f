/*
 * Drives the tank factory screen through a wrapping index into the full tank list from GameData.
 * The list is reloaded on every enable, and the index starts at the user's battle tank. Browse,
 * unlock and battle actions change the user data, save it through GlobalManager where needed, and
 * redraw through ShowTank, which also rebuilds the skill buttons and the skill-point text. Colour
 * items call OnColorClicked, which either applies an owned colour or goes through the preview
 * panel with apply and restore callbacks. The user may have no hero record for the shown tank;
 * ShowTank, RefreshSkillPoint, SetHeroColor and ToggleDecoration check for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tank factory: browse the tanks, unlock one, make it the battle tank; its skills (SkillPanel, whose
/// buttons open SkillLevelUpPanel); colours (bought ones are applied, others previewed in
/// ColorPreviewPanelController and bought there); decorations.
/// </summary>
public class TankSelectPanelUIController : UIPanelBase
{
    public Text txtTankName;
    public Text txtTankDes;
    public Text txtPrice;
    public Text txtSkillPoint;
    public Button btnBattle;
    public Button btnUnlock;
    public TankDisplay tankDisplay;
    public SkillPanel skillPanel;
    public SkillLevelUpPanel skillLevelUpPanel;
    public ColorPreviewPanelController colorPreviewPanel;
    public GameObject colorContent;
    public GameObject colorItemPrefab;

    /// <summary>
    /// NonSerialized keeps Unity from serializing this callback; hideFactoryPanel invokes it after
    /// hiding.
    /// </summary>
    [NonSerialized] public Action onClose;

    /// <summary>
    /// tanks and tankIndex are reset in OnEnable; the other methods assume tanks is non-empty and
    /// tankIndex is in range.
    /// </summary>
    private List<TankData> tanks;
    private int tankIndex;

    void OnEnable()
    {
        tanks = GameData.getAllData<TankData>();
        UserHeroData battleHero = GlobalManager.getUserData().Heros.FirstOrDefault(h => h.IsBattle);
        // FindIndex gives -1 when no hero is marked for battle or its tank is not in the list, and
        // Math.Max turns that into 0, the first tank.
        tankIndex = Math.Max(0, tanks.FindIndex(t => battleHero != null && t.ID == battleHero.ID));
        ShowColors();
        ShowTank();
    }

    public void hideFactoryPanel()
    {
        Hide();
        if (onClose != null)
        {
            onClose();
        }
    }

    public void NextTank()
    {
        // The index wraps forward: with 3 tanks, index 2 becomes (2+1)%3 = 0.
        tankIndex = (tankIndex + 1) % tanks.Count;
        ShowTank();
    }

    public void PreviousTank()
    {
        // Adding Count - 1 keeps the operand non-negative: with 3 tanks, index 0 becomes (0+2)%3 =
        // 2 rather than -1.
        tankIndex = (tankIndex + tanks.Count - 1) % tanks.Count;
        ShowTank();
    }

    UserHeroData Hero()
    {
        // Returns null when the user has no hero record for the shown tank.
        return GlobalManager.getUserData().Heros.FirstOrDefault(h => h.ID == tanks[tankIndex].ID);
    }

    void ShowTank()
    {
        TankData tank = tanks[tankIndex];
        UserHeroData hero = Hero();
        // A missing hero record counts as locked.
        bool unlocked = hero != null && hero.IsUnLocked;
        txtTankName.text = tank.Title;
        txtTankDes.text = tank.Description;
        // A tank without a BuyCondition shows an empty price.
        txtPrice.text = tank.BuyCondition == null ? string.Empty : tank.BuyCondition.MoneyCount.ToString();
        btnUnlock.gameObject.SetActive(!unlocked);
        btnBattle.gameObject.SetActive(unlocked);
        // The && short-circuit avoids reading hero.IsBattle when hero is null; the current battle
        // tank shows its button but disabled.
        btnBattle.interactable = unlocked && !hero.IsBattle;
        tankDisplay.SetTankColor(HeroColor(hero));
        RefreshSkillPanel();
        RefreshSkillPoint();
    }

    public void RefreshSkillPanel()
    {
        TankData tank = tanks[tankIndex];
        List<AbilityData> abilityDatas = GameData.getAllData<AbilityData>();
        List<SkillDescData> skills = new List<SkillDescData>();
        if (tank.Abilitys != null)
        {
            foreach (int categoryID in tank.Abilitys)
            {
                AbilityCategoryData category = GameData.getSingleData<AbilityCategoryData>(categoryID);
                // Desc lists levels in ascending order: abilities at levels 2, 1 and 3 give "Lv1",
                // "Lv2", "Lv3".
                skills.Add(new SkillDescData
                {
                    Title = category.Title,
                    PicName = category.PicName,
                    CategoryID = categoryID,
                    // One entry per level; SkillPanel takes the texts from Ability.
                    Desc = abilityDatas.Where(a => a.AbilityCategoryID == categoryID).OrderBy(a => a.Level).Select(a => "Lv" + a.Level).ToList()
                });
            }
        }
        // With no abilities, the panel is hidden and the return skips setData and the button
        // rebinding.
        skillPanel.gameObject.SetActive(skills.Count > 0);
        if (skills.Count == 0)
        {
            return;
        }
        skillPanel.setData(skills, tank);
        for (int i = 0; i < skills.Count; i++)
        {
            // Copying into a loop-local variable gives each lambda its own category; capturing i
            // would give every button the final value of i.
            int categoryID = skills[i].CategoryID;
            // Listeners are cleared first because this runs on every tank change; without it, the
            // previous tank's handlers would pile up on the same buttons.
            skillPanel.btns[i].onClick.RemoveAllListeners();
            skillPanel.btns[i].onClick.AddListener(() => ShowSkillLevelUp(categoryID));
        }
    }

    public void RefreshSkillPoint()
    {
        UserHeroData hero = Hero();
        txtSkillPoint.text = hero == null ? "0" : hero.SkillPoint.ToString();
    }

    void ShowSkillLevelUp(int categoryID)
    {
        // SkillLevelUpPanel reads both ids in OnEnable.
        skillLevelUpPanel.currentAbilityCategoryID = categoryID;
        skillLevelUpPanel.currentTankID = tanks[tankIndex].ID;
        // Turning the panel off and then on forces OnEnable to run again, even when it is already
        // open for another skill.
        skillLevelUpPanel.gameObject.SetActive(false);
        skillLevelUpPanel.gameObject.SetActive(true);
    }

    public void SetBattleTank()
    {
        UserData user = GlobalManager.getUserData();
        foreach (UserHeroData hero in user.Heros)
        {
            // Every hero is rewritten, so only records matching the shown tank's ID stay marked
            // for battle.
            hero.IsBattle = hero.ID == tanks[tankIndex].ID;
        }
        GlobalManager.saveUserData(user);
        ShowTank();
    }

    /// <summary>
    /// Buys the tank with the gold or gems of its BuyCondition; too little offers the store.
    /// </summary>
    public void UnlockTank()
    {
        BuyCondition condition = tanks[tankIndex].BuyCondition;
        int price = condition == null ? 0 : condition.MoneyCount;
        UserData user = GlobalManager.getUserData();
        // Gems are charged only when the category is Gem; every other case, including a missing
        // BuyCondition priced at 0, goes through gold.
        if (condition != null && condition.MoneyCategory == (int)CurrentCategory.Gem)
        {
            if (user.CurrencyGem < price)
            {
                // With too few gems, a confirm box opens whose OK calls ShowStorePanel(2), and the
                // return comes before any charge; the gold branch below does the same with 0.
                TipsUtils.ShowConifrmPanel(GameData.getText("199"), () => FindObjectOfType<MainUIController>().ShowStorePanel(2), null, true);
                return;
            }
            GlobalManager.AddCurrencyGem(-price);
        }
        else
        {
            if (user.Gold < price)
            {
                TipsUtils.ShowConifrmPanel(GameData.getText("184"), () => FindObjectOfType<MainUIController>().ShowStorePanel(0), null, true);
                return;
            }
            GlobalManager.AddGold(-price);
        }
        Hero().IsUnLocked = true;
        GlobalManager.saveUserData(user);
        ShowTank();
    }

    /// <summary>
    /// Puts an unlocked decoration on the shown tank, or takes it off.
    /// </summary>
    public void ToggleDecoration(int decorationID)
    {
        UserData user = GlobalManager.getUserData();
        UserHeroData hero = Hero();
        // Only decorations the user owns can be toggled; a missing hero or a missing owned list
        // does nothing.
        if (hero == null || user.Decorations == null || !user.Decorations.Contains(decorationID))
        {
            return;
        }
        if (hero.CurrentDecorations == null)
        {
            hero.CurrentDecorations = new List<int>();
        }
        // Remove returns false when the ID is absent, so it is added instead: with the list [5],
        // toggling 5 gives [], and toggling again gives [5].
        if (!hero.CurrentDecorations.Remove(decorationID))
        {
            hero.CurrentDecorations.Add(decorationID);
        }
        GlobalManager.saveUserData(user);
    }

    void ShowColors()
    {
        // The list is rebuilt from scratch on each enable, so the lock icons match current
        // ownership.
        colorContent.RemoveAllChildren();
        foreach (ColorData data in GameData.getAllData<ColorData>())
        {
            ColorSelectItem item = Instantiate(colorItemPrefab, colorContent.transform).GetComponent<ColorSelectItem>();
            item.data = data;
            item.colorImage.color = ColorUtils.hexToColor(data.Color);
            item.lockImage.SetActive(!IsColorUnlocked(data));
            item.onClicked = OnColorClicked;
        }
    }

    bool IsColorUnlocked(ColorData data)
    {
        List<int> colors = GlobalManager.getUserData().Colors;
        // A price of 0 makes a colour free without it being in the owned list.
        return data.Price == 0 || (colors != null && colors.Contains(data.ID));
    }

    void OnColorClicked(ColorSelectItem item)
    {
        if (IsColorUnlocked(item.data))
        {
            SetHeroColor(item.data.ID);
            return;
        }
        // The callbacks are reassigned on each click: buying applies the colour, and cancelling
        // repaints the display with the hero's saved colour to undo the preview.
        colorPreviewPanel.onUnlocked = SetHeroColor;
        colorPreviewPanel.onCanceled = () => tankDisplay.SetTankColor(HeroColor(Hero()));
        colorPreviewPanel.showPanel(tankDisplay.gameObject, ColorUtils.hexToColor(item.data.Color), item.data.ID, item.data.Price, item);
    }

    void SetHeroColor(int colorID)
    {
        UserHeroData hero = Hero();
        // Colours apply only to an unlocked tank; otherwise the call is ignored and the display
        // stays as it is.
        if (hero == null || !hero.IsUnLocked)
        {
            return;
        }
        hero.CurrentColorID = colorID;
        GlobalManager.saveUserData(GlobalManager.getUserData());
        tankDisplay.SetTankColor(HeroColor(hero));
    }

    static Color HeroColor(UserHeroData hero)
    {
        ColorData data = hero == null ? null : GameData.getSingleData<ColorData>(hero.CurrentColorID);
        // White is the fallback when there is no hero or the colour lookup yields null.
        return data == null ? Color.white : ColorUtils.hexToColor(data.Color);
    }
}
