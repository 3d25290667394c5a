// Stand-in for Unity's player loop (UnityEngine): runs the lifecycle calls, frames, coroutines,
// destroys and scene loads that the engine would, for the host that stands in for Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { internal bool done; }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

    public static class PlayerLoop
    {
        internal class Routine
        {
            public MonoBehaviour owner; public Coroutine handle = new Coroutine();
            public Stack<IEnumerator> stack = new Stack<IEnumerator>(); public Func<bool> waitUntil; public bool atEndOfFrame;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Component> building;
        internal static bool buildingAsset;
        static string sceneToLoad;
        static int blankDepth;

        /// <summary>Messages of exceptions that scripts threw (Unity logs them and goes on).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static string ActiveScene { get; private set; } = "";
        public static bool QuitRequested { get; internal set; }
        /// <summary>Ticked once a frame after the Updates, as the tween engine's own update.</summary>
        public static event Action Tick;

        public static List<GameObject> Roots => roots.Where(r => !r.destroyed).ToList();

        /// <summary>Runs a call into the scripts as the engine would: what it throws is logged.</summary>
        public static void Invoke(Action a) => Guard(a);

        /// <summary>A setting of this run, from the environment.</summary>
        public static string Setting(string name, string fallback) =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? fallback : Environment.GetEnvironmentVariable(name);

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string name, Func<GameObject> build) => prefabBuilders[name] = build;

        /// <summary>Runs an action on the frame loop (safe from any thread).</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Builds an asset (a prefab): its objects are not in the scene and do not wake.</summary>
        internal static GameObject BuildPrefab(string name)
        {
            bool outer = buildingAsset;
            buildingAsset = true;
            try { return prefabBuilders.TryGetValue(name, out var b) ? b() : new GameObject(name); }
            finally { buildingAsset = outer; }
        }

        /// <summary>Destroys every object that was not kept and builds the named scene; its objects
        /// wake once the builder has set their fields.</summary>
        public static void LoadScene(string name)
        {
            foreach (var r in roots.Where(r => !r.kept).ToList()) DestroyNow(r);
            ActiveScene = name;
            Debug.Log("scene " + name);
            building = new List<Component>();
            try { if (scenes.TryGetValue(name, out var b)) b(); else Debug.Log("no builder for scene " + name); }
            finally
            {
                var woken = building;
                building = null;
                foreach (var c in woken) if (c.gameObject.activeInHierarchy && !c.destroyed) Wake(c);
            }
        }

        internal static void RequestScene(string name) => sceneToLoad = name;

        /// <summary>Clears the whole world: for a fresh start within one process.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToList()) DestroyNow(r);
            roots.Clear(); coroutines.Clear(); live.Clear(); destroys.Clear(); Errors.Clear();
            while (posted.TryDequeue(out _)) { }
            sceneToLoad = null; ActiveScene = ""; QuitRequested = false; Time.Reset();
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>One frame: posted callbacks, Start, Update, coroutines, the tween tick, then the
        /// end of the frame (end-of-frame coroutines, destroys, a requested scene load).</summary>
        public static void Frame()
        {
            Time.Advance();
            while (posted.TryDequeue(out var a)) Guard(a);
            foreach (var c in live.ToList())
                if (c is MonoBehaviour m && !m.started && m.awoken && m.isActiveAndEnabled)
                {
                    m.started = true;
                    if (Call(m, "Start", null) is IEnumerator e) StartCoroutine(m, e);
                }
            // Only Update is called each frame; unlike Unity, FixedUpdate and LateUpdate are never
            // called.
            foreach (var c in live.ToList())
                if (c is MonoBehaviour m && m.started && !m.destroyed && m.isActiveAndEnabled) Call(m, "Update", null);
            RunCoroutines(false);
            Guard(() => Tick?.Invoke());
            RunCoroutines(true);
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
            if (sceneToLoad != null) { var s = sceneToLoad; sceneToLoad = null; LoadScene(s); }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { e = e is TargetInvocationException t ? t.InnerException : e; Errors.Add(e.ToString()); Console.Error.WriteLine("Exception: " + e); }
        }

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        /// <summary>Calls a script's own method by name, private ones too; what it throws is logged.</summary>
        internal static object Call(Component c, string name, object[] args)
        {
            var m = Find(c.GetType(), name, args?.Length ?? 0);
            object result = null;
            if (m != null) Guard(() => result = m.Invoke(c, args));
            return result;
        }

        /// <summary>A new component: it gets its calls once its object is in the scene (not an asset).</summary>
        internal static void Added(Component c, bool wake = true)
        {
            if (c.gameObject.asset) return;
            live.Add(c);
            if (building != null) building.Add(c);
            else if (wake && c.gameObject.activeInHierarchy) Wake(c);
        }

        /// <summary>Awake then OnEnable; public fields still null are filled with blank objects first,
        /// standing in for the scene data that the inspector would set (engine parts only: the
        /// host's builders set the references between the game's own scripts).</summary>
        static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (blankDepth < 3) FillBlanks(c);
            Call(c, "Awake", null);
            if (c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnEnable", null);
        }

        static void FillBlanks(Component c)
        {
            blankDepth++;
            try
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component) && t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (f.GetValue(c) is object v && !(v is Object o && o.destroyed)) continue;
                        Type ft = f.FieldType;
                        if (ft == typeof(string)) f.SetValue(c, "");
                        else if (ft == typeof(GameObject)) f.SetValue(c, Child(c, f.Name));
                        else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.Assembly == typeof(Component).Assembly) f.SetValue(c, Child(c, f.Name).GetComponent(ft));
                        else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
            }
            finally { blankDepth--; }
        }

        static GameObject Child(Component c, string name)
        {
            var g = new GameObject(name);
            g.transform.SetParent(c.transform, false);
            return g;
        }

        /// <summary>Wakes the components of a new or newly active tree.</summary>
        internal static void Activate(GameObject go)
        {
            if (building != null || !go.activeInHierarchy) return;
            foreach (var t in go.transform.Walk().ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components.ToList()) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now || building != null || go.asset) return;
            foreach (var t in go.transform.Walk().ToList())
            {
                if (t != go.transform && !t.gameObject.activeSelf) continue;
                foreach (var c in t.gameObject.components.ToList())
                {
                    if (now && !c.awoken) Wake(c);
                    else if (c is Behaviour b && b.enabled && c.awoken) Call(c, now ? "OnEnable" : "OnDisable", null);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.awoken && b.gameObject.activeInHierarchy) Call(b, b.enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void Destroy(Object o, float delay)
        {
            if (o is null || o.destroyed) return;
            destroys.Add((o, Time.time + delay));
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var t in go.transform.Walk().Reverse().ToList())
                    foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                foreach (var t in go.transform.Walk().ToList()) t.gameObject.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (o is Transform tr) DestroyNow(tr.gameObject);
            else if (o is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable", null);
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            live.Remove(c);
            coroutines.RemoveAll(r => r.owner == c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(e);
            coroutines.Add(r);
            Step(r);
            return r.handle;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var r in coroutines.ToList())
            {
                // An inactive owner's coroutine is only skipped and goes on when the object is
                // active again; Unity stops all of an object's coroutines when it is deactivated.
                if (!coroutines.Contains(r) || r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) continue;
                if (endOfFrame ? !r.atEndOfFrame : r.atEndOfFrame || !r.waitUntil()) continue;
                Step(r);
            }
        }

        static void Step(Routine r)
        {
            r.waitUntil = null;
            r.atEndOfFrame = false;
            while (r.stack.Count > 0)
            {
                bool more = false;
                Guard(() => more = r.stack.Peek().MoveNext());
                if (!more) { r.stack.Pop(); continue; }
                object y = r.stack.Peek().Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                int frame = Time.frameCount;
                if (y is WaitForSeconds w) { float at = Time.time + w.seconds; r.waitUntil = () => Time.time >= at; }
                else if (y is WaitForEndOfFrame) r.atEndOfFrame = true;
                else if (y is AsyncOperation ao) r.waitUntil = () => ao.isDone;
                else if (y is Coroutine co) r.waitUntil = () => co.done;
                else r.waitUntil = () => Time.frameCount > frame;
                return;
            }
            coroutines.Remove(r);
            r.handle.done = true;
        }
    }
}
