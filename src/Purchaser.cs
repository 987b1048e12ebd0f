using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Store side of purchases, on the store panel next to StorePanel (which it sets up: money products
/// by charge point id, ad products) and on an object of its own in Main, which the pay and ad answers
/// find while the store is closed: grants a charge point's things once it is paid or its ad was watched.
/// </summary>
public class Purchaser : MonoBehaviour
{
    void OnEnable()
    {
        Display(null);
    }

    public void AllMerchandiseDisplayed()
    {
        Display(null);
    }

    /// <summary>
    /// Shows only the charge points of one ChargeCategory.
    /// </summary>
    public void PartialCategoryDisplayCommodities(int category)
    {
        Display(category);
    }

    void Display(int? category)
    {
        StorePanel storePanel = GetComponent<StorePanel>();
        // Only the store panel's own Purchaser lists goods.
        if (storePanel == null)
        {
            return;
        }
        storePanel.InitList();
        foreach (StorePanelItem item in storePanel.content.GetComponentsInChildren<StorePanelItem>(true))
        {
            ChargePointData data = GameData.getSingleData<ChargePointData>(item.chargePointID);
            item.purchaser = this;
            item.chargeCategory = data.ChargeCategory;
            CurrentCategory currency = (CurrentCategory)data.CurrencyCategory;
            if (currency == CurrentCategory.RMB)
            {
                // The product id is the charge point id; a paid order comes back to MiGuBuySuccess.
                item.MiguSetProduct(data.ID.ToString(), MiGuBuySuccess);
            }
            else if (currency == CurrentCategory.Ads)
            {
                item.SetAdsProduct(data);
            }
            if (category != null && data.ChargeCategory != category)
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A paid (or given) charge point, by its id as text, e.g. "16".
    /// </summary>
    public void MiGuBuySuccess(string productId)
    {
        Grant(GameData.getAllData<ChargePointData>().FirstOrDefault(c => c.ID.ToString() == productId));
    }

    /// <summary>
    /// The video of an ad product was watched.
    /// </summary>
    public void AdsFinished(int chargePointID)
    {
        Grant(GameData.getSingleData<ChargePointData>(chargePointID));
    }

    void Grant(ChargePointData data)
    {
        if (data == null)
        {
            return;
        }
        if (data.Things != null)
        {
            foreach (ThingData thing in data.Things)
            {
                GlobalManager.AddThing(thing);
            }
        }
        UserData user = GlobalManager.getUserData();
        if (!data.IsRepeat)
        {
            if (user.BoughtNotRepeatChargePoint == null)
            {
                user.BoughtNotRepeatChargePoint = new List<int>();
            }
            if (!user.BoughtNotRepeatChargePoint.Contains(data.ID))
            {
                user.BoughtNotRepeatChargePoint.Add(data.ID);
            }
        }
        GlobalManager.saveUserData(user);
        StorePanel storePanel = GetComponent<StorePanel>();
        if (storePanel != null && storePanel.onBuySuccess != null)
        {
            storePanel.onBuySuccess();
        }
    }
}
