/*
 * Shows a preview of a tank in a chosen color with its unlock price, and on confirm spends gold to
 * add the color to the user's unlocked list. showPanel must run first, because it stores the
 * colorId, price and target item that tryToUnlockColor reads later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class ColorPreviewPanelController : UIPanelBase
    {
        private GameObject tankDisplayObj;

        private int colorId = 0;
        private int price = 0;
        private ColorSelectItem target;

        public Action onCanceled;
        public Action<int> onUnlocked;

        public Text costText;

        public Button btnBack;
        public Text title;


        public void showPanel(GameObject tank, Color color, int colorId, int price, ColorSelectItem target)
        {
            Show();

            this.tankDisplayObj = tank;
            this.colorId = colorId;
            this.price = price;
            this.target = target;

            // Recolors the passed tank object itself, so the caller's display changes while the
            // panel is open.
            tankDisplayObj.GetComponent<TankDisplay>().SetTankColor(color);

            costText.text = this.price.ToString();

            title.text = GameData.getText("65");
            btnBack.transform.Find("Text").GetComponent<Text>().text = GameData.getText("62");
        }


        public void onCancelClicked()
        {
            Hide(false);
            if (onCanceled != null)
            {
                onCanceled();
            }
        }

        public void onUnlockClicked()
        {
            tryToUnlockColor();
        }


        private void tryToUnlockColor()
        {
            UserData userData = GlobalManager.getUserData();
            // When gold is short, a confirm dialog offers the store at tab 0, and nothing is spent
            // or unlocked.
            if (userData.Gold < price)
            {
                TipsUtils.ShowConifrmPanel(GameData.getText("184"), () => {
                    MainUIController mainController = GameObject.FindObjectOfType<MainUIController>();
                    mainController.ShowStorePanel(0);
                }, () => {
                }, true);
                return;
            }

            // Colors can be null; the list is created on the first unlock.
            if (userData.Colors == null)
            {
                userData.Colors = new List<int>();
            }
            // The color is added before saving so the saved data includes it; duplicates are not
            // checked here.
            userData.Colors.Add(colorId);


            GlobalManager.AddGold(-price);
            GlobalManager.saveUserData(userData);
            Hide(true);

            if (onUnlocked != null)
            {
                onUnlocked(colorId);
            }

            TipsManager.Show(GameData.getText("61"), null);

            // The originating selection item is updated last, after the data is saved and
            // callbacks have run.
            target.showAsUnlock();
        }


    }
}
