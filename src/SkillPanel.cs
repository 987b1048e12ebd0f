/*
 * Lists a tank's skills with icons, levels and upgrade buttons, and shows a sliding info panel
 * that describes one skill level by level. setData fills the parallel icons and btns lists from
 * the data list, reads levels through the static GetTankSkillLevel, and then shows the selected
 * entry via updateText. Pressing a SkillSelectToggle sets index to its Tag, slides infoPanel in
 * from (1192, 81) to (-12, 81), and refreshes the text.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class SkillDescData
{
    public string Title;
    public List<string> Desc;
    public string PicName;
    public int CategoryID;
}

public class SkillPanel : MonoBehaviour
{
    public Text TitleText;
    public Text DescText;
    public List<SkillSelectToggle> skillToggles;
    private List<SkillDescData> _data;
    public List<Image> icons;
    public List<Button> btns;
    private int index;
    public GameObject infoPanel;

    // Use this for initialization
    void Start()
    {
        foreach (var item in skillToggles)
        {
            item.onSelected = (Tag) =>
            {
                AnimSystem.UguiMove(infoPanel, new Vector3?(new Vector3(1192, 81)), new Vector3(-12, 81),0.5f);
                index = Tag;
                updateText();
            };
        }
    }

    /// <summary>
    /// icons and btns must have at least data.Count entries and line up with data by position. A
    /// skill at level 3 has its button labelled as maxed and disabled.
    /// </summary>
    public void setData(List<SkillDescData> data, TankData currentTank)
    {
        _data = data;
        for (int i = 0; i < data.Count; i++)
        {
            icons[i].sprite = Resources.Load<Sprite>(data[i].PicName);
            int skillLevel = GetTankSkillLevel(data[i].CategoryID, currentTank.ID);
            icons[i].GetComponentInChildren<Text>().text = skillLevel.ToString();
            if (skillLevel == 3)
            {
                btns[i].GetComponentInChildren<Text>().text = "满级";
                btns[i].enabled = false;
            }
            else
            {
                btns[i].GetComponentInChildren<Text>().text = "提升";
                btns[i].enabled = true;
            }
        }
        updateText();
    }

    /// <summary>
    /// Static, so a level can be read without a panel instance. Returns 0 whenever the hero entry
    /// or the category record is missing.
    /// </summary>
    public static int GetTankSkillLevel(int abilityCategoryID, int tankID)
    {
        int skillLevel = 0;
        UserData userData = GlobalManager.getUserData();
        if (userData.Heros != null && userData.Heros.Count > 0)
        {
            UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.ID == tankID);
            if (userHeroData != null)
            {
                List<TankSkillLevel> levels = userHeroData.SkillLevels;
                if (levels != null && levels.Count > 0)
                {
                    TankSkillLevel tankSkillLevel = levels.FirstOrDefault(a => a.AbilityCategoryID == abilityCategoryID);
                    if (tankSkillLevel != null)
                    {
                        skillLevel = tankSkillLevel.Level;
                    }
                }
            }
        }
        return skillLevel;
    }

    public void setSKillLevel()
    {
    }

    /// <summary>
    /// The Desc strings are not printed; their count only sets how many levels are listed. Each
    /// line's text comes from Ability.getSingle(categoryID, level), so three Desc entries give Lv1,
    /// Lv2 and Lv3 lines. index must be a valid position in _data, so toggle Tags must follow the
    /// data order.
    /// </summary>
    public void updateText()
    {
        TitleText.text = _data[index].Title;
        int categoryID = _data[index].CategoryID;
        string text = string.Empty;
        int x = 1;
        foreach (var item in _data[index].Desc)
        {
            Ability ability = Ability.getSingle(categoryID, x);
            text += string.Format("<b><color=green>[Lv{0}]</color></b> {1} \r\n\r\n", x, ability.Description);
            x++;
        }

        DescText.text = text;
    }
    /// <summary>
    /// Slides infoPanel back from (-12, 81) to (1192, 81), reversing the move made on selection.
    /// </summary>
    public void CloseSkillInfo()
    {
        AnimSystem.UguiMove(infoPanel, new Vector3?(new Vector3(-12, 81)), new Vector3(1192, 81), 0.5f);
    }
}
