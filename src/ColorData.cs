/// <summary>
/// Color is kept as text, and turning it into a colour is up to the reader.
/// </summary>
public class ColorData  {
    public ColorData () { }

    /// <summary>
    /// id
    /// </summary>
	public int ID { get; set; }
    /// <summary>
    /// 颜色
    /// </summary>
    public string Color { get; set; }
    /// <summary>
    /// 价格
    /// </summary>
    public int Price { get; set; }
}
