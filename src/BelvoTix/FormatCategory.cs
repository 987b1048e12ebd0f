/// <summary>
/// The numbers ParameterAttribute.FormatCategory holds in the data.
/// </summary>
public enum FormatCategory
{
    Original,
    Percentage,
}
