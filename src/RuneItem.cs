using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A rune slot of the page (Index set in the scene); a click raises onRuneClicked(Index, this).
/// </summary>
public class RuneItem : MonoBehaviour
{
    public int Index;
    public Image runeImage;
    public GameObject lockImage;
    public Button button;

    private Action<int, RuneItem> clicked;

    /// <summary>
    /// Each handler is kept once, as the rune panel subscribes again on every reload.
    /// </summary>
    public event Action<int, RuneItem> onRuneClicked
    {
        add { clicked -= value; clicked += value; }
        remove { clicked -= value; }
    }

    void Start()
    {
        button.onClick.AddListener(() => { if (clicked != null) clicked(Index, this); });
    }

    public void SetData(bool unlocked, string imageName)
    {
        lockImage.SetActive(!unlocked);
        bool hasRune = !string.IsNullOrEmpty(imageName);
        runeImage.gameObject.SetActive(hasRune);
        if (hasRune)
        {
            runeImage.sprite = Resources.Load<Sprite>(imageName);
        }
    }
}
