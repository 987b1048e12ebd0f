/*
 * Lists every rune definition with the player's count and lets the chosen slot on the current page
 * be filled with a rune or emptied. Init builds the rows once and, on each call, refreshes counts
 * and rewires the select or unequip buttons for the given slot index. onRuneSelected and
 * unequipRune move one rune between the page's slot list and RunesAvaiable, save, raise onUpdated
 * so RunePanelController reloads, and hide the panel. The current page is read from the
 * RunePanelController found in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;
using BelvoTix;

public class RuneSelectPanelController : UIPanelBase
{
    public GameObject RuneSelectPrefab;

    public GameObject layoutPanel;

    public Button unequipButton;

    List<RuneData> _runeDatas;

    public Action onUpdated;

    List<RuneSelectItem> items = new List<RuneSelectItem>();

    public void Init(int index)
    {
        // Rune definitions are fetched once and reused on every later call.
        if (_runeDatas == null)
            _runeDatas = GameData.getAllData<RuneData>();

        var userData = GlobalManager.getUserData();

        var runePanelController=GameObject.FindObjectOfType<RunePanelController>();
        UserRune equipedRune = null;
        if (userData.Runes != null && userData.Runes.Count > 0)
        {
            equipedRune = userData.Runes[runePanelController.currentRunePage].FirstOrDefault(r => r.Index == index);
        }

        // Rows are created only while the layout is empty; items keeps them so later calls reuse
        // the same rows.
        if (this.layoutPanel.GetChildren().Count == 0)
        {
            foreach (var runeData in _runeDatas)
            {
                var go = GameObject.Instantiate(RuneSelectPrefab, Vector3.zero, Quaternion.identity);
                go.transform.SetParent(this.layoutPanel.transform,false);
                var item= go.GetComponent<RuneSelectItem>();
                item.descText.text = runeData.Description;
                item.titleText.text = runeData.Title;
                item.data = runeData;
                this.items.Add(item);
            }
        }

        foreach (var item in this.items)
        {
            int value = 0;
            var total = userData.RunesAvaiable.FirstOrDefault(r => r.RuneID == item.data.ID);
            // A rune with no stock entry is skipped, so its row keeps the text, image and buttons
            // set on an earlier call.
            if (total == null)
                continue;
            
            value = total.Count;
            item.countText.text = "x " + value.ToString();
            item.runeImage.sprite = Resources.Load<Sprite>(item.data.Image);

            var isEquiped = equipedRune != null && equipedRune.RuneID == item.data.ID;
            if (isEquiped)
            {
                //有装备进行显示
                item.selectButton.gameObject.SetActive(false);
                item.unequipButton.gameObject.SetActive(true);

                // Rows are reused for different slot indices, so old listeners are cleared first;
                // otherwise a click would also act on a slot from an earlier call.
                item.unequipButton.onClick.RemoveAllListeners();
                item.unequipButton.onClick.AddListener(() => this.unequipRune(index));
            }
            else
            {
                //没装备进行显示
                item.selectButton.gameObject.SetActive(true);
                item.unequipButton.gameObject.SetActive(false);
                //单独文字数量大于数量等于0时不可用
                if (value > 0)
                {
                    item.selectButton.interactable = true;
                    item.selectButton.onClick.RemoveAllListeners();
                    item.selectButton.onClick.AddListener(() =>
                        onRuneSelected(item.data, index));
                }
                else
                {
                    // With zero stock the button is only disabled, and any earlier listener stays
                    // attached.
                    item.selectButton.interactable = false;
                }
            }
        }
    }

    public void AddRune()
    {
        // Equips the first listed rune into slot 0.
        this.onRuneSelected(this.items[0].data, 0);
    }

    void onRuneSelected(RuneData data, int index)
    {
        //在符文对应镶嵌位置上再镶嵌页面添加选择的符文
        //修改进入的符文列表
        var userData = GlobalManager.getUserData();

        var runePanelController = GameObject.FindObjectOfType<RunePanelController>();
        UserRune equipedRune = null;
        if (userData.Runes != null && userData.Runes.Count > 0)
        {
            equipedRune = userData.Runes[runePanelController.currentRunePage].FirstOrDefault(r => r.Index == index);
        }
        // A rune already in the slot goes back to stock first. If the slot holds A with A at stock
        // 2 and B at stock 1 is chosen, A ends at 3 and B at 0.
        if (equipedRune != null)
        {
            userData.Runes[runePanelController.currentRunePage].Remove(equipedRune);
            userData.RunesAvaiable.First(r => r.RuneID == equipedRune.RuneID).Count += 1;
        }
        // Needs the current page to exist in userData.Runes; the check above only guards the
        // lookup, not this Add.
        userData.Runes[runePanelController.currentRunePage].Add(new UserRune()
        {
            Index = index,
            RuneID = data.ID
        });

        userData.RunesAvaiable.First(r => r.RuneID == data.ID).Count -= 1;
        GlobalManager.saveUserData(userData);

        if (this.onUpdated != null)
            this.onUpdated();

        this.Hide();
    }

    void unequipRune(int index)
    {
        var userData = GlobalManager.getUserData();

        var runePanelController = GameObject.FindObjectOfType<RunePanelController>();

        var userRune = userData.Runes[runePanelController.currentRunePage].Find(r => r.Index == index);
        userData.Runes[runePanelController.currentRunePage].Remove(userRune);
        // Unequip buttons are wired only for rows whose rune was found equipped in this slot, and
        // the removed rune is returned to stock by one.
        userData.RunesAvaiable.First(r => r.RuneID == userRune.RuneID).Count += 1;
        GlobalManager.saveUserData(userData);

        // Shows tip text 102 after saving and before onUpdated redraws the rune screen.
        TipsManager.Show(GameData.getText("102"));

        if (this.onUpdated != null)
            this.onUpdated();

        this.Hide();
    }
}
