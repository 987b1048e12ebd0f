using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game world for each test: the engine reset, a new save folder, the game's static state
/// as at start, the program's own scene and prefab tables, and the server stand-in on loopback.
/// </summary>
public static class World
{
    static GameServer.Server server;
    static List<KeyValuePair<FieldInfo, object>> statics;
    public static int HttpPort, RelayPort;

    public static GameServer.Server Server { get { return server; } }

    public static void Begin(string scene = null)
    {
        if (server == null)
        {
            HttpPort = FreePort(); RelayPort = FreePort();
            server = new GameServer.Server();
            server.Start(HttpPort, RelayPort);
            statics = Snapshot();
            Start.Register();
        }
        string dir = Path.Combine(Path.GetTempPath(), "tank-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Fresh(dir);
        Application.platform = RuntimePlatform.Android;
        if (scene != null) Load(scene);
    }

    // A new run of the program on this machine: the engine and the game's statics as at start, the save kept.
    public static void Restart(string scene)
    {
        Fresh(Application.persistentDataPath);
        Load(scene);
    }

    static void Fresh(string dir)
    {
        Engine.Reset();
        Restore();
        UnityEngine.Random.InitState(1);
        Application.persistentDataPath = dir;
        Application.dataPath = dir;
        GlobalManager.serverIP = "127.0.0.1";
        BelvoTix.SplashUIController.SERVER_HOST = "127.0.0.1";
        ApiManager.port = HttpPort;
        NetWorkSend.port = RelayPort;
    }

    public static void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Engine.Step();
        Engine.Step();
    }

    public static bool RunUntil(Func<bool> done, float seconds = 10) { return Engine.RunUntil(done, seconds); }

    // Steps the world in real time until done, for answers that come from other threads or programs.
    public static bool Wait(Func<bool> done, int ms = 15000)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < ms) { Engine.Step(); System.Threading.Thread.Sleep(2); }
        return done();
    }

    public static string SceneName { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    // Presses a button the way a player does.
    public static void Click(UnityEngine.UI.Button button) { button.onClick.Invoke(); Engine.Step(); }

    static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // The game's statics as the program starts, so that each test begins where a new run begins.
    static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        var list = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Assembly a in new[] { typeof(GlobalManager).Assembly, typeof(DG.Tweening.Tween).Assembly })
            foreach (Type t in a.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (Exception) { continue; }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && (!f.IsInitOnly || f.GetValue(null) is ICollection)) list.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
            }
        return list;
    }

    static void Restore()
    {
        foreach (var p in statics)
        {
            if (!p.Key.IsInitOnly) { p.Key.SetValue(null, Copy(p.Value)); continue; }
            object now = p.Key.GetValue(null);
            if (now is IDictionary) { ((IDictionary)now).Clear(); foreach (DictionaryEntry e in (IDictionary)p.Value) ((IDictionary)now)[e.Key] = e.Value; }
            else if (now is IList && !(now is Array)) { ((IList)now).Clear(); foreach (object o in (IList)p.Value) ((IList)now).Add(o); }
        }
    }

    static object Copy(object v)
    {
        if (v is ICollection && !(v is Array) && v.GetType().GetConstructor(new[] { v.GetType() }) == null)
        {
            var c = (ICollection)Activator.CreateInstance(v.GetType());
            if (c is IDictionary) foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)c)[e.Key] = e.Value;
            else if (c is IList) foreach (object o in (IList)v) ((IList)c).Add(o);
            return c;
        }
        return v;
    }
}
