using UnityEngine;

/// <summary>
/// Arrow at the player's tank that points to the leading player.
/// </summary>
public class Beacon : MonoBehaviour
{
    public Transform target;
    public Transform player;

    void Update()
    {
        if (target == null || player == null)
        {
            return;
        }
        transform.position = player.position;
        transform.LookAt(new Vector3(target.position.x, player.position.y, target.position.z));
    }
}
