// Stands in for Unity's Android bridge (AndroidJavaClass/Object/Proxy/Runnable) and UnityPlayer.UnitySendMessage: Java classes are C# classes of the same full name.
using System;
using System.Reflection;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        internal object instance;
        internal Type type;
        internal AndroidJavaObject(Type t, object o) { type = t; instance = o; }
        public AndroidJavaObject(string className, params object[] args)
        {
            type = AndroidJavaClass.Find(className);
            instance = Activator.CreateInstance(type, Unwrap(args));
        }
        public void Call(string methodName, params object[] args) { Invoke(instance, methodName, args, BindingFlags.Instance); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Invoke(instance, methodName, args, BindingFlags.Instance)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args, BindingFlags.Static); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Invoke(null, methodName, args, BindingFlags.Static)); }
        public T GetStatic<T>(string fieldName)
        {
            // Unity reads only Java static fields, but this stub also falls back to a public
            // static C# property of that name when no such field exists.
            FieldInfo f = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static);
            PropertyInfo p = f == null ? type.GetProperty(fieldName, BindingFlags.Public | BindingFlags.Static) : null;
            if (f == null && p == null) throw new MissingMemberException(type.FullName, fieldName);
            return Result<T>(f != null ? f.GetValue(null) : p.GetValue(null, null));
        }

        object Invoke(object target, string name, object[] args, BindingFlags kind)
        {
            args = Unwrap(args ?? new object[0]);
            // The first public method whose name, parameter count and argument types fit is the
            // one called, while Unity picks the Java method by a JNI signature built from the
            // arguments.
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | kind))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                    ok = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (ok) return m.Invoke(target, args);
            }
            // Unity throws AndroidJavaException when no Java method matches, while this stub
            // throws MissingMethodException instead.
            throw new MissingMethodException(type.FullName, name);
        }
        static object[] Unwrap(object[] args)
        {
            object[] r = new object[args.Length];
            for (int i = 0; i < args.Length; i++) r[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).instance : args[i];
            return r;
        }
        static T Result<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return r == null ? default(T) : (T)(object)(r as AndroidJavaObject ?? new AndroidJavaObject(r.GetType(), r));
            return r == null ? default(T) : (T)r;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null) { }
        internal static Type Find(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(className);
                if (t != null) return t;
            }
            // Unity reports a Java class it cannot find with AndroidJavaException, while this stub
            // throws TypeLoadException.
            throw new TypeLoadException("Java class not found: " + className);
        }
    }

    public class AndroidJavaProxy
    {
        internal readonly string javaInterfaceName;
        public AndroidJavaProxy(string javaInterface) { javaInterfaceName = javaInterface; }
        // the Java side's call: runs the proxy's own method of that name
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    object r = m.Invoke(this, args);
                    return r == null ? null : r as AndroidJavaObject ?? new AndroidJavaObject(r.GetType(), r);
                }
            Debug.LogError("No such proxy method: " + GetType().Name + "." + methodName);
            return null;
        }
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        // delivered on the main thread at the start of the next frame
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            UnityEngine.Engine.Post(() =>
            {
                UnityEngine.GameObject g = UnityEngine.GameObject.Find(objectName);
                if (g == null) UnityEngine.Debug.LogError("UnitySendMessage: no object named " + objectName);
                else g.SendMessage(methodName, message);
            });
        }
    }
}
