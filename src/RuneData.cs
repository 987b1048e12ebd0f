using System.Collections.Generic;

/// <summary>
/// Table row for a rune; Category casts to RuneCategory, and RuneValue is a flat bonus or a
/// fraction depending on that category.
/// </summary>
public class RuneData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// Title
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 功能类型
    /// </summary>
    public int Category { get; set; }
    /// <summary>
    /// 功能值
    /// </summary>
    public double RuneValue { get; set; }
    /// <summary>
    /// 价格
    /// </summary>
    public int Price { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 等级
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 图片
    /// </summary>
    public string Image { get; set; }
    /// <summary>
    /// 合成配置
    /// </summary>
    public List<RuneCompositeData> RuneComposites { get; set; }
}
/// <summary>
/// One input of a rune recipe; Remark is an untyped value whose meaning depends on
/// RuneCompositeCategory.
/// </summary>
public class RuneCompositeData
{
    /// <summary>
    /// 合成物类型
    /// </summary>
    public int RuneCompositeCategory { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public int Count { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public object Remark { get; set; }
}
