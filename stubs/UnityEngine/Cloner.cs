// Stands in for Unity's Instantiate: copies a GameObject tree with its components and remaps references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (src == null)
            {
                Object o = (Object)Activator.CreateInstance(original.GetType(), true);
                // Every field declared below Object is copied here, private and [NonSerialized]
                // ones included, whereas Unity's Instantiate of a non-GameObject object such as a
                // ScriptableObject carries over only its serialized fields.
                for (Type x = original.GetType(); x != typeof(Object); x = x.BaseType)
                    foreach (FieldInfo f in x.GetFields(All)) f.SetValue(o, Copy(f.GetValue(original), map, 0));
                o.name = original.name + "(Clone)";
                return o;
            }
            GameObject root = Make(src, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
            Transform t = root.tr;
            if (!placed && (parent == null || worldStays)) { placed = true; pos = src.tr.position; rot = src.tr.rotation; t.ls = src.tr.lossyScale; }
            if (parent != null)
            {
                t.parentT = parent; parent.children.Add(t);
                if (parent.go.template) Engine.MarkTemplate(root);
            }
            if (placed) { t.position = pos; t.rotation = rot; }
            if (!root.building && root.activeInHierarchy) Engine.ActiveChanged(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        // creates the objects and empty components (no lifecycle yet), recording old -> new
        static GameObject Make(GameObject src, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : null);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag; g.hideFlags = src.hideFlags;
            map[src] = g; map[src.tr] = g.tr;
            Transform s = src.tr, d = g.tr;
            d.lp = s.lp; d.lr = s.lr; d.ls = s.ls;
            RectTransform rs = s as RectTransform, rd = d as RectTransform;
            if (rs != null) { rd.sizeDelta = rs.sizeDelta; rd.pivot = rs.pivot; }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in s.children)
            {
                GameObject cg = Make(ch.go, map);
                cg.tr.parentT = d; d.children.Add(cg.tr);
            }
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        // the fields a clone copies: every field of the engine's own components, the serialized ones of scripts
        internal static FieldInfo[] Fields(Type t)
        {
            FieldInfo[] r;
            if (fieldCache.TryGetValue(t, out r)) return r;
            List<FieldInfo> l = new List<FieldInfo>();
            for (Type x = t; x != null && x != typeof(Behaviour) && x != typeof(Component) && x != typeof(Object); x = x.BaseType)
            {
                bool native = x.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in x.GetFields(All))
                    if (native ? !f.IsNotSerialized : Serialized(f) && SerializableType(f.FieldType)) l.Add(f);
            }
            return fieldCache[t] = l.ToArray();
        }
        internal static bool Serialized(FieldInfo f)
        {
            return !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }
        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
            return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            Behaviour bs = src as Behaviour;
            if (bs != null) ((Behaviour)dst).enabledFlag = bs.enabledFlag;
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }

        // one value: objects inside the tree remapped, lists/arrays and plain serializable classes copied
        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v is Delegate) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            if (depth > 8) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) n.Add(Copy(x, map, depth + 1));
                return n;
            }
            // System-namespace objects reached inside a nested class, such as a collection, are
            // kept as the original's own reference here rather than rebuilt, so original and clone
            // share them.
            if ((t.Namespace ?? "").StartsWith("System") || t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            if (!t.IsSerializable && t.Assembly != typeof(Object).Assembly) return v;
            object c = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? FormatterServices.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (FieldInfo f in x.GetFields(All)) if (!f.IsNotSerialized) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
            return c;
        }
    }
}
