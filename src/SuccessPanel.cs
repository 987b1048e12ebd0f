/*
 * Fills the fixed labels of a result panel: Start sets the result, end, reward and cancel-button
 * texts from the GameData text table by ID, the last through the button's child object named
 * "Text".
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SuccessPanel : MonoBehaviour
{
    public Text txtResult;

    public GameObject btnCancel;
    public Text txtEnd;
    public Text txtKill;
    public Text labGet;
    public Text txtGoldCount;

    const string RewardedPlacementId = "rewardedVideo";

    [NonSerialized]
    public int adGoldCount;

    public Button doubleGoldButton;

    public Text txtExpCount;

    // Use this for initialization
    void Start()
    {
        txtEnd.text = GameData.getText("23");
        txtResult.text = GameData.getText("10");
        labGet.text = GameData.getText("35");
        btnCancel.transform.Find("Text").GetComponent<Text>().text = GameData.getText("12");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
