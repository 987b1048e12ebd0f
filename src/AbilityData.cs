/// <summary>
/// Loaded from the resource named after this class, so JSON keys must match the property names.
/// </summary>
public class AbilityData  {
    public AbilityData () { }

    public int ID { get; set; }
    /// <summary>
    /// Ability分类的ID
    /// </summary>
    public int AbilityCategoryID { get; set; }
    /// <summary>
    /// 技能等级
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 技能冷却时间
    /// </summary>
    public double CoolingTime { get; set; }
    /// <summary>
    /// 参数通用
    /// </summary>
    public object[] Params { get; set; }
    /// <summary>
    /// 升级带来的参数提升
    /// </summary>
    public object[] UpgradeUnits { get; set; }
}
