using System.Collections.Generic;

/// <summary>
/// Each language folder holds its own copy, so ID, Price and ProductID come from every language
/// file and must be kept in step by hand.
/// </summary>
public class ChargePointData  {
    public ChargePointData () { }

    public int ID { get; set; }
    /// <summary>
    /// 充值标题
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 价格
    /// </summary>
    public double Price { get; set; }
    /// <summary>
    /// 图片名称
    /// </summary>
    public string Image { get; set; }
    /// <summary>
    /// 赠送项
    /// </summary>
    public List<ThingData> Things { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 是否可重复充值
    /// </summary>
    public bool IsRepeat { get; set; }
    /// <summary>
    /// 赠送的钱币类型
    /// </summary>
    public int CurrencyCategory { get; set; }
    /// <summary>
    /// 与 Google Play 交互的产品ID
    /// </summary>
    public string ProductID { get; set; }
    /// <summary>
    /// 充值的内容类型
    /// </summary>
    public int ChargeCategory { get; set; }
}

/// <summary>
/// Nested row with no ID property, so getSingleData cannot look it up.
/// </summary>
public class ThingData
{
    public ThingData () { }
    /// <summary>
    /// 物品分类
    /// </summary>
    public int ThingCategory { get; set; }
    /// <summary>
    /// 物品数量
    /// </summary>
    public int Count { get; set; }
    /// <summary>
    /// 备注
    /// </summary>
    public object Remark { get; set; }
}
