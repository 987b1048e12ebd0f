/// <summary>
/// The numbers RuneData.Category holds in the data.
/// </summary>
public enum RuneCategory
{
    Attack = 1,
    AttackSpeed = 2,
    Life = 3,
    MoveSpeed = 4,
}
