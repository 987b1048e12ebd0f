/*
 * Shows the result of one supply draw and grants it. Each time the panel is enabled it uses up one
 * draw from getCount, updates the remaining-draw label, then shows and grants thing through
 * AddThing, or hides the icon when thing is null. SuppliesLuckPanel sets thing and getCount before
 * activating it. ContinueButtonClick hides the panel. It then starts the next spin after half a
 * second while draws remain, or resets the luck panel once they are used up.
 */
using BelvoTix;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class SuppliesGetPanel : MonoBehaviourBase
    {
        [NonSerialized]
        public int getCount;
        public Image iconImage;
        public Text txtDes;
        [NonSerialized]
        public SuppliesItemData thing;
        public GameObject suppliesLuckPanel;
        public Text progress;
        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void OnEnable()
        {
            // getCount includes the draw being shown, so decrementing first gives what remains: in
            // a five-draw batch the first result shows "4/5" and the fifth leaves zero and clears
            // the label.
            getCount--;
            if (getCount > 0)
                progress.text = getCount.ToString() + "/5";
            else
                progress.text = string.Empty;

            if (thing != null)
            {
                iconImage.gameObject.SetActive(true);

                Sprite sp = Resources.Load<Sprite>(thing.ImageName);
                iconImage.sprite = sp;
                txtDes.text = thing.Description;
                AddThing(thing);
            }
            else
            {
                iconImage.gameObject.SetActive(false);
                txtDes.text = "啥也没得到！";
            }
            playSoundEffect("sound-ui-opera");
        }

        /// <summary>
        /// Grants the reward by category: gold, gems and shards go through GlobalManager counters.
        /// A Tank entry carries its tank ID in Remarks, unlocks the hero with that ID and saves the
        /// user data, even when no hero matches; other categories grant nothing.
        /// </summary>
        private void AddThing(SuppliesItemData thing)
        {
            switch (thing.ThingCategory)
            {
                case ThingCategory.Gold:
                    GlobalManager.AddGold(thing.ThingCount);
                    break;
                case ThingCategory.Gem:
                    GlobalManager.AddCurrencyGem(thing.ThingCount);
                    break;
                case ThingCategory.Shard:
                    GlobalManager.AddShareCount(thing.ThingCount);
                    break;
                case ThingCategory.Tank:
                    int tankID = (int)thing.Remarks;

                    UserData userData = GlobalManager.getUserData();

                    UserHeroData hero = userData.Heros.FirstOrDefault(h => h.ID == tankID);

                    if (hero != null)
                    {
                        hero.IsUnLocked = true;
                    }

                    GlobalManager.saveUserData(userData);
                    break;
             }
        }

        public void ContinueButtonClick()
        {
            gameObject.GetComponent<UIPanelBase>().Hide(false);

            // Zero means the last result of the batch was just shown, so the luck panel is
            // returned to its idle look instead of spinning again.
            if (getCount == 0)
            {
                SuppliesLuckPanel luckPanel = suppliesLuckPanel.GetComponent<SuppliesLuckPanel>();

                if (luckPanel != null)
                {
                    luckPanel.loadingPanel.SetActive(false);

                    luckPanel.RecoveDefaultState();
                }

                luckPanel.progress.text = string.Empty;
            }
            else
            {
                // Draws remain, so after half a second ShowAgain rolls and spins the luck panel
                // for the next one.
                Invoke("ShowAgain", 0.5f);
            }
        }

        private void ShowAgain()
        {
            SuppliesLuckPanel luckPanel = suppliesLuckPanel.GetComponent<SuppliesLuckPanel>();

            if (luckPanel != null)
            {
                luckPanel.RotateLuckPanel();
            }
        }
    }
}
