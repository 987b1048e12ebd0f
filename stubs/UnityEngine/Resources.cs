// Stands in for Unity's Resources: prefabs from the program's prefab table, text from files, blank art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = Engine.Template(path);
                if (g != null) return typeof(Component).IsAssignableFrom(type) ? (Object)g.GetComponent(type) : g;
                if (type != typeof(Object)) return null;
            }
            string file = FindFile(path);
            // When the type is Object, any file found loads as a TextAsset, whatever kind of file
            // it is. Unity would return the asset the file was imported as.
            if (type == typeof(TextAsset) || type == typeof(Object)) return file == null ? null : Text(file);
            // Art and sound are never read from disk. A concrete type gets a cached blank instance
            // even for a path with no asset behind it, where Unity's Load returns null.
            return Art(path, type);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> l = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) l.Add((T)o);
            return l.ToArray();
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> l = new List<Object>();
            string dir = Path.Combine(Root, path);
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
            Array.Sort(files, StringComparer.Ordinal);
            if (type == typeof(GameObject) || type == typeof(Object))
                foreach (string p in new List<string>(Engine.prefabs.Keys))
                    if (p.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase) && p.IndexOf('/', path.TrimEnd('/').Length + 1) < 0) l.Add(Engine.Template(p));
            foreach (string f in files)
            {
                if (f.EndsWith(".meta")) continue;
                if (type == typeof(TextAsset) || type == typeof(Object)) l.Add(Text(f));
                else if (type != typeof(GameObject)) l.Add(Art(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f), type));
            }
            l.RemoveAll(o => o == null);
            return l.ToArray();
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (File.Exists(full)) return full;
            if (!Directory.Exists(dir)) return null;
            string[] m = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            foreach (string f in m) if (!f.EndsWith(".meta")) return f;
            return null;
        }
        static TextAsset Text(string file)
        {
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
        // art and sound: a blank placeholder named after the last part of the path
        static Object Art(string path, Type type)
        {
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            string key = type.FullName + ":" + path;
            Object o;
            if (art.TryGetValue(key, out o) && o != null) return o;
            o = (Object)Activator.CreateInstance(type, true);
            o.name = path.Substring(path.LastIndexOf('/') + 1);
            return art[key] = o;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation { }
}
