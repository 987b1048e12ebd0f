// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction): runtime listeners and the persistent ones of scenes and prefabs.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        [System.NonSerialized] readonly List<UnityAction> calls = new List<UnityAction>();
        // the listeners a scene or prefab holds (Unity's persistent calls): Instantiate points the copy's at the copied objects
        readonly List<Object> targets = new List<Object>();
        readonly List<MethodInfo> methods = new List<MethodInfo>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        // stand-in only (the editor's UnityEventTools.AddPersistentListener): call is a method of a scene or prefab object
        public void AddPersistentListener(UnityAction call) { targets.Add((Object)call.Target); methods.Add(call.Method); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke()
        {
            for (int i = 0; i < targets.Count; i++) methods[i].Invoke(targets[i], null);
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }

    public abstract class UnityEvent<T0>
    {
        [System.NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}
