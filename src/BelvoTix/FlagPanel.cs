/*
 * Fills the flag list at startup. Every sprite in the Graphics/Flags Resources folder becomes one
 * instance of the item prefab under content, with its image set and a back reference to this panel
 * so a click can hide it. The close button's label is then set from the localized text lookup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace BelvoTix
{
    /// <summary>
    /// 队旗界面
    /// </summary>
    public class FlagPanel : MonoBehaviour
    {
        public GameObject flagImagePrefabs;
        public GameObject content;
        public Button btnClose;
        // Use this for initialization
        void Start()
        {
            Sprite[] sprites = Resources.LoadAll<Sprite>("Graphics/Flags");
            foreach (Sprite sprite in sprites)
            {
                // The prefab must carry a FlagImage component; otherwise the next lines throw.
                GameObject imageObj = GameObject.Instantiate(flagImagePrefabs, content.transform);
                FlagImage flagImage = imageObj.GetComponent<FlagImage>();
                flagImage.flagImage.sprite = sprite;
                flagImage.flagPanel = gameObject;
            }
            //多语言处理
            btnClose.transform.Find("Text").GetComponent<Text>().text = GameData.getText("15");
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
