/// <summary>
/// Has no ID property, so getSingleData cannot be used with it.
/// </summary>
public class BuyCondition  {
    public BuyCondition () { }
    
    /// <summary>
    /// 购买价格币种
    /// </summary>
    public int MoneyCategory { get; set; }
    /// <summary>
    /// 购买价格
    /// </summary>
    public int MoneyCount { get; set; }
}
