using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour swatch of the tank factory; lockImage shows while the colour is not bought.
/// </summary>
public class ColorSelectItem : MonoBehaviour
{
    public Image colorImage;
    public GameObject lockImage;
    public Button button;
    [NonSerialized] public ColorData data;
    [NonSerialized] public Action<ColorSelectItem> onClicked;

    void Start()
    {
        button.onClick.AddListener(() => { if (onClicked != null) onClicked(this); });
    }

    public void showAsUnlock()
    {
        lockImage.SetActive(false);
    }
}
