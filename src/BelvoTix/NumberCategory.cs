/// <summary>
/// The numbers ParameterAttribute.NumberCategory holds in the data.
/// </summary>
public enum NumberCategory
{
    Int,
    Double,
}
