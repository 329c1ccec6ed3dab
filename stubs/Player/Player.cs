// The host's part: starts the stand-in servers and the game, and drives it with the Player's commands.
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host;

public class Player : IDisposable
{
    public readonly StandInServers.GameServer Server = new StandInServers.GameServer();
    bool m_bQuit;
    public bool Quit => m_bQuit || EngineHost.QuitRequested;

    // prefsFolder: where PlayerPrefs are kept (a new device when it is a new folder); the engine's default when null.
    public Player(string prefsFolder = null)
    {
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_HOST", Server.Url);
        Environment.SetEnvironmentVariable("PASSPORT_URL", Server.Url + "passport/");
        Environment.SetEnvironmentVariable("ONLINE_CONFIG_URL", Server.Url + "sdk/online_config.txt");
        Environment.SetEnvironmentVariable("PLAYGROUND_URL", Server.Url + "playground/");
        if (prefsFolder != null) Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFolder);
        Restart();
    }

    // The game starts (again) at its logo scene, as a new process on this device, the servers still running.
    public void Restart()
    {
        EndGame();
        ResetGameStatics();
        Application.LoadLevel("logo");
        Wait(0.5f);
    }

    // The chat's thread is the game's: it ends with the game, before the engine is cleared (MsgHandler is internal).
    static void EndGame()
    {
        System.Type chat = typeof(GameClient).Assembly.GetType("MsgHandler");
        object handler = typeof(Singleton<>).MakeGenericType(chat).GetProperty("Instance").GetValue(null);
        chat.GetMethod("Close").Invoke(handler, null);
        EngineHost.Reset();
    }

    // Each game starts as in a new process: the static fields of the game's assembly go back to their first values
    // (those of Singleton<T> included), so a game does not inherit the last one's when a process runs several.
    static void ResetGameStatics()
    {
        foreach (System.Type type in typeof(GameClient).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            ResetStatics(type);
            if (!type.IsAbstract && !type.IsValueType && type.GetConstructor(System.Type.EmptyTypes) != null)
                ResetStatics(typeof(Singleton<>).MakeGenericType(type));
        }
    }

    static void ResetStatics(System.Type type)
    {
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            if (!field.IsLiteral && !field.IsInitOnly)
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        if (type.TypeInitializer == null) return;
        // The runtime runs a type initializer once; a call from IL runs it again.
        var rerun = new System.Reflection.Emit.DynamicMethod("cctor", null, null, type.Module, true);
        var il = rerun.GetILGenerator();
        il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
        il.Emit(System.Reflection.Emit.OpCodes.Ret);
        rerun.Invoke(null, null);
    }

    // Runs one command line; returns what it prints.
    public string Run(string line)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "show": return Show();
            case "click": Click(rest); break;
            case "call":
                string[] c = rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                Call(c[0], c[1], c.Length > 2 ? c[2] : null);
                break;
            case "type":
                string[] t = rest.Split(' ', 2);
                Type(t[0], t.Length > 1 ? t[1] : "");
                break;
            case "key": Key(Enum.Parse<KeyCode>(rest, true)); break;
            case "wait": Wait(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return "";
            case "quit": m_bQuit = true; return "";
            default: return "unknown command: " + parts[0];
        }
        return "";
    }

    public void Wait(float seconds) => EngineHost.Run(seconds);

    // Each command but Show and Wait is followed by a fifth of a second of frames.
    const float SETTLE = 0.2f;

    public void Click(string path)
    {
        UICamera.Tap(Find(path));
        Wait(SETTLE);
    }

    public void Call(string path, string method, string arg)
    {
        GameObject go = Find(path);
        if (arg == null) go.SendMessage(method);
        else if (int.TryParse(arg, out int n) && TakesInt(go, method)) go.SendMessage(method, n);
        else go.SendMessage(method, arg);
        Wait(SETTLE);
    }

    // Whether a script of the object has that method with an int parameter (a numeric ARG is then sent as one).
    static bool TakesInt(GameObject go, string method) => go.GetComponents<MonoBehaviour>().Any(mb => mb.GetType()
        .GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
        .Any(m => m.Name == method && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(int)));

    public void Type(string path, string text)
    {
        Find(path).GetComponent<UIInput>().text = text;
        Wait(SETTLE);
    }

    public void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.Frame();
        Wait(SETTLE);
    }

    static IEnumerable<Transform> Layers()
    {
        foreach (UICamera cam in UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[])
            for (int i = 0; i < cam.transform.childCount; i++)
                yield return cam.transform.GetChild(i);
    }

    // Finds an active object by its chain of names from a layer.
    public GameObject Find(string path)
    {
        string[] names = path.Split('/');
        foreach (Transform layer in Layers())
        {
            if (layer.name != names[0] || !layer.gameObject.activeInHierarchy) continue;
            Transform node = Find(layer, names, 1);
            if (node != null) return node.gameObject;
        }
        throw new ArgumentException("no active object at " + path);
    }

    // The first active object down names[i..] from parent, trying each child of a name ("name#n": its n-th active one).
    static Transform Find(Transform parent, string[] names, int i)
    {
        if (i == names.Length) return parent;
        int mark = names[i].LastIndexOf('#'), nth = 0, seen = 0;
        string name = mark > 0 && int.TryParse(names[i].Substring(mark + 1), out nth) ? names[i].Substring(0, mark) : names[i];
        for (int c = 0; c < parent.childCount; c++)
        {
            Transform child = parent.GetChild(c);
            if (child.name != name || !child.gameObject.activeInHierarchy || (nth > 0 && ++seen != nth)) continue;
            Transform node = Find(child, names, i + 1);
            if (node != null) return node;
        }
        return null;
    }

    // The active UI: one line an object, its path from the UI root, then its label's or input's text.
    public string Show()
    {
        var sb = new StringBuilder();
        foreach (Transform layer in Layers())
            if (layer.gameObject.activeInHierarchy) Show(layer, layer.name, sb);
        return sb.ToString();
    }

    static void Show(Transform node, string path, StringBuilder sb)
    {
        UIInput input = node.GetComponents<UIInput>().FirstOrDefault();
        UILabel label = node.GetComponents<UILabel>().FirstOrDefault();
        string text = input != null ? input.text : label != null ? label.text : null;
        sb.Append(path);
        if (!string.IsNullOrEmpty(text)) sb.Append("  ").Append(text.Replace("\n", "\\n"));
        sb.Append('\n');
        for (int i = 0; i < node.childCount; i++)
        {
            Transform child = node.GetChild(i);
            if (child.gameObject.activeInHierarchy) Show(child, path + "/" + child.name, sb);
        }
    }

    public void Dispose()
    {
        EndGame();
        Server.Dispose();
    }
}
