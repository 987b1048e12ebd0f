/*
 * Enum of two execution kinds, 单次 and 周期.
 */
namespace BelvoTix
{
    public enum ExecuteCategory
    {
        单次,
        周期,
    }
}
