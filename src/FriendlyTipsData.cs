using System.Collections.Generic;

/// <summary>
/// Tips is null when the JSON row has no Tips key, so check it before iterating.
/// </summary>
public class FriendlyTipsData  {
    public FriendlyTipsData () { }

    /// <summary>
    /// id
    /// </summary>
	public int ID { get; set; }
    /// <summary>
    /// 名称
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// 提示我们在这个模块可以说
    /// </summary>
    public List<FriendlyTipModel> Tips { get; set; }
}

/// <summary>
/// 模型 友好提示数据 单个提示信
/// </summary>
public class FriendlyTipModel
{
    public FriendlyTipModel () { }
    /// <summary>
    /// 介绍
    /// </summary>
    public string Description { get; set; }
}
