/*
 * Four per-player match outcomes: None, Vitory, Defeat and Fair.
 */
namespace BelvoTix
{
    public enum PlayerGameResult
    {
        None,
        Vitory,
        Defeat,
        Fair,
    }
}
