using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The more-buttons side panel; the gift-bag button goes once the bag is taken.
/// </summary>
public class MoreButtonsPanelViewModel : MonoBehaviour
{
    public Button getGiftBagButton;

    void OnEnable()
    {
        getGiftBagButton.gameObject.SetActive(GlobalManager.getUserData().isGetGiftBag != 2);
    }
}
