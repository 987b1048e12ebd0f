/*
 * Match states; at End, Tank.Dead, Enemy AI and Respawn all stop.
 */
namespace BelvoTix
{
    public enum GameState
    {
        None,
        Starting,
        GameOver,
        End,
    }
}
