// The host's part of Unity: registers the scene and prefab builders, and hands a person's input to
// the scripts: tap an object, press a button (a public method, as an inspector-wired button calls
// it), drag a checker onto another object, show what is on screen, quit.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Host
{
    public static void Start()
    {
        Register();
        PlayerLoop.LoadScene("MainScene");
    }

    /// <summary>Every builder: one per scene (the board and result scenes also serve their _ipad
    /// twins), one per prefab.</summary>
    public static void Register()
    {
        foreach (var m in typeof(Host).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
        {
            if (m.Name.StartsWith("Scene_"))
            {
                string scene = m.Name.Substring(6);
                var build = (Action)m.CreateDelegate(typeof(Action));
                PlayerLoop.RegisterScene(scene, build);
                if (scene is "BoardScene1" or "BoardScene2" or "ResultScene") PlayerLoop.RegisterScene(scene + "_ipad", build);
            }
            if (m.Name.StartsWith("Prefab_")) PlayerLoop.RegisterPrefab(m.Name.Substring(7), (Func<GameObject>)m.CreateDelegate(typeof(Func<GameObject>)));
        }
    }

    /// <summary>Runs one typed line; answers what it did.</summary>
    public static void Run(string line)
    {
        var words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "tap": Tap(Need(words, 1)); break;
                case "press": Press(Need(words, 1), words[2], words.Length > 3 ? words[3] : null); break;
                case "drag": Drag(Need(words, 1), Need(words, 2)); break;
                case "show": Console.Write(Show()); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("commands: tap OBJECT | press OBJECT METHOD [ARG] | drag OBJECT ONTO | show | quit"); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException) { Console.WriteLine(e.Message); }
    }

    static GameObject Need(string[] words, int i) =>
        Find(words[i]) ?? throw new ArgumentException("no active object " + words[i]);

    /// <summary>An active object by name or by the end of its path (Parent/Child); of several, the
    /// last, which is drawn on top.</summary>
    public static GameObject Find(string path)
    {
        var parts = path.Split('/');
        return All().LastOrDefault(t => Matches(t, parts, parts.Length - 1))?.gameObject;
    }

    static bool Matches(Transform t, string[] parts, int i) =>
        t != null && t.gameObject.name == parts[i] && (i == 0 || Matches(t.parent, parts, i - 1));

    static IEnumerable<Transform> All() => PlayerLoop.Roots.Select(r => r.transform).SelectMany(Walk).Where(t => t.gameObject.activeInHierarchy);

    static IEnumerable<Transform> Walk(Transform t) => new[] { t }.Concat(t.Cast<Transform>().SelectMany(Walk));

    /// <summary>A finger on the object: the touch events with it picked, pointer-down, a click.</summary>
    public static void Tap(GameObject go)
    {
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(new PointerEventData { pointerPress = go });
        EasyTouch.RaiseTap(go);
        var button = go.GetComponents<Button>().FirstOrDefault();
        if (button != null && button.enabled && button.interactable) button.onClick.Invoke();
    }

    /// <summary>As a button wired in the inspector: a public method of a component of the object.</summary>
    public static void Press(GameObject go, string method, string arg)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>())
        {
            var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) };
            PlayerLoop.Invoke(() => m.Invoke(c, args));
            return;
        }
        throw new ArgumentException("no public method " + method + " on " + go.name);
    }

    /// <summary>Drags the object from where it lies onto another object's position.</summary>
    public static void Drag(GameObject go, GameObject onto) => EasyTouch.RaiseDrag(go, go.transform.position, onto.transform.position);

    /// <summary>The renderer's stand-in: the active objects, indented by depth, with their texts.</summary>
    public static string Show()
    {
        var sb = new StringBuilder("scene " + PlayerLoop.ActiveScene + "\n");
        void Print(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf) return;
            var text = t.gameObject.GetComponents<TMPro.TextMeshProUGUI>().FirstOrDefault()?.text;
            sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name).Append(string.IsNullOrEmpty(text) ? "" : ": " + text.Replace("\n", " | ")).Append('\n');
            foreach (Transform c in t) Print(c, depth + 1);
        }
        foreach (var r in PlayerLoop.Roots) Print(r.transform, 0);
        return sb.ToString();
    }
}
