using UnityEngine;

/// <summary>
/// Slow sideways drift of the menu camera; panels stop it while they are open.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public bool NeedCameraMove = true;
    public float speed = 0.2f;
    public float range = 1f;

    private Vector3 origin;
    private float moveTime;

    void Start()
    {
        origin = transform.position;
    }

    void Update()
    {
        if (NeedCameraMove)
        {
            moveTime += Time.deltaTime;
            transform.position = origin + new Vector3(Mathf.Sin(moveTime * speed) * range, 0f, 0f);
        }
    }
}
