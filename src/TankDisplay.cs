using UnityEngine;

/// <summary>
/// A display tank (factory, colour preview, menu preview) that can be recoloured.
/// </summary>
public class TankDisplay : MonoBehaviour
{
    public void SetTankColor(Color color)
    {
        foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
        {
            meshRenderer.material.color = color;
        }
    }
}
