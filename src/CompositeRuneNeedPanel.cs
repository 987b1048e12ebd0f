/*
 * ShowNeed loads the rune and lists each requirement as owned/needed or as a gold text, enabling
 * the button only when all are met. Composite checks that rule again, subtracts every rune and
 * gold cost and grants one rune. It then redraws through ShowNeed and fires onGetNewRune. The rune
 * field links the two, so ShowNeed must run before Composite.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What making a rune needs (its RuneComposites: runes by id, or gold) and the make button, which
/// spends them and adds the rune.
/// </summary>
public class CompositeRuneNeedPanel : MonoBehaviour
{
    public Text txtNeed;
    public Button btnComposite;
    [NonSerialized] public Action onGetNewRune;

    private RuneData rune;

    public void ShowNeed(int runeID)
    {
        rune = GameData.getSingleData<RuneData>(runeID);
        UserData user = GlobalManager.getUserData();
        string text = string.Empty;
        foreach (RuneCompositeData need in rune.RuneComposites)
        {
            // Remark holds the rune id of a rune requirement; any other category is displayed and
            // charged as gold.
            if ((ThingCategory)need.RuneCompositeCategory == ThingCategory.Rune)
            {
                text += GameData.getSingleData<RuneData>(Convert.ToInt32(need.Remark)).Title + " " + Owned(user, need) + "/" + need.Count + "\n";
            }
            else
            {
                text += string.Format(GameData.getText("208"), need.Count) + "\n";
            }
        }
        txtNeed.text = text;
        btnComposite.interactable = CanMake(user);
        gameObject.SetActive(true);
    }

    public void Composite()
    {
        UserData user = GlobalManager.getUserData();
        // A null rune means ShowNeed never ran; the check repeats because stock may have changed
        // since the button state was set.
        if (rune == null || !CanMake(user))
        {
            return;
        }
        foreach (RuneCompositeData need in rune.RuneComposites)
        {
            if ((ThingCategory)need.RuneCompositeCategory == ThingCategory.Rune)
            {
                GlobalManager.AddRune(Convert.ToInt32(need.Remark), -need.Count);
            }
            else
            {
                GlobalManager.AddGold(-need.Count);
            }
        }
        GlobalManager.AddRune(rune.ID, 1);
        ShowNeed(rune.ID);
        if (onGetNewRune != null)
        {
            onGetNewRune();
        }
    }

    static int Owned(UserData user, RuneCompositeData need)
    {
        // A rune missing from RunesAvaiable counts as 0 owned: needing 3 with none listed shows
        // 0/3 and blocks making.
        UserRuneCount count = user.RunesAvaiable.FirstOrDefault(r => r.RuneID == Convert.ToInt32(need.Remark));
        return count == null ? 0 : count.Count;
    }

    bool CanMake(UserData user)
    {
        return rune.RuneComposites.All(need => (ThingCategory)need.RuneCompositeCategory == ThingCategory.Rune
            ? Owned(user, need) >= need.Count
            : user.Gold >= need.Count);
    }
}
