/*
 * Holds references to the in-battle panels and opens the expression panel on request through
 * UIPanelBase.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RangerNet;
using BelvoTix;


/// <summary>
/// 扩展UIController类，实现计算表情面板类
/// </summary>
public class UIControllerExtend : MonoBehaviour
{

    public GameObject baseAbilityPanel;

    public GameObject abiltyPanel;

    /// <summary>
    /// 表情面板
    /// </summary>
    public GameObject expressionPanel;

    public GameObject restorePanel;

    public GameObject firePanel;

    public GameObject battleSkillInfoPanel;

    public GameObject tankPropertyPanel;

    // Update is called once per frame
    void Update()
    {
        // Pressing B only shows the property panel; this script never hides it.
        if(Input.GetKeyDown(KeyCode.B))
        {
            tankPropertyPanel.SetActive(true);
        }
    }

    public void ShowExpressionPanel()
    {
        expressionPanel.gameObject.GetComponent<UIPanelBase>().Show(true);
    }
}
