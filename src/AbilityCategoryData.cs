using System.Collections.Generic;

/// <summary>
/// LitJson fills this by property name and needs the public parameterless constructor. The table
/// loads from a resource named after the class, so renaming the class needs the file renamed too.
/// </summary>
public class AbilityCategoryData  {
    public AbilityCategoryData () { }

    public int ID { get; set; }
    /// <summary>
    /// Title
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 能力描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 图片名称
    /// </summary>
    public string PicName { get; set; }
    /// <summary>
    /// 库
    /// </summary>
    public string Library { get; set; }
    /// <summary>
    /// 生效场景
    /// </summary>
    public int TriggerScene { get; set; }
    /// <summary>
    /// 参数 个数
    /// </summary>
    public List<ParameterAttribute> ParameterAttributes { get; set; }
}

public class ParameterAttribute
{
    public ParameterAttribute () { }
    /// <summary>
    /// 数字与符号数量
    /// </summary>
    public int NumberCategory { get; set; }
    /// <summary>
    /// 文本格式数量
    /// </summary>
    public int FormatCategory { get; set; }
}
