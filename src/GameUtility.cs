using UnityEngine;

public static class GameUtility
{
    /// <summary>
    /// Puts child under parent with an identity local transform.
    /// </summary>
    public static void Parent(Transform child, Transform parent)
    {
        child.SetParent(parent, false);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }
}
