/*
 * Shows or hides the preview and, when shown, sets the title and colour of the user's first hero
 * marked IsBattle. With no such hero, the object is still shown but left as it was.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu preview of the battle tank in its colour.
/// </summary>
public class MainTankPreview : MonoBehaviour
{
    public TankDisplay tankDisplay;
    public Text txtTankName;

    void Start()
    {
        showPeview(true);
    }

    public void showPeview(bool show)
    {
        gameObject.SetActive(show);
        UserHeroData hero = GlobalManager.getUserData().Heros.FirstOrDefault(h => h.IsBattle);
        if (!show || hero == null)
        {
            return;
        }
        txtTankName.text = GameData.getSingleData<TankData>(hero.ID).Title;
        ColorData color = GameData.getSingleData<ColorData>(hero.CurrentColorID);
        // A missing colour record gives white.
        tankDisplay.SetTankColor(color == null ? Color.white : ColorUtils.hexToColor(color.Color));
    }
}
