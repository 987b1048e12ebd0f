/*
 * Shows a level-up dialog for one skill category of one tank, with its icon, current level, shard
 * cost, and the shards and skill points left. OnEnable renders all of this from saved user data
 * using currentTankID and currentAbilityCategoryID, so both must be set before the panel is
 * activated. LevelUp checks that the user has enough shards and at least one skill point. If so,
 * it raises the level, spends one point and the shards, and re-renders through OnEnable and the
 * tank-select controller. Otherwise it offers to open the store and refreshes itself after a
 * purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using BelvoTix;
using UnityEngine;
using UnityEngine.UI;

public class SkillLevelUpPanel : MonoBehaviourBase
{

    /// <summary>
    /// Not serialized, so it starts at 0 and must be assigned in code before OnEnable runs;
    /// currentTankID is serialized and can come from the scene.
    /// </summary>
    [NonSerialized] public int currentAbilityCategoryID;
    public int currentTankID;

    public Image iconImage;
    public Text txtSkillLevel;
    public Text txtShardCount;
    public Text txtLast;
    public Button btnLevel;
    public Text txtPointCount;
    public Text txtLastPointCount;

    void Start()
    {
    }

    void OnEnable()
    {
        UserData userData = GlobalManager.getUserData();
        AbilityCategoryData abilityCategoryData = GameData.getSingleData<AbilityCategoryData>(currentAbilityCategoryID);
        Sprite sprite = Resources.Load<Sprite>(abilityCategoryData.PicName);
        iconImage.sprite = sprite;
        int skillLevel = GetTankSkillLevel();
        int pointCount = GetTankSkillPoint();
        txtSkillLevel.text = skillLevel.ToString();
        // The next level costs 50 × (level + 1) shards: 50 at level 0, 100 at level 1 and 150 at
        // level 2.
        txtShardCount.text = (50 * (skillLevel + 1)).ToString();
        txtLast.text = "剩余:" + userData.ShardCount.ToString() + "个";
        txtLastPointCount.text = "剩余:" + pointCount.ToString() + "个";
        // Level 3 is treated as the cap. A disabled Button component does not handle clicks, so
        // the button cannot reach LevelUp at max level.
        if (skillLevel == 3)
        {
            btnLevel.GetComponentInChildren<Text>().text = "满级";
            btnLevel.enabled = false;
        }
        else
        {
            btnLevel.GetComponentInChildren<Text>().text = "提升";
            btnLevel.enabled = true;
        }
    }

    /// <summary>
    /// Returns 0 when Heros is null or empty, or has no entry for currentTankID.
    /// </summary>
    private int GetTankSkillPoint()
    {
        int skillPoint = 0;
        UserData userData = GlobalManager.getUserData();
        if (userData.Heros != null && userData.Heros.Count > 0)
        {
            UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.ID == currentTankID);
            if (userHeroData != null)
            {
                skillPoint = userHeroData.SkillPoint;
            }
        }
        return skillPoint;
    }

    /// <summary>
    /// point may be negative; LevelUp passes -1. Saves only when the hero entry exists.
    /// </summary>
    private void AddSkillPoint(int point)
    {
        UserData userData = GlobalManager.getUserData();
        if (userData.Heros != null && userData.Heros.Count > 0)
        {
            UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.ID == currentTankID);
            if (userHeroData != null)
            {
                userHeroData.SkillPoint += point;
                GlobalManager.saveUserData(userData);
            }
        }
    }

    /// <summary>
    /// Returns 0 when the hero entry is missing or has no level record for this category.
    /// </summary>
    private int GetTankSkillLevel()
    {
        int skillLevel = 0;
        UserData userData = GlobalManager.getUserData();
        if (userData.Heros != null && userData.Heros.Count > 0)
        {
            UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.ID == currentTankID);
            if (userHeroData != null)
            {
                List<TankSkillLevel> levels = userHeroData.SkillLevels;
                if (levels != null && levels.Count > 0)
                {
                    TankSkillLevel tankSkillLevel = levels.FirstOrDefault(a => a.AbilityCategoryID == currentAbilityCategoryID);
                    if (tankSkillLevel != null)
                    {
                        skillLevel = tankSkillLevel.Level;
                    }
                }
            }
        }
        return skillLevel;
    }

    /// <summary>
    /// Raises the current category by one level. An existing record is incremented, and a missing
    /// record in a non-empty list is added at level 1. A null or empty list is replaced by one
    /// record per AbilityCategoryData at level 0, with the current category bumped to 1. Nothing
    /// changes when the hero entry is missing.
    /// </summary>
    private void LevelUpHandle()
    {
        UserData userData = GlobalManager.getUserData();
        if (userData.Heros != null && userData.Heros.Count > 0)
        {
            UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.ID == currentTankID);
            if (userHeroData != null)
            {
                List<TankSkillLevel> levels = userHeroData.SkillLevels;
                if (levels != null && levels.Count > 0)
                {
                    TankSkillLevel tankSkillLevel = levels.FirstOrDefault(a => a.AbilityCategoryID == currentAbilityCategoryID);
                    if (tankSkillLevel != null)
                    {
                        tankSkillLevel.Level += 1;
                        GlobalManager.saveUserData(userData);
                    }
                    else
                    {
                        TankSkillLevel tankSkill = new TankSkillLevel();
                        tankSkill.AbilityCategoryID = currentAbilityCategoryID;
                        tankSkill.Level = 1;
                        levels.Add(tankSkill);
                        GlobalManager.saveUserData(userData);
                    }
                }
                else
                {
                    // Seeds a record for every category, so later level-ups of any category take
                    // the increment path.
                    List<AbilityCategoryData> abilityCategoryDataList = GameData.getAllData<AbilityCategoryData>();
                    levels = new List<TankSkillLevel>();
                    foreach (var item in abilityCategoryDataList)
                    {
                        levels.Add(new TankSkillLevel()
                        {
                            AbilityCategoryID = item.ID,
                            Level = 0
                        });
                    }
                    TankSkillLevel tankSkillLevel = levels.FirstOrDefault(a => a.AbilityCategoryID == currentAbilityCategoryID);
                    if (tankSkillLevel != null)
                    {
                        tankSkillLevel.Level = tankSkillLevel.Level + 1;
                    }
                    userHeroData.SkillLevels = levels;
                    GlobalManager.saveUserData(userData);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Example: at level 1 with 120 shards and 2 points, the cost is 100, so the level becomes 2,
    /// points drop to 1 and shards to 20. The max-level check is not made here; it lives in the
    /// button state set by OnEnable.
    /// </summary>
    public void LevelUp()
    {
        int skillLevel = GetTankSkillLevel();
        txtSkillLevel.text = skillLevel.ToString();
        int shardCount = 50 * (skillLevel + 1);
        UserData userData = GlobalManager.getUserData();
        int pointCount = GetTankSkillPoint();
        if (userData.ShardCount >= shardCount && pointCount > 0)
        {
            // The level is raised before the point and shard deductions, and OnEnable runs after
            // all three, so the redrawn cost is based on the new level.
            LevelUpHandle();
            AddSkillPoint(-1);
            GlobalManager.AddShareCount(-shardCount);
            OnEnable();
            // The tank-select screen may not exist; when it does, it is refreshed so its skill
            // list and point count match the new data.
            TankSelectPanelUIController controller = GameObject.FindObjectOfType<TankSelectPanelUIController>();
            if (controller != null)
            {
                controller.RefreshSkillPanel();
                controller.RefreshSkillPoint();
            }
            TipsManager.Show(GameData.getText("197"));
        }
        else
        {
            // Too few shards or no skill points both lead here. The confirm callback opens the
            // store and sets its onBuySuccess so that a purchase re-renders this panel, but only
            // while the panel is still active in the hierarchy.
            TipsUtils.ShowConifrmPanel(GameData.getText("198"), () => 
            {
                MainUIController controller = GameObject.FindObjectOfType<MainUIController>();
                controller.ShowStorePanel(null);
                GameObject go = controller.storePanel;
                if (go != null)
                {
                    StorePanel panel = go.GetComponent<StorePanel>();
                    panel.onBuySuccess = () => 
                    {
                        if (this.gameObject.activeInHierarchy == true)
                        {
                            OnEnable();
                        }
                    };
                }
            }, () => { }, true);
        }
        playSoundEffect("sound-ui-opera");
    }
}
