using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade panel for currentTankData. ClosePanel only deactivates the object.
/// </summary>
public class TankLevelUpPanel : MonoBehaviour
{
    public const int MAX_LEVEL = 10;

    [NonSerialized]
    public TankData currentTankData;
    public Text txtCount;
    public Text txtCurrentLevel;
    public Button btnLevelUp;
    public Text txtLastCount;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
