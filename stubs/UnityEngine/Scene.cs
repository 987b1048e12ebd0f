// Stands in for Unity's scene loading (SceneManager, Scene) and the filling of a scene's serialized references.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{

    public struct Scene
    {
        readonly string n;
        internal Scene(string name) { n = name ?? ""; }
        public string name { get { return n; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        // loads at the end of the current frame
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}

namespace UnityEngine
{
    // fills a freshly built scene's (or prefab's) serialized references that are still null, as the scene data would
    static class SceneFill
    {
        const int MaxDepth = 3;

        internal static void Fill(List<GameObject> ctx, bool template)
        {
            foreach (GameObject g in ctx.ToArray()) FillObject(g, ctx, 0, template);
            made.Clear();
        }

        // a prefab cannot point at a scene's script: there a script-typed field gets no new child
        static void FillObject(GameObject g, List<GameObject> ctx, int depth, bool template)
        {
            if (g.destroyed) return;
            foreach (Component c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Object).Assembly) continue;
                foreach (FieldInfo f in RefFields(c.GetType()))
                {
                    if (f.GetValue(c) != null) continue;
                    Object v = Existing(g, f, ctx);
                    // Unity never creates objects to fill a null reference. Here a missing
                    // reference gets a new child named after the field, nested at most three
                    // levels deep. In a prefab this happens only if the field is a GameObject or
                    // an engine type.
                    if (v == null && depth < MaxDepth && !(template && f.FieldType != typeof(GameObject) && f.FieldType.Assembly != typeof(Object).Assembly))
                        v = NewChild(g, f, ctx, depth, template);
                    if (v != null) f.SetValue(c, v);
                }
            }
        }

        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] RefFields(Type t)
        {
            FieldInfo[] r;
            if (cache.TryGetValue(t, out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            foreach (FieldInfo f in Cloner.Fields(t))
                if (f.DeclaringType.Assembly != typeof(Object).Assembly && !f.IsDefined(typeof(HideInInspector), true)
                    && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
                    l.Add(f);
            return cache[t] = l.ToArray();
        }

        static readonly HashSet<GameObject> made = new HashSet<GameObject>();

        // an object of the build named after the field (under the owner first), else (for scripts and cameras) one already carrying the type
        static Object Existing(GameObject owner, FieldInfo f, List<GameObject> ctx)
        {
            Type t = f.FieldType;
            foreach (bool under in new[] { true, false })
                foreach (GameObject g in ctx)
                    if (!g.destroyed && string.Equals(g.name, f.Name, StringComparison.OrdinalIgnoreCase) && (under ? g.tr.IsChildOf(owner.tr) : !made.Contains(g)))
                    {
                        if (t == typeof(GameObject)) return g;
                        Component c = g.GetComponent(t);
                        if (c != null) return c;
                    }
            if (t == typeof(GameObject) || t.Assembly == typeof(Object).Assembly && !typeof(Camera).IsAssignableFrom(t)) return null;
            foreach (GameObject g in ctx)
            {
                if (g.destroyed) continue;
                Component c = g.GetComponent(t);
                if (c != null) return c;
            }
            return null;
        }

        static Object NewChild(GameObject owner, FieldInfo f, List<GameObject> ctx, int depth, bool template)
        {
            Type t = f.FieldType;
            if (t != typeof(GameObject) && (t.IsAbstract || t.IsInterface)) return null;
            GameObject n = new GameObject(f.Name);
            made.Add(n);
            n.tr.SetParent(owner.tr, false);
            Object v = n;
            if (t == typeof(Transform)) v = n.tr;
            else if (t != typeof(GameObject)) v = n.AddComponent(t);
            // A child made for a field or type whose name contains Panel starts inactive. Unity
            // has no such rule: each object's active state comes from the saved scene.
            if (f.Name.IndexOf("Panel", StringComparison.OrdinalIgnoreCase) >= 0 || t.Name.Contains("Panel")) n.activeSelfFlag = false;
            FillObject(n, ctx, depth + 1, template);
            return v;
        }
    }
}
