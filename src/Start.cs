using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The start, the host's part: registers the scene table and the prefab table (scenes and prefabs
/// are data in Unity), points the game at the server on this machine, loads Splash and runs the
/// frame loop. Each input line "ObjectName Method [argument]" is delivered with SendMessage.
/// </summary>
public static partial class Start
{
    public static void Main(string[] args)
    {
        GlobalManager.serverIP = Setting("TANK_SERVER", "127.0.0.1");
        BelvoTix.SplashUIController.SERVER_HOST = GlobalManager.serverIP;
        ApiManager.port = int.Parse(Setting("TANK_API_PORT", "5080"));
        NetWorkSend.port = int.Parse(Setting("TANK_RELAY_PORT", "5055"));
        // a second client on this machine needs its own device id and save folder
        SystemInfo.deviceUniqueIdentifier = Setting("TANK_DEVICE_ID", SystemInfo.deviceUniqueIdentifier);
        Application.persistentDataPath = Setting("TANK_DATA", Application.persistentDataPath);
        Register();
        SceneManager.LoadScene("Splash");

        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string l = line;
                Engine.Post(() => Deliver(l));
            }
            Engine.Post(() => Engine.QuitRequested = true);
        });
        reader.IsBackground = true;
        reader.Start();

        var clock = System.Diagnostics.Stopwatch.StartNew();
        string shown = null;
        while (!Engine.QuitRequested)
        {
            Engine.Step();
            string scene = SceneManager.GetActiveScene().name;
            if (scene != shown) Console.WriteLine("scene " + (shown = scene));
            int wait = (int)(Time.unscaledTime * 1000 - clock.ElapsedMilliseconds);
            if (wait > 0) Thread.Sleep(wait);
        }
    }

    static string Setting(string name, string fallback)
    {
        return Environment.GetEnvironmentVariable(name) ?? fallback;
    }

    // "ObjectName Method [argument]": the way a button or a phone SDK reaches a script
    public static void Deliver(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 3);
        if (parts.Length < 2) return;
        GameObject go = Find(parts[0]);
        if (go == null) { Debug.Log("no object " + parts[0]); return; }
        // the store's grants follow a paid order or a watched ad, never a line
        if (go.GetComponent<Purchaser>() != null && (parts[1] == "MiGuBuySuccess" || parts[1] == "AdsFinished")) { Debug.Log("refused " + parts[1]); return; }
        object arg = parts.Length == 3 ? parts[2] : null;
        // a touch: "x,y" is the finger's screen position
        if (parts[1].StartsWith("OnPointer") || parts[1] == "OnDrag")
        {
            string[] xy = (parts.Length == 3 ? parts[2] : "0,0").Split(',');
            arg = new PointerEventData(null) { position = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)) };
        }
        go.SendMessage(parts[1], arg);
    }

    // "Path#n[/child]": the n-th active object at that path (1-based, in the order they were made), for rows that share a name
    static GameObject Find(string path)
    {
        int hash = path.IndexOf('#');
        if (hash < 0) return GameObject.Find(path);
        int slash = path.IndexOf('/', hash);
        if (slash < 0) slash = path.Length;
        int n = int.Parse(path.Substring(hash + 1, slash - hash - 1));
        string[] names = path.Substring(0, hash).Trim('/').Split('/');
        foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            Transform t = g.transform;
            int i = names.Length - 1;
            for (; i >= 0 && t != null && t.name == names[i]; i--) t = t.parent;
            if (i >= 0 || --n > 0) continue;
            t = slash < path.Length ? g.transform.Find(path.Substring(slash + 1)) : g.transform;
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
        return null;
    }

    public static void Register()
    {
        RegisterMenuScenes();
        RegisterMatchScenes();
    }

    // A child object under parent carrying the components; hidden when active is false.
    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static GameObject Hidden(string name, Transform parent, params Type[] components)
    {
        GameObject go = Obj(name, parent, components);
        go.SetActive(false);
        return go;
    }
}
