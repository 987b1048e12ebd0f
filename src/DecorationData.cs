using System.Collections.Generic;

/// <summary>
/// Prefabs holds one name as a string. A missing AdditionalAttributes key leaves the list null
/// rather than empty.
/// </summary>
public class DecorationData  {
    public DecorationData () { }

    public int ID { get; set; }
    /// <summary>
    /// 饰物名称
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 图片名称
    /// </summary>
    public string Image { get; set; }
    /// <summary>
    /// 对应的prefab名称
    /// </summary>
    public string Prefabs { get; set; }
    /// <summary>
    /// 购买价格
    /// </summary>
    public int Price { get; set; }
    /// <summary>
    /// 装饰类型
    /// </summary>
    public int ObjectCategory { get; set; }
    /// <summary>
    /// 表情类型
    /// </summary>
    public int Category { get; set; }
    /// <summary>
    /// 附加属性 冷却， 伤害 速度
    /// </summary>
    public List<DecorationAdditionalAttribute> AdditionalAttributes { get; set; }
}

/// <summary>
/// Nested under DecorationData with no ID property, so getSingleData cannot look it up.
/// </summary>
public class DecorationAdditionalAttribute
{
    public DecorationAdditionalAttribute () { }
    /// <summary>
    /// 附加属性分类
    /// </summary>
    public int AttributeCategory { get; set; }
    /// <summary>
    /// 属性数值
    /// </summary>
    public double AttributeValue { get; set; }
}
