// Stands in for Unity's player loop: the frame loop (stand-in only API), lifecycle messages, coroutines, Invoke, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // stand-in only: the host's handle on the engine (see ../shared/DESIGN.md, "The engine stand-in")
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly Stack<List<GameObject>> contexts = new Stack<List<GameObject>>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        internal static string activeScene = "", pendingScene;
        static float fixedAcc;
        static bool dirty;

        class InvokeEntry { public MonoBehaviour mb; public string method; public float at, rate; }

        public static bool QuitRequested { get; set; }
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; templates.Remove(path); }
        public static void Post(Action a) { lock (posted) posted.Enqueue(a); }

        public static void RunFor(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Time.fixedDeltaTime - 1e-4);
            for (int i = 0; i < n; i++) Step();
        }
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end - 1e-5f) return false;
                Step();
            }
            return true;
        }

        public static void Step()
        {
            while (true)
            {
                Action a;
                lock (posted) { if (posted.Count == 0) break; a = posted.Dequeue(); }
                Guard(a);
            }
            Input.BeginFrame();
            // Every frame in this stub lasts exactly fixedDeltaTime of unscaled time, scaled by
            // timeScale for deltaTime, so at timeScale 1 a Step normally runs one FixedUpdate;
            // Unity's frame length follows the real clock instead.
            float dt = Time.fixedDeltaTime;
            Time.unscaledDeltaTime = dt; Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale; Time.time += Time.deltaTime;
            Time.frameCount++;
            RunStarts();
            fixedAcc += Time.deltaTime;
            while (fixedAcc >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Guard(() => Physics.Step(Time.fixedDeltaTime));
                Resume(typeof(WaitForFixedUpdate));
            }
            Broadcast("Update");
            RunInvokes();
            Resume(null);
            Broadcast("LateUpdate");
            // WaitForEndOfFrame resumes right after LateUpdate here because this stub renders
            // nothing; Unity resumes it after the frame's rendering.
            Resume(typeof(WaitForEndOfFrame));
            EndOfFrame();
        }

        // stand-in only: the app goes to the background (true) or comes back (false): OnApplicationPause to every active script
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour m in Live().ToArray()) if (!m.destroyed) CallMessage(m, "OnApplicationPause", paused, true);
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.tr.parentT == null) DestroyNow(g);
            objects.Clear(); routines.Clear(); invokes.Clear(); toDestroy.Clear(); contexts.Clear(); templates.Clear();
            lock (posted) posted.Clear();
            activeScene = ""; pendingScene = null; fixedAcc = 0; QuitRequested = false;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0; Time.frameCount = 0; Time.timeScale = 1;
            Input.Clear();
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogException(e);
            }
        }

        // ---- registry ----
        internal static void Register(GameObject g)
        {
            objects.Add(g);
            g.sceneName = activeScene;
            if (contexts.Count > 0) { contexts.Peek().Add(g); g.building = true; }
        }
        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject g in objects.ToArray()) if (!g.destroyed && !g.template) yield return g;
        }
        internal static IEnumerable<Object> FindAll(Type t, bool includeInactive)
        {
            foreach (GameObject g in AllObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (t.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.components.ToArray()) if (!c.destroyed && t.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static void MarkTemplate(GameObject g)
        {
            g.template = true; g.kept = true;
            foreach (Transform c in g.tr.children) MarkTemplate(c.go);
        }

        // ---- builds (scenes, prefabs): lifecycle waits until the build is over ----
        internal static List<GameObject> Build(Action build, bool template)
        {
            List<GameObject> ctx = new List<GameObject>();
            contexts.Push(ctx);
            try { Guard(build); SceneFill.Fill(ctx, template); }
            finally { contexts.Pop(); }
            foreach (GameObject g in ctx) g.building = false;
            if (template) { foreach (GameObject g in ctx) { g.template = true; g.kept = true; } return ctx; }
            foreach (GameObject g in ctx)
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray()) if (c is Behaviour) Wake((Behaviour)c);
            return ctx;
        }

        // ---- lifecycle ----
        static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake", null); }
            if (b.enabledFlag && !b.enabledCalled && !b.destroyed && b.go.activeInHierarchy) { b.enabledCalled = true; CallMessage(b, "OnEnable", null); }
            dirty = true;
        }
        static void Sleep(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            CallMessage(b, "OnDisable", null);
        }
        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null && !c.go.building && c.go.activeInHierarchy) Wake(b);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.building || !b.go.activeInHierarchy) return;
            if (b.enabledFlag) Wake(b); else Sleep(b);
        }
        internal static void ActiveChanged(GameObject g, bool now)
        {
            if (g.building) return;
            foreach (Component c in g.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.destroyed) continue;
                if (now) Wake(b);
                else { Sleep(b); if (b is MonoBehaviour) StopRoutines((MonoBehaviour)b); }
            }
            foreach (Transform ch in g.tr.children.ToArray())
                if (ch.go.activeSelfFlag && !ch.go.destroyed) ActiveChanged(ch.go, now);
        }

        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static List<MonoBehaviour> Live()
        {
            live.Clear();
            foreach (GameObject g in objects.ToArray())
            {
                if (g.destroyed || g.template || g.building || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && !m.destroyed && m.enabledFlag && m.enabledCalled) live.Add(m);
                }
            }
            return live;
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10 && dirty; pass++)
            {
                dirty = false;
                foreach (MonoBehaviour m in Live().ToArray())
                {
                    if (m.started || m.destroyed || !m.isActiveAndEnabled) continue;
                    m.started = true;
                    CallMessage(m, "Start", null);
                }
            }
        }
        static void Broadcast(string message)
        {
            foreach (MonoBehaviour m in Live().ToArray())
                if (m.started && !m.destroyed && m.enabledFlag && m.go.activeInHierarchy) CallMessage(m, message, null);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object o, float t) { toDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        static void EndOfFrame()
        {
            for (int i = 0; i < toDestroy.Count; i++)
                if (toDestroy[i].Value <= Time.time + 1e-5f) { Object o = toDestroy[i].Key; toDestroy.RemoveAt(i--); DestroyNow(o); }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
        }
        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            GameObject g = o as GameObject;
            if (g != null)
            {
                if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
                g.tr.parentT = null;
                Kill(g);
                return;
            }
            Component c = o as Component;
            if (c is Transform) { DestroyNow(c.go); return; }
            if (c != null)
            {
                Behaviour b = c as Behaviour;
                if (b != null) { Sleep(b); if (b.awoken) CallMessage(b, "OnDestroy", null); }
                c.go.components.Remove(c);
                Finish(c);
                return;
            }
            if (o is ScriptableObject) CallMessage(o, "OnDestroy", null);
            o.destroyed = true;
        }
        static void Kill(GameObject g)
        {
            foreach (Component c in g.components.ToArray()) if (c is Behaviour) Sleep((Behaviour)c);
            foreach (Component c in g.components.ToArray()) if (c is Behaviour && ((Behaviour)c).awoken) CallMessage(c, "OnDestroy", null);
            foreach (Transform ch in g.tr.children.ToArray()) Kill(ch.go);
            foreach (Component c in g.components) Finish(c);
            g.destroyed = true;
            objects.Remove(g);
        }
        static void Finish(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null) { StopRoutines(m); CancelInvokes(m); }
            c.OnDestroyInternal();
            c.destroyed = true;
        }

        // ---- scenes and prefabs ----
        internal static void LoadNow(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && !g.kept && !g.template && g.tr.parentT == null) DestroyNow(g);
            activeScene = name;
            Build(build, false);
        }
        internal static GameObject Template(string path)
        {
            GameObject t;
            if (templates.TryGetValue(path, out t) && t != null) return t;
            Func<GameObject> f;
            if (!prefabs.TryGetValue(path, out f)) return null;
            GameObject root = null;
            string keep = activeScene;
            activeScene = "";
            Build(() => root = f(), true);
            activeScene = keep;
            if (root != null) { MarkTemplate(root); templates[path] = root; }
            return root;
        }

        // ---- messages by reflection ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        static MethodInfo[] Methods(Type t, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!methodCache.TryGetValue(t, out byName)) methodCache[t] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] r;
            if (byName.TryGetValue(name, out r)) return r;
            List<MethodInfo> l = new List<MethodInfo>();
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (MethodInfo mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1 && l.TrueForAll(o => o.GetBaseDefinition() != mi.GetBaseDefinition())) l.Add(mi);
            return byName[name] = l.ToArray();
        }
        // calls obj.name(arg) (or name() when the method takes none); Start/IEnumerator results run as coroutines
        internal static bool CallMessage(object obj, string name, object arg, bool withArg = false)
        {
            MethodInfo[] ms = Methods(obj.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo pick = null; object[] args = null;
            foreach (MethodInfo mi in ms)
            {
                ParameterInfo[] ps = mi.GetParameters();
                if (ps.Length == 1 && withArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = mi; args = new[] { arg }; break; }
                // stand-in only: a text argument (the start's input line) reaches a method taking a number, bool or enum
                object conv;
                if (ps.Length == 1 && withArg && arg is string && pick == null && TryConvert((string)arg, ps[0].ParameterType, out conv)) { pick = mi; args = new[] { conv }; }
                if (ps.Length == 0 && pick == null) pick = mi;
                if (ps.Length == 1 && !withArg && ps[0].IsOptional && pick == null) { pick = mi; args = new[] { ps[0].DefaultValue }; }
            }
            if (pick == null)
            {
                Debug.LogError(name + " has no overload taking " + (arg == null ? "no argument" : arg.GetType().Name));
                return true;
            }
            Guard(() =>
            {
                object r = pick.Invoke(obj, args);
                // Any message whose method returns an IEnumerator starts a coroutine here, Awake
                // and Update included; Unity accepts the coroutine form only for Start and certain
                // event messages and reports an error for Awake or Update.
                if (r is IEnumerator && obj is MonoBehaviour) StartRoutine((MonoBehaviour)obj, (IEnumerator)r);
            });
            return true;
        }
        static bool TryConvert(string s, Type t, out object v)
        {
            v = null;
            try
            {
                if (t.IsEnum) v = Enum.Parse(t, s, true);
                else if (t.IsPrimitive) v = Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return v != null;
        }
        internal static object InvokeMethod(MonoBehaviour mb, string name, object arg)
        {
            foreach (MethodInfo mi in Methods(mb.GetType(), name))
            {
                int n = mi.GetParameters().Length;
                if (n == 0 || n == 1)
                {
                    object r = null;
                    Guard(() => r = mi.Invoke(mb, n == 0 ? null : new[] { arg }));
                    return r;
                }
            }
            Debug.LogError("Coroutine '" + name + "' couldn't be started!");
            return null;
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
        {
            Coroutine co = new Coroutine { owner = mb };
            if (e == null) { co.done = true; return co; }
            if (mb.go == null || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                co.done = true; return co;
            }
            co.stack.Push(e);
            routines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                if (y is Coroutine && ((Coroutine)y).done) continue;
                co.waitFor = y is WaitForSeconds ? (object)(Time.time + ((WaitForSeconds)y).seconds) : y;
                co.resumeAt = Time.frameCount;
                return;
            }
            routines.Remove(co);
        }
        static void Resume(Type phase)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done || !routines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; routines.Remove(co); continue; }
                object w = co.waitFor;
                bool go;
                if (phase != null) go = w != null && w.GetType() == phase;
                else if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) go = false;
                else if (w is float) go = Time.time >= (float)w - 1e-5f;
                else if (w is Coroutine) go = ((Coroutine)w).done;
                else if (w is AsyncOperation) go = ((AsyncOperation)w).isDone;
                else go = co.resumeAt < Time.frameCount;
                if (go) Advance(co);
            }
        }
        internal static void StopRoutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in routines.ToArray())
                if (co.owner == (object)mb) { co.done = true; routines.Remove(co); }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.time + time, rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour mb)
        {
            invokes.RemoveAll(i => i.mb == (object)mb);
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.at > Time.time + 1e-5f) continue;
                if (i.rate < 0) invokes.Remove(i); else i.at += Math.Max(i.rate, 1e-4f);
                if (!CallMessage(i.mb, i.method, null)) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Simulated clock: this equals unscaledTime and advances only through Step, unlike Unity,
        /// where it reads the real time elapsed since startup.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }
}
