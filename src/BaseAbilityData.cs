/// <summary>
/// Renaming a property here needs the JSON key renamed too.
/// </summary>
public class BaseAbilityData {
    public BaseAbilityData () { }

    public int ID { get; set; }
    /// <summary>
    /// 名称
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 预设价格
    /// </summary>
    public double Value { get; set; }
    /// <summary>
    /// 图片名称
    /// </summary>
    public string Image { get; set; }
}
