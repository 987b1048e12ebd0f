using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View holder for one day slot. SigninPanel fills all three fields.
/// </summary>
public class SigninPanelItem : MonoBehaviour
{
    public Image iconImage;
    public Text txtDes;
    public Text txtDay;
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
}
