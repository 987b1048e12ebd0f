/*
 * Rebuilds the store list each time the panel is enabled, creating one item per ChargePointData
 * except non-repeatable points the user has already bought. Return hides the panel. onBuySuccess
 * is a hook that other panels, such as SkillLevelUpPanel, set so they can refresh after a
 * purchase.
 */
using System;
using System.Collections.Generic;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class StorePanel : MonoBehaviourBase
{
    public Transform content;
    public GameObject storePanelItemPrefab;
    public Action onBuySuccess;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        InitList();
    }

    public void InitList()
    {
        // Clearing first stops repeated enables from stacking duplicate items.
        GameObjectEx.RemoveAllChildren(content.gameObject);
        List<ChargePointData> allChargePointData = GameData.getAllData<ChargePointData>();
        UserData userData = GlobalManager.getUserData();
        foreach (var item in allChargePointData)
        {
            // Repeatable points are always listed; a non-repeatable one is hidden only once its ID
            // appears in BoughtNotRepeatChargePoint.
            if (item.IsRepeat ==false && userData.BoughtNotRepeatChargePoint != null && userData.BoughtNotRepeatChargePoint.Contains(item.ID))
            {
                continue;
            }
            GameObject go = GameObject.Instantiate(storePanelItemPrefab, content);
            StorePanelItem itemPanel = go.GetComponent<StorePanelItem>();
            itemPanel.txtTitle.text = item.Title;
            itemPanel.image.sprite = Resources.Load<Sprite>(item.Image);
            itemPanel.txtDes.text = item.Description;
            // Price is stored in hundredths of the displayed unit, so a Price of 600 shows as ¥6.
            itemPanel.rmbText.text = "¥" + (item.Price / 100.0).ToString();
            itemPanel.chargePointID = item.ID;
            // The one-time label appears only on non-repeatable points.
            if (item.IsRepeat ==false)
            {
                itemPanel.labRepeat.gameObject.SetActive(true);
            }
            else
            {
                itemPanel.labRepeat.gameObject.SetActive(false);
            }
        }
    }

    public void Return()
    {
        gameObject.SetActive(false);
        playSoundEffect("sound-ui-opera");
    }

    // Update is called once per frame
    void Update()
    {
    }

    private delegate void EndAction();
}
