/*
 * Defines the ability base class and its concrete subclasses. Ability.getSingle(ID) reads the
 * ability row, takes a type name from its category row, creates that type by reflection and calls
 * loadData to fill ID, level, cooling time, category and Params. The overload by category and
 * level optionally rescales Params by the hero's skill level, then fills Description from the
 * category text. Subclasses read their settings from Params by index. The no-argument execute acts
 * on ReleaseUnit or swaps in a fire-panel component, and execute(targets) works on targets[0]. The
 * RemoveAbilityEffect overrides put back the plain FirePanel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using System;

public class Ability
{
    public int ID { get; set; }
    public string Description { get; set; }
    public AbilityCategory AbilityCategory { get; set; }
    public int Level { get; set; }
    public BelvoTix.Unit ReleaseUnit { get; set; }
    /// <summary>
    /// Values by slot: loadData fills them from the data row, and SetUpgradeParam replaces them on
    /// the upgrade path. Entry i is paired with AbilityCategory.ParameterAttributes[i] for
    /// upgrading and display, and each subclass fixes what each index means.
    /// </summary>
    public System.Object[] Params { get; set; }
    public System.Object[] OriginalParams { get; set; }
    public float ReleaseTime { get; set; }
    public float CoolingTime { get; set; }
    /// <summary>
    /// Both execute overloads are empty here, so a subclass that overrides only one turns calls to
    /// the other into no-ops.
    /// </summary>
    public virtual void execute()
    {

    }
    public virtual void execute(params System.Object[] targets)
    {

    }
    /// <summary>
    /// Creates the subclass named by the category's Library string and lets it fill itself through
    /// loadData(ID). ReleaseUnit and Description are left unset.
    /// </summary>
    public static Ability getSingle(int ID)
    {
        AbilityData abilityData = GameData.getSingleData<AbilityData>(ID);
        AbilityCategoryData abilityCategory = GameData.getSingleData<AbilityCategoryData>(abilityData.AbilityCategoryID);
        string library = abilityCategory.Library;
        // When Type.GetType gets a name that is not assembly-qualified, it searches only the
        // executing assembly and the core library. If nothing matches it returns null, and
        // CreateInstance then throws ArgumentNullException.
        Type type = Type.GetType(library);
        // CreateInstance needs a public parameterless constructor, which each subclass here has by
        // default.
        System.Object singleItem = System.Activator.CreateInstance(type);
        // loadData is public and virtual, so GetMethod finds it and Invoke dispatches to a
        // subclass override when one exists.
        MethodInfo method = type.GetMethod("loadData");
        method.Invoke(singleItem, new object[] { ID });
        // Throws InvalidCastException if Library names a type that does not derive from Ability.
        return (Ability)singleItem;
    }

    
    /// <summary>
    /// Finds the ability row by category and level and builds it through getSingle(ID). It then
    /// sets Description from the category text, rescaling Params by skill level first when
    /// isUpgrade is true.
    /// </summary>
    public static Ability getSingle(int categoryID, int level, bool isUpgrade = false)
    {
        Ability ability = new Ability();
        List<AbilityData> abilityDatas = GameData.getAllData<AbilityData>();
        // First throws InvalidOperationException when no row has this category and level. With
        // duplicate rows, the earliest in the list wins.
        AbilityData abilityData = abilityDatas.Where(a => a.AbilityCategoryID == categoryID && a.Level == level).First();
        // ReleaseUnit is not set yet on the returned object, so the upgrade path finds no hero
        // and keeps the row's base values.
        ability = Ability.getSingle(abilityData.ID);

        if (isUpgrade)
        {
            ability.UpgradeAbilityParam();
        }else
        {
            ability.NonUpgradeAbilityParam();
        }

        return ability;
    }
    /// <summary>
    /// Fills only what the data row provides. Description stays null until one of the two Param
    /// methods formats it, and the caller must set ReleaseUnit before any execute runs.
    /// </summary>
    public virtual void loadData(int ID)
    {
        AbilityData abilityData = GameData.getSingleData<AbilityData>(ID);
        this.ID = abilityData.ID;
        this.Level = abilityData.Level;
        this.CoolingTime = (float)abilityData.CoolingTime;
        // Builds a separate AbilityCategory from its own data row for each ability.
        this.AbilityCategory = global::AbilityCategory.getSingle(abilityData.AbilityCategoryID);
        // Params refers to the row's own array. The upgrade path assigns a new array instead of
        // writing into this one.
        this.Params = abilityData.Params;
    }
    private void UpgradeAbilityParam()
    {
        // Reloads the row by ID so the rescale starts from the stored base values, not from Params
        // as they stand now.
        AbilityData abilityData = GameData.getSingleData<AbilityData>(ID);
        this.SetUpgradeParam(abilityData);
        object[] addedParams = this.GetShowUpgradeValue(this.AbilityCategory.ParameterAttributes, this.Params);
        // Description holds {0}, {1}... placeholders filled from the display values. An index past
        // the end of the array makes string.Format throw FormatException, and null entries print
        // as empty text.
        string description = string.Format(this.AbilityCategory.Description, addedParams);
        this.Description = description;
    }

    private void NonUpgradeAbilityParam()
    {
        AbilityData abilityData = GameData.getSingleData<AbilityData>(ID);
        // Uses Params as loaded, with no skill-level scaling.
        object[] addedParams = this.GetShowUpgradeValue(this.AbilityCategory.ParameterAttributes, this.Params);
        string description = string.Format(this.AbilityCategory.Description, addedParams);
        this.Description = description;
    }
    //获得升级后的
    private void SetUpgradeParam(AbilityData abilityData)
    {
        // Skill level 0 is returned when the hero or its level entry is missing; it is counted as
        // level 1, so the params keep their base values.
        int tankSkillLevel = Math.Max(1, this.GetTankSkillLevel(abilityData.AbilityCategoryID));
        // Each Params[i] needs a matching ParameterAttributes[i] and UpgradeUnits[i]; if either is
        // shorter, the indexing below throws.
        AbilityCategoryData abilityCategory = GameData.getSingleData<AbilityCategoryData>(abilityData.AbilityCategoryID);
        // A new array is built from the row's base values on every call, so calling this twice
        // gives the same result rather than stacking the increase.
        object[] abilityParams = new object[abilityData.Params.Length];
        for (int i = 0; i < abilityData.Params.Length; i++)
        {
            abilityParams[i] = this.GetUpgradeValue(abilityCategory.ParameterAttributes[i], abilityData.Params[i], abilityData.UpgradeUnits[i], tankSkillLevel);
        }
        this.Params = abilityParams;
    }
    //获得坦克技能等级
    private int GetTankSkillLevel(int abilityCategoryID)
    {
        // Follows ReleaseUnit.ID to the user's hero list, then to that hero's skill-level entry
        // for this category. Any missing link leaves the result at 0.
        int tankSkillLevel = 0;
        UserData userData = GlobalManager.getUserData();
        if (this.ReleaseUnit != null && userData.Heros != null && userData.Heros.Count > 0)
        {
            // FirstOrDefault takes the first hero with a matching ID, so later duplicates are
            // ignored.
            UserHeroData userHero = userData.Heros.FirstOrDefault(a => a.ID == this.ReleaseUnit.ID);

            if (userHero != null)
            {
                List<TankSkillLevel> skillLevels = userHero.SkillLevels;
                if (skillLevels != null && skillLevels.Count > 0)
                {
                    TankSkillLevel skillLevel = skillLevels.FirstOrDefault(a=>a.AbilityCategoryID == abilityCategoryID);

                    if (skillLevel != null)
                    {
                        tankSkillLevel = skillLevel.Level;
                    }
                }
            }
        }

        return tankSkillLevel;
    }

    //获得递增后的值
    private object GetUpgradeValue(ParameterAttribute parameterAttribute, object numbgerValue, object upgradeValue, int skillLevel)
    {
        // Adds one upgrade step per level above 1. For example, Int base 10 with step 2 at level 3
        // gives 10 + 2 × 2 = 14, and Double base 0.25 with step 0.25 at level 2 gives 0.5. A
        // NumberCategory other than Int or Double leaves the slot null.
        object value = null;
        switch ((NumberCategory)parameterAttribute.NumberCategory)
        {
            case NumberCategory.Int:
                {
                    // (int) on an object is an unboxing cast, so both values must be boxed ints; a
                    // boxed long or double throws InvalidCastException.
                    value =(int)numbgerValue + (int) upgradeValue * (skillLevel - 1);
                }
                break;
            case NumberCategory.Double:
                {
                    value = Convert.ToDouble(numbgerValue) + Convert.ToDouble(upgradeValue) * (skillLevel - 1);
                }
                break;
        }

        return value;
    }

    //获得用于展示的数据
    private object GetSingleShowUpgradeValue(ParameterAttribute parameterAttribute, object numberValue)
    {
        // Percentage multiplies by 100 for display, so 0.25 shows as 25. Original passes the value
        // through, and any other FormatCategory gives null.
        object value = null;

        switch ((FormatCategory)parameterAttribute.FormatCategory)
        {
            case FormatCategory.Original:
                {
                    value = numberValue;
                }
                break;
            case FormatCategory.Percentage:
                {
                    value = Convert.ToDouble(numberValue) * 100;
                }
                break;
        }

        return value;
    }


    public object[] GetShowUpgradeValue(List<ParameterAttribute> parameterAttributes, object[] addedParams)
    {
        // Results go into a new array, so the Params the ability uses for its logic keep their raw
        // values.
        object[] addedParamsClone = new object[addedParams.Length];

        // When the attribute count differs from the value count, no slot is filled and every entry
        // stays null. The formatted Description then shows blanks in those places.
        if (parameterAttributes.Count == addedParamsClone.Length)
        {
            for (int i = 0; i < addedParamsClone.Length; i++)
            {
                addedParamsClone[i] = this.GetSingleShowUpgradeValue(parameterAttributes[i], addedParams[i]);
            }
        }

        return addedParamsClone;
    }

    /// <summary>
    /// Empty here. The fire-panel abilities override it to remove their panel component and add a
    /// plain FirePanel back.
    /// </summary>
    public virtual void RemoveAbilityEffect()
    {

    }

}



namespace BelvoTix
{
    public class AcePaddlers : Ability
    {
        /// <summary>
        /// Raises ShootSpeed by ShootSpeedBase times Params[0], truncated to int, so base 100 with
        /// 0.2 adds 20. Each call adds again on top of the current ShootSpeed.
        /// </summary>
        public override void execute(object[] targets)
        {
            float v = Convert.ToSingle(this.Params[0]);
            this.ReleaseUnit.ShootSpeed += (int)(this.ReleaseUnit.ShootSpeedBase * v);
        }
    }

    public class ArmorPiercing : Ability
    {
        public override void execute()
        {
            // Params[0] is the bullet power and Params[3] the range handed to the fire panel.
            // Slots 1 and 2 are read by the targeted overload.
            int power = Convert.ToInt32(this.Params[0]);
            float rang = Convert.ToSingle(this.Params[3]);

            // FindObjectOfType returns null when no active UIControllerExtend exists, and then
            // nothing changes.
            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;

            if (uiController != null && uiController.firePanel != null)
            {
                FirePanel firePanel = uiController.firePanel.GetComponent<FirePanel>();
                if (firePanel != null)
                {
                    // The normal FirePanel is removed before the special one is added. Unity's
                    // Destroy takes effect at the end of the frame, so both components exist until
                    // then.
                    GameObject.Destroy(firePanel);
                }

                FirePanelArmorPiercing firePanelArmorPiercing = uiController.firePanel.AddComponent<FirePanelArmorPiercing>();
                firePanelArmorPiercing.bulletPower = power;
                firePanelArmorPiercing.bulletRange = rang;
                firePanelArmorPiercing.ability = this;

            }
        }

        public override void execute(object[] targets)
        {
            // Params[1] is the duration in seconds and Params[2] the armor reduction. EndTime is
            // an absolute Time.time value, so a 5-second buff applied at time 100 ends at 105.
            float time = Convert.ToSingle(this.Params[1]);
            int reduceArmorValue = Convert.ToInt32(this.Params[2]);

            // targets[0] must be a Unit; any other object becomes null here, and addBuff then
            // throws.
            Unit unit = targets[0] as Unit;


            ReduceArmorBuff buff = new ReduceArmorBuff();
            buff.EndTime = Time.time + time;
            buff.value = reduceArmorValue;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;
            unit.addBuff(buff);
        }

        /// <summary>
        /// Undoes the no-argument execute: the special panel component is destroyed and a new
        /// FirePanel is added.
        /// </summary>
        public override void RemoveAbilityEffect()
        {
            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;

            if (uiController != null && uiController.firePanel != null)
            {
                FirePanelArmorPiercing firePanelArmorPiercing = uiController.firePanel.GetComponent<FirePanelArmorPiercing>();
                if (firePanelArmorPiercing != null)
                {
                    GameObject.Destroy(firePanelArmorPiercing);
                }

                uiController.firePanel.AddComponent<FirePanel>();
            }
        }
    }

    public class CollectiveRecovery : Ability
    {
        public override void execute()
        {
            // Params[0] is the search radius and Params[1] the life added to each tank that
            // qualifies.
            float range = Convert.ToSingle(this.Params[0]);
            int recoveryValue = Convert.ToInt32(this.Params[1]);

            if (this.ReleaseUnit != null)
            {
                if(this.ReleaseUnit is Tank)
                {
                    Tank unit = this.ReleaseUnit as Tank;
                    // The tank must carry a TankFX component, or ShowFX is called on null.
                    unit.GetComponent<TankFX>().ShowFX(FX.Heal);          
                }

                // A RED caster heals only itself. Any other camp heals every Tank of its own camp
                // found in the sphere, including the caster when its collider is in range.
                if (this.ReleaseUnit.Camp != ArmyCamp.RED)
                {
                    // No layer mask is given, so every collider in range is checked. A tank with
                    // several colliders on its own GameObject is healed once per collider.
                    Collider[] cds = Physics.OverlapSphere(this.ReleaseUnit.transform.position, range);

                    foreach (Collider cd in cds)
                    {
                        Tank tank = cd.GetComponent<Tank>();

                        if (tank != null && this.ReleaseUnit != null)
                        {
                            if (tank.Camp != this.ReleaseUnit.Camp)
                            {
                                continue;
                            }

                            tank.AddLife(recoveryValue);
                        }
                    }
                }
                else
                {
                    this.ReleaseUnit.AddLife(recoveryValue);
                }
            }
        }

    }
    public class Crit : Ability
    {
        public override void execute(object[] targets)
        {
            // Sets CritChance to Params[0] outright instead of adding to it, so the last call
            // wins.
            float rate = Convert.ToSingle(this.Params[0]);

            this.ReleaseUnit.CritChance = rate;
        }
    }

    public class ElectromagneticAttack : Ability
    {
        public override void execute()
        {
            // Params[0] is the damage handed to the fire panel; Params[1] is the stun length used
            // by the targeted overload.
            int hurt = Convert.ToInt32(this.Params[0]);

            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;
            if (uiController != null  && uiController.firePanel!=null)
            {
                FirePanel firePanel = uiController.firePanel.GetComponent<FirePanel>();
                if (firePanel != null)
                {
                    GameObject.Destroy(firePanel);
                }

                FirePanelElectromagneticAttack panel = uiController.firePanel.AddComponent<FirePanelElectromagneticAttack>();
                panel.ability = this;
                panel.hurt = hurt;                
            }
        }

        public override void execute(object[] targets)
        {
            float time = Convert.ToSingle(this.Params[1]);
            Unit unit = targets[0] as Unit;

            SwoonBuff buff = new SwoonBuff();
            buff.EndTime = Time.time + time;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;

            // Unlike Hit, which uses addBuff, this stun goes through addNoRepeatBuff.
            unit.addNoRepeatBuff(buff);
        }

        public override void RemoveAbilityEffect()
        {
            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;

            if (uiController != null && uiController.firePanel != null)
            {
                FirePanelElectromagneticAttack firePanel = uiController.firePanel.GetComponent<FirePanelElectromagneticAttack>();
                if (firePanel != null)
                {
                    GameObject.Destroy(firePanel);
                }

                uiController.firePanel.AddComponent<FirePanel>();
            }

        }
    }

    public class ElectromagneticCatapult : Ability
    {

        public override void execute(object[] targets)
        {
            float rate = Convert.ToSingle(this.Params[0]);

            // Grows BulletSpeedBase by Params[0] of its current value, so repeated calls compound:
            // base 10 with rate 0.5 gives 15, then 22.5.
            this.ReleaseUnit.BulletSpeedBase += this.ReleaseUnit.BulletSpeedBase * rate;
        }

    }


    public class FireAttack : Ability
    {

        /// <summary>
        /// Puts a FireAttackBuff on the caster for Params[1] seconds; the targeted overload applies
        /// the burn to each target.
        /// </summary>
        public override void execute()
        {
            float time = Convert.ToSingle(this.Params[1]);
            FireAttackBuff buff = new FireAttackBuff();
            buff.EndTime = Time.time + time;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.ParentUnit = this.ReleaseUnit;
            buff.Ability = this;
            this.ReleaseUnit.addBuff(buff);
        }

        public override void execute(object[] targets)
        {
            // The burn value is Params[0] × 0.3, truncated, so 25 gives 7. It uses an IntervalTime
            // of 0.3 s and ends 0.5 s after it is applied.
            int hurt = Convert.ToInt32(this.Params[0]);
            float time = 0.5f;
            Unit unit = targets[0] as Unit;

            // A target that is not a Unit is skipped here, unlike most targeted abilities.
            if (unit != null)
            {
                BurnBuff buff = new BurnBuff();
                buff.value = (int)(hurt * 0.3f);
                buff.ExecuteCategory = ExecuteCategory.周期;
                buff.IntervalTime = 0.3f;
                buff.EndTime = Time.time + time;
                buff.Ability = this;
                buff.ParentUnit = this.ReleaseUnit;
                unit.addNoRepeatBuff(buff);
            }
        }

    }

    public class FireSuppression : Ability
    {
        public override void execute()
        {
            // Params[0] becomes the buff's count and Params[1] its duration in seconds.
            int count = Convert.ToInt32(this.Params[0]);
            float time = Convert.ToSingle(this.Params[1]);

            FireSuppressionBuff buff = new FireSuppressionBuff();
            buff.EndTime = Time.time + time;
            buff.count = count;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;
            this.ReleaseUnit.addBuff(buff);
        }

    }
    public class FrozenShoot : Ability
    {

        public override void execute(object[] targets)
        {
            Unit unit = targets[0] as Unit;
            // Params[0] is the trigger chance from 0 to 1, Params[1] the slow value and Params[2]
            // its duration. A chance of 1 or more always triggers, and 0 or less never does.
            float rate = Convert.ToSingle(this.Params[0]);
            float value = Convert.ToSingle(this.Params[1]);
            float time = Convert.ToSingle(this.Params[2]);
            int randomRate = UnityEngine.Random.Range(0, 1000);

            // Random.Range(int, int) excludes 1000, so the roll is 0..999. Example: a rate of 0.2
            // triggers on rolls below 200, 20% of the time.
            if (rate * 1000 > randomRate)
            {
                DecelerateBuff buff = new DecelerateBuff();
                buff.EndTime = Time.time + time;
                buff.value = value;
                buff.ExecuteCategory = ExecuteCategory.单次;
                buff.Ability = this;
                unit.addBuff(buff);
            }
            
        }
    }

    public class Hit : Ability
    {

        public override void execute(object[] targets)
        {
            float rate = Convert.ToSingle(this.Params[0]);

            float time = Convert.ToSingle(this.Params[1]);

            Unit unit = targets[0] as Unit;

            // Uses the same 0..999 roll as FrozenShoot: Params[0] of 0.3 stuns on rolls below 300.
            int randomRate = UnityEngine.Random.Range(0, 1000);

            if (rate * 1000 > randomRate)
            {
                SwoonBuff buff = new SwoonBuff();
                buff.EndTime = Time.time + time;
                buff.ExecuteCategory = ExecuteCategory.单次;
                buff.Ability = this;
                unit.addBuff(buff);
            }
        }

    }



    public class Ignite : Ability
    {

        public override void execute(object[] targets)
        {
            Unit unit = targets[0] as Unit;
            int hurt = Convert.ToInt32(this.Params[0]);
            float time = Convert.ToSingle(this.Params[1]);


            // Params[0] becomes the burn value and Params[1] its duration, with an IntervalTime of
            // 1 s.
            BurnBuff buff = new BurnBuff();
            buff.ExecuteCategory = ExecuteCategory.周期;
            buff.IntervalTime = 1;
            buff.EndTime = Time.time + time;
            buff.Ability = this;
            buff.value = hurt;
            buff.ParentUnit = this.ReleaseUnit;

            unit.addBuff(buff);
        }

    }

    public class LargeCaliberPower : Ability
    {

        public override void execute()
        {
            // The slot order differs from most abilities here: Params[0] is the duration and
            // Params[1] the power rate.
            float rate = Convert.ToSingle(this.Params[1]);
            float time = Convert.ToSingle(this.Params[0]);

            PowerBuff buff = new PowerBuff();
            buff.EndTime = Time.time + time;
            buff.rate = rate;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;

            this.ReleaseUnit.addBuff(buff);
        }

    }

    public class OverloadArc : Ability
    {

        public override void execute()
        {
            // Params[0] is the damage and Params[1] the search radius. Only the nearest unit found
            // is struck.
            float rang = Convert.ToSingle(this.Params[1]);
            int hurt = Convert.ToInt32(this.Params[0]);

            if(this.ReleaseUnit is Tank)
            {
                Tank unit = this.ReleaseUnit as Tank;
                unit.GetComponent<TankFX>().ShowFX(FX.OverlaodArc);
            }

            List<TankDistance> tankDistances = new List<TankDistance>();

            // A RED caster may pick any other Unit, including one from its own camp; other camps
            // pick only units of a different camp.
            if (this.ReleaseUnit.Camp == ArmyCamp.RED)
            {
                Collider[] cds = Physics.OverlapSphere(this.ReleaseUnit.transform.position, rang);

                foreach (Collider cd in cds)
                {
                    // GetComponent looks only on the collider's own GameObject, so a Unit whose
                    // collider sits on a child object is not found.
                    Unit unit = cd.GetComponent<Unit>();

                    if (unit == this.ReleaseUnit)
                    {
                        continue;
                    }

                    if (unit != null)
                    {
                        TankDistance tankDistance = new TankDistance();
                        tankDistance.unit = unit;
                        float distance =Vector3.Distance(this.ReleaseUnit.transform.position, unit.transform.position);
                        tankDistance.distance = distance;
                        tankDistances.Add(tankDistance);
                    }
                }
            }
            else
            {
                Collider[] cds = Physics.OverlapSphere(this.ReleaseUnit.transform.position, rang);

                foreach (Collider cd in cds)
                {
                    Unit unit = cd.GetComponent<Unit>();

                    if (unit != null)
                    {
                        if (unit == this.ReleaseUnit || unit.Camp == this.ReleaseUnit.Camp)
                        {
                            continue;
                        }

                        TankDistance tankDistance = new TankDistance();
                        tankDistance.unit = unit;
                        float distance = Vector3.Distance(this.ReleaseUnit.transform.position, unit.transform.position);
                        tankDistance.distance = distance;
                        tankDistances.Add(tankDistance);
                    }
                }
            }

            if (tankDistances.Count > 0)
            {
                // OrderBy is stable, so equal distances keep collider order, and a unit listed
                // once per collider still yields one target. For example, with units 3 and 7 units
                // away, the one at 3 is hit.
                List<TankDistance> tankDistancesOrder = tankDistances.OrderBy(a => a.distance).ToList();
                TankDistance item = tankDistancesOrder[0];

                if (item != null && item.unit != null)
                {
                    item.unit.TakeDamage(hurt, this.ReleaseUnit);
                    // The caster must have a Tank component to draw the arc; the damage has
                    // already been applied before this line runs.
                    this.ReleaseUnit.GetComponent<Tank>().showOverloadArc(item.unit.transform);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a unit with its distance from the caster so OverloadArc can sort the candidates.
    /// </summary>
    class TankDistance
    {
        public Unit unit;
        public float distance;
    }

    public class Shield : Ability
    {
        public override void execute()
        {
            // Params[0] is the shield duration in seconds.
            float time = Convert.ToSingle(this.Params[0]);

            ShieldBuff buff = new ShieldBuff();
            buff.EndTime = Time.time + time;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;
            this.ReleaseUnit.addBuff(buff);
        }
    }

    public class Siege : Ability
    {

        public override void execute()
        {
            // Params[0] is the drop interval, Params[1] the damage and Params[2] the total
            // duration, all handed to a SiegeBuff on the caster.
            float dropInterval = Convert.ToSingle(this.Params[0]);
            int hurt = Convert.ToInt32(this.Params[1]);
            float time = Convert.ToSingle(this.Params[2]);

            SiegeBuff buff = new SiegeBuff();
            buff.EndTime = Time.time + time;
            buff.dropInterval = dropInterval;
            buff.hurt = hurt;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;
            buff.ParentUnit = this.ReleaseUnit;

            this.ReleaseUnit.addBuff(buff);
        }

    }

    public class SonicStrike : Ability
    {

        public override void execute()
        {
            // Params[0] is the radius, Params[1] the damage and Params[2] the stun seconds. Unlike
            // OverloadArc, every qualifying unit in range is hit.
            float rang = Convert.ToSingle(this.Params[0]);
            int hurt = Convert.ToInt32(this.Params[1]);
            float swoonTime = Convert.ToSingle(this.Params[2]);

            if (this.ReleaseUnit is Tank)
            {
                Tank unit = this.ReleaseUnit as Tank;
                unit.GetComponent<TankFX>().ShowFX(FX.SonicStrike);
            }

            // Uses the same camp filter as OverloadArc: RED hits every other unit, other camps
            // only enemies. A Unit with several colliders on its own GameObject is damaged and
            // stunned once per collider.
            if (this.ReleaseUnit.Camp == ArmyCamp.RED)
            {
                Collider[] cds = Physics.OverlapSphere(this.ReleaseUnit.transform.position, rang);

                foreach (Collider cd in cds)
                {
                    Unit unit = cd.GetComponent<Unit>();

                    if (unit == this.ReleaseUnit)
                    {
                        continue;
                    }

                    if (unit != null)
                    {
                        unit.TakeDamage(hurt, this.ReleaseUnit);

                        SwoonBuff buff = new SwoonBuff();
                        buff.EndTime = Time.time + swoonTime;
                        buff.ExecuteCategory = ExecuteCategory.单次;
                        buff.Ability = this;
                        unit.addBuff(buff);
                    }
                }
            }
            else
            {
                Collider[] cds = Physics.OverlapSphere(this.ReleaseUnit.transform.position, rang);

                foreach (Collider cd in cds)
                {
                    Unit unit = cd.GetComponent<Unit>();

                    if (unit != null)
                    {
                        if (unit == this.ReleaseUnit || unit.Camp == this.ReleaseUnit.Camp)
                        {
                            continue;
                        }

                        unit.TakeDamage(hurt, this.ReleaseUnit);

                        SwoonBuff buff = new SwoonBuff();
                        buff.EndTime = Time.time + swoonTime;
                        buff.ExecuteCategory = ExecuteCategory.单次;
                        buff.Ability = this;
                        unit.addBuff(buff);
                    }
                }
            }
        }

    }

    public class TacticalBomb : Ability
    {

        /// <summary>
        /// Params[0] is the power and Params[1] the range passed to FirePanelTacticalBomb. There is
        /// no targeted overload, so execute(targets) does nothing for this ability.
        /// </summary>
        public override void execute()
        {
            int power = Convert.ToInt32(this.Params[0]);
            float rang = Convert.ToSingle(this.Params[1]);

            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;

            if (uiController != null && uiController.firePanel != null)
            {
                FirePanel firePanel = uiController.firePanel.GetComponent<FirePanel>();
                if (firePanel != null)
                {
                    GameObject.Destroy(firePanel);
                }

                FirePanelTacticalBomb firePanelTacticalBomb = uiController.firePanel.AddComponent<FirePanelTacticalBomb>();
                firePanelTacticalBomb.bulletPower = power;
                firePanelTacticalBomb.bulletRange = rang;
                firePanelTacticalBomb.ability = this;

            }
        }

        public override void RemoveAbilityEffect()
        {
            UIControllerExtend uiController = UnityEngine.Object.FindObjectOfType(typeof(UIControllerExtend)) as UIControllerExtend;

            if (uiController != null && uiController.firePanel != null)
            {
                FirePanelTacticalBomb firePanelTacticalBomb = uiController.firePanel.GetComponent<FirePanelTacticalBomb>();
                if (firePanelTacticalBomb != null)
                {
                    GameObject.Destroy(firePanelTacticalBomb);
                }

                uiController.firePanel.AddComponent<FirePanel>();
            }
        }
    }

    public class Violent : Ability
    {

        public override void execute()
        {
            // Params[0] is the rate, Params[1] the damage and Params[2] the duration, all copied
            // into a ViolentBuff on the caster.
            float rate = Convert.ToSingle(this.Params[0]);

            int hurt = Convert.ToInt32(this.Params[1]);

            float time = Convert.ToSingle(this.Params[2]);

            ViolentBuff buff = new ViolentBuff();
            buff.EndTime = Time.time + time;
            buff.rate = rate;
            buff.hurt = hurt;
            buff.ExecuteCategory = ExecuteCategory.单次;
            buff.Ability = this;

            this.ReleaseUnit.addBuff(buff);
        }
    }    


}
