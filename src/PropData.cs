/// <summary>
/// Table row for an item, with its title, text and prefab name.
/// </summary>
public class PropData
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
}
