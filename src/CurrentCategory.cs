/// <summary>
/// The numbers ChargePointData.CurrencyCategory holds in the data.
/// </summary>
public enum CurrentCategory
{
    Gold = 1,
    Gem = 2,
    RMB = 3,
    Ads = 4,
}
