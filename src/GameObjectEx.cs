using System.Collections.Generic;
using UnityEngine;

public static class GameObjectEx
{
    /// <summary>
    /// Detaches and destroys every child, so the object is empty at once.
    /// </summary>
    public static void RemoveAllChildren(this GameObject go)
    {
        foreach (GameObject child in GetChildren(go))
        {
            child.transform.SetParent(null);
            Object.Destroy(child);
        }
    }

    public static List<GameObject> GetChildren(this GameObject go)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform t in go.transform)
        {
            children.Add(t.gameObject);
        }
        return children;
    }
}
