/*
 * Panel whose ShowProbabilityPanel handler activates the assigned probability panel object.
 */
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    public class SuppliesPanel : MonoBehaviourBase
    {
        public GameObject probabilityPanel;

        public void ShowProbabilityPanel()
        {
            probabilityPanel.gameObject.SetActive(true);
        }
    }
}
