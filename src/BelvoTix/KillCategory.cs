/*
 * Kill kinds sent with death RPCs; any value except None is appended to kill tips.
 */
namespace BelvoTix
{
    public enum KillCategory
    {
        None,
        FirstBlood,
        DoubleKill,
        TripleKill,
        Unstoppable,
        ShutDown,
    }
}
