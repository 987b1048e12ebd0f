/*
 * Each time this object is enabled it waits half a second, then deactivates itself and shows
 * getPanel through that object's UIPanelBase component, passing true.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class SuppliesLoadingPanel : MonoBehaviour
    {
        public GameObject getPanel;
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
            Invoke("ShowGetPanel", 0.5f);
        }

        private void ShowGetPanel()
        {
            gameObject.SetActive(false);

            getPanel.GetComponent<UIPanelBase>().Show(true);
        }
    }
}
