// Stand-in helper for the Java side's fixed Unity object names: the name of the object carrying a given game script.
using UnityEngine;

static class UnityTarget
{
    // The Java code answers a fixed object; here it is whichever object carries the script.
    public static string Of(string script)
    {
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (b.GetType().Name == script) return b.gameObject.name;
        }
        return script;
    }
}
