/*
 * Represents one selectable flag in the flag list. Clicking it hides the owning panel and saves
 * the flag's sprite name to PlayerPrefs. When a SplashUIController is present on the UI object, it
 * also shows the same flag on that controller's flag button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class FlagImage : MonoBehaviourBase
    {
        public Image flagImage;
        /// <summary>
        /// Assigned at runtime by the panel that spawns this item; ImageClick throws if it is still
        /// unset.
        /// </summary>
        [System.NonSerialized]
        public GameObject flagPanel;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }
        /// <summary>
        /// The sprite name is stored as it is and reloaded from Graphics/Flags; it finds the same
        /// sprite because FlagPanel fills these items from that same Resources folder.
        /// </summary>
        public void ImageClick()
        {
            string imageName = flagImage.sprite.name;
            flagPanel.GetComponent<UIPanelBase>().Hide(false);
            print(imageName);
            
            PlayerPrefs.SetString(GlobalManager.playerImagePrefKey, imageName);
            // If there is no UI object or no controller on it, the choice is still saved but no
            // button is updated.
            GameObject ui = GameObject.Find("UI");
            if (ui != null)
            {
                SplashUIController uiController = ui.GetComponent<SplashUIController>();
                if (uiController != null)
                {
                    uiController.btnFlag.GetComponent<Image>().sprite = Resources.Load<Sprite>("Graphics/Flags/" + imageName);
                }
            }
            
        }
        public delegate void AsyncEventHandler(string a, string b, string c);
    }
}
