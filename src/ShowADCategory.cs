/// <summary>
/// Only an unused MainUIController field names this; no member is read anywhere.
/// </summary>
public enum ShowADCategory
{
}
