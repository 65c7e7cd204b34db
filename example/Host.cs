// Stands in for the Unity editor's player input: reads the player's typed commands, passes the
// clicks, taps, keys and touches to the engine stand-in, runs the frames and describes the screen.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Host
{
    const int FramesPerSecond = 60;

    public static void Main(string[] args)
    {
        Scenes.Register();
        Load(args.Length > 0 ? args[0] : "MainMenu");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(Run(line));
        // The engine writes the player's preferences when the game quits.
        PlayerPrefs.Save();
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (w.Length == 0 ? "" : w[0])
            {
                case "": return "";
                case "wait": Wait(Number(w[1])); return "";
                case "click": return Click(w[1], w[2], w.Length > 3 ? w[3] : null);
                case "tap": return Tap(w[1]);
                case "key":
                    KeyCode key = Enum.Parse<KeyCode>(w[1]);
                    Input.SetKey(key, true);
                    Wait(Number(w[2]));
                    Input.SetKey(key, false);
                    return "";
                case "touch":
                    Input.SetTouches(new Touch { deltaPosition = new Vector2(Number(w[1]), 0) });
                    Wait(Number(w[2]));
                    Input.SetTouches();
                    return "";
                case "show": return Show();
                case "inspect": return Inspect(w[1]);
                case "scene": Load(w[1]); return "";
                default: return "unknown command: " + w[0] + "\n";
            }
        }
        catch (Exception e)
        {
            return "error: " + (e.InnerException ?? e).Message + "\n";
        }
    }

    /// <summary>A new scene, shown for one frame, as the player first sees it.</summary>
    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Wait(1f / FramesPerSecond);
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * FramesPerSecond); i++) Engine.Step(1f / FramesPerSecond);
    }

    /// <summary>
    /// A button press: the public method on a script of the first active object that is named so,
    /// or shows a label that reads so.
    /// </summary>
    static string Click(string name, string method, string arg)
    {
        foreach (GameObject go in Engine.Objects.ToArray())
        {
            if (!go.activeInHierarchy || (go.name != name && !go.GetComponentsInChildren<TextMeshProUGUI>().Any(l => l.text == name))) continue;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                m.Invoke(b, arg == null ? new object[0] : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
                return "";
            }
        }
        return "nothing to click: " + name + " " + method + "\n";
    }

    /// <summary>A mouse press and release on a scene object.</summary>
    static string Tap(string name)
    {
        GameObject go = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        if (go == null) return "nothing to tap: " + name + "\n";
        go.SendMessage("OnMouseDown");
        go.SendMessage("OnMouseUpAsButton");
        return "";
    }

    static string Show()
    {
        StringBuilder s = new StringBuilder("scene " + SceneManager.ActiveScene + ", time scale " + Time.timeScale + "\n");
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy && Root(o.transform).name == "Canvas"))
            foreach (TextMeshProUGUI label in go.GetComponents<TextMeshProUGUI>())
                s.AppendLine("  " + go.name + ": " + label.text.Replace("\n", " "));
        s.AppendLine("open: " + string.Join(", ", Scenes.Views.Where(v => v != null && v.activeInHierarchy).Select(v => v.name)));
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy))
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                string kind = b is Tower ? "tower" : b is Ant ? "ant" : b is GunPelt || b is MortarShot ? "shot"
                    : b is BowlingBall ? "ball" : b is DemonLaser ? "laser" : b is PineappleWarrior ? "warrior" : null;
                if (kind != null) s.AppendLine(kind + " " + go.name + (b is Ant a ? " lives " + a.Lives : "") + " at " + go.transform.position);
            }
        return s.ToString();
    }

    static Transform Root(Transform t) { return t.parent == null ? t : Root(t.parent); }

    /// <summary>The fields of the object's components, as the editor's inspector shows them.</summary>
    static string Inspect(string name)
    {
        GameObject go = Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(o => o.name == name);
        if (go == null) return "nothing to inspect: " + name + "\n";
        StringBuilder s = new StringBuilder(go.name + (go.activeInHierarchy ? "" : " (inactive)") + " at " + go.transform.position + " turned " + go.transform.eulerAngles + "\n");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            s.AppendLine("  " + c.GetType().Name);
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || t.Assembly != typeof(Object).Assembly)
                        s.AppendLine("    " + f.Name + " = " + Format(f.GetValue(c), 0));
        }
        return s.ToString();
    }

    static string Format(object v, int depth)
    {
        if (v == null || (v is Object o && o == null)) return "null";
        if (v is string text) return "\"" + text.Replace("\n", "\\n") + "\"";
        if (v is Component || v is GameObject) return ((Object)v).name + " (" + v.GetType().Name + ")";
        if (v is IEnumerable items)
        {
            object[] all = items.Cast<object>().ToArray();
            return "[" + string.Join(", ", all.Take(8).Select(x => Format(x, depth + 1))) + (all.Length > 8 ? ", ... " + all.Length + " in all" : "") + "]";
        }
        Type type = v.GetType();
        if (type.Assembly != typeof(Map).Assembly || type.IsEnum || depth > 1) return Convert.ToString(v, CultureInfo.InvariantCulture);
        return "{" + string.Join(", ", type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.Name + "=" + Format(f.GetValue(v), depth + 1))) + "}";
    }
}
