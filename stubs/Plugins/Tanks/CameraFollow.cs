// Stands in for the Unity Tanks sample's camera rig follower: the rig keeps to the tank it is given.
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform m_TankToFollowTransform;

    void LateUpdate()
    {
        if (m_TankToFollowTransform != null)
        {
            transform.position = m_TankToFollowTransform.position;
        }
    }
}
