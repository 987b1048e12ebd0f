/*
 * Drives one store entry tied to a charge point ID. Start reads the charge point's currency
 * category and shows either an ad button with the twinkle animation running or a paid button with
 * it stopped. SetProduct or MiguSetProduct records the product ID and callback. Buy then spends
 * gold or gems directly, hands real-money purchases to EventHandle.Payment with a generated order
 * number, or plays a rewarded video for ad entries.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class StorePanelItem : MonoBehaviour
{
    [NonSerialized]
    public int chargePointID;
    public Text txtTitle;
    public Image image;
    public Text txtDes;
    public Text txtPrice;
    public Text labRepeat;
    public int chargeCategory;
    private string m_ProductID;
    private Action<string> m_PurchaseCallback;
    public Purchaser purchaser;
    public Image btnIcon;
    public Animator twinkle;
    public Image buttonImage;

    public Button adsButton;
    public Text adsText;

    public Button rmbButton;
    public Text rmbText;

    /// <summary>
    /// If no charge point data exists for chargePointID, the buttons keep their scene state.
    /// </summary>
    private void Start()
    {
        ChargePointData currentData = GameData.getSingleData<ChargePointData>(chargePointID);

        if (currentData != null)
        {
            CurrentCategory currentCategory = (CurrentCategory)currentData.CurrencyCategory;

            if (currentCategory == CurrentCategory.Ads)
            {
                // Ad entries animate the twinkle and use the yellow bar sprite; the paid branch
                // freezes the animator with speed 0.
                twinkle.speed = 1;
                buttonImage.sprite = Resources.Load<Sprite>("Graphics/GUI Kit/00_Common/gage_progressbar_yellow");

                adsButton.gameObject.SetActive(true);

                rmbButton.gameObject.SetActive(false);
            }
            else
            {
                adsButton.gameObject.SetActive(false);

                rmbButton.gameObject.SetActive(true);

                twinkle.speed = 0;
            }
        }
    }

    public void MiguSetProduct(string pId, Action<string> purchaseCallback)
    {
        
        m_ProductID = pId;
        m_PurchaseCallback = purchaseCallback;

        btnIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike MiguSetProduct, this puts the store's localized price string on the paid button and
    /// takes the ID from the product definition.
    /// </summary>
    public void SetProduct(Product p, Action<string> purchaseCallback)
    {
        rmbText.text = p.metadata.localizedPriceString;
        m_ProductID = p.definition.id;
        m_PurchaseCallback = purchaseCallback;

        btnIcon.gameObject.SetActive(false);
    }

    public void SetPendingTime(int secondsRemaining)
    {
    }

    public void Buy()
    {
        ChargePointData currentData = GameData.getSingleData<ChargePointData>(chargePointID);

        if (currentData != null)
        {
            UserData user = GlobalManager.getUserData();
            double price = currentData.Price;
            CurrentCategory currentCategory = (CurrentCategory)currentData.CurrencyCategory;

            switch (currentCategory)
            {
                case CurrentCategory.Gold:
                    // The balance is compared with the full double price, while the amount
                    // deducted is the price cast to int; success is then reported to the purchaser
                    // with the charge point ID as a string.
                    if (user.Gold >= price)
                    {
                        GlobalManager.AddGold(-(int)price);
                        purchaser.MiGuBuySuccess(chargePointID.ToString());
                    }
                    else
                    {
                        // The shortage message is looked up in GameData by text ID.
                        TipsManager.Show(GameData.getText("60"), null);
                    }
                    break;
                case CurrentCategory.Gem:
                    if (user.CurrencyGem >= price)
                    {
                        GlobalManager.AddCurrencyGem(-(int)price);
                        purchaser.MiGuBuySuccess(chargePointID.ToString());
                    }
                    else
                    {
                        TipsManager.Show(GameData.getText("226"), null);
                    }
                    break;
                case CurrentCategory.RMB:
                    GlobalManager.CommodityID = m_ProductID;
                    GlobalManager.CommodityName = currentData.Title;
                    // Prices for this category are in hundredths: a Price of 600 is passed on as
                    // 6.0.
                    GlobalManager.CommodityPrice = price / 100.00;
                    // The order number is "10", then the current UTC file time (100-nanosecond
                    // intervals since 1601), then a random number from 0 to 99999 padded to five
                    // digits, so 42 becomes "00042".
                    GlobalManager.CommodityOrder = "10" + System.DateTime.Now.ToFileTimeUtc() + UnityEngine.Random.Range(0, 100000).ToString().PadLeft(5, '0');
                    {
                        EventHandle handle = FindObjectOfType<EventHandle>();
                        // Payment receives the values just stored in GlobalManager, plus the
                        // user's OpenId and name.
                        handle.Payment(GlobalManager.CommodityID, GlobalManager.CommodityName, GlobalManager.CommodityPrice, GlobalManager.CommodityOrder, user.OpenId.ToString(), user.Name);
                    }
                    break;
                case CurrentCategory.Ads:
                    // Playback starts only once a video is loaded; the Store category and this
                    // charge point ID are stored on AdsMain before it starts.
                    if (AdsMain.isLoadVideo)
                    {
                        try
                        {
                            AdsMain.adsCategory = ADSSceneCategory.Store;

                            AdsMain.chargePointID = chargePointID;

                            AdsMain.PlayAdvertising(AdvertisementType.视频);
                        }
                        catch (Exception e)
                        {
                            // An exception while starting playback is appended to the text of the
                            // AdsMain instance in the scene, if there is one.
                            AdsMain adsMain = FindObjectOfType<AdsMain>();
                            if (adsMain != null)
                            {
                                adsMain.t.text += e.ToString();
                            }
                        }
                    }
                    else
                    {
                        TipsManager.Show("广告加载中!", null);
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The entry is visible only while AdsMain.isLoadVideo is true.
    /// </summary>
    internal void SetAdsProduct(ChargePointData data)
    {
        txtTitle.text = data.Title;
        txtDes.text = data.Description;

        // The ad label is fixed text rather than a price, and btnIcon is shown, which SetProduct
        // and MiguSetProduct hide.
        adsText.text = "免费领取";

        btnIcon.gameObject.SetActive(true);

        if (AdsMain.isLoadVideo)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
