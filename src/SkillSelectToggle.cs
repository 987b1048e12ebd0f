/*
 * Works as a press-and-hold selector. Pressing tints the background, enlarges the icon by 10% and
 * passes Tag to onSelected. Releasing restores the tint and scale and calls onRelease.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillSelectToggle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Identifies this toggle to listeners; SkillPanel uses it as the index into its skill data.
    /// </summary>
    public int Tag;
    private Image _image;
    private bool _isSelected;
    public Image icon;
    public System.Action<int> onSelected;
    public System.Action onRelease;

    // Use this for initialization
    void Start()
    {
        _image = GetComponent<Image>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _image.color = ColorUtils.hexToColor("DBE2AEFF");
        _isSelected = true;
        icon.transform.localScale = new Vector3(1.1f, 1.1f);
        if (onSelected != null)
        {
            onSelected(Tag);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _image.color = ColorUtils.hexToColor("0x3D3C2500");
        _isSelected = false;
        icon.transform.localScale = Vector3.one;
        if (onRelease != null)
        {
            onRelease();
        }
    }
}
