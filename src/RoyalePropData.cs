/// <summary>
/// Table row for a Royale-mode item; Category and IsUse are stored as ints, not enums or bools.
/// </summary>
public class RoyalePropData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// 名称
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 详细
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 预制
    /// </summary>
    public string Prefabs { get; set; }
    /// <summary>
    /// 类型
    /// </summary>
    public int Category { get; set; }
    /// <summary>
    /// 次数
    /// </summary>
    public int Count { get; set; }
    /// <summary>
    /// 携带数量
    /// </summary>
    public int CarryCount { get; set; }
    /// <summary>
    /// 一轮道具数量
    /// </summary>
    public int DozenCount { get; set; }
    /// <summary>
    /// 图标
    /// </summary>
    public string Image { get; set; }
    /// <summary>
    /// 是否启用
    /// </summary>
    public int IsUse { get; set; }

}
