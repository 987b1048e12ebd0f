/*
 * Royale match phases; Tank.DeadHandle sets GameOver when the local character dies, unless the
 * state is already End.
 */
namespace BelvoTix
{
    public enum RoyaleState
    {
        None,
        Start,
        Aircraft,
        Battle,
        BombStart,
        SafeRefresh,
        PoisonusTip,
        BombEnd,
        PoisonousFamine,
        SafeSmallOne,
        SafeSmallTwo,
        SafeDisappear,
        GameOver,
        End,
    }
}
