// Stand-in for Unity's engine core (UnityEngine): objects, the object tree and components. Their
// lifecycle and the frames are run by PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o) => PlayerLoop.Destroy(o, 0);
        public static void Destroy(Object o, float t) => PlayerLoop.Destroy(o, t);
        /// <summary>
        /// allowDestroyingAssets is ignored in this stub and the object is destroyed at once; Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false) => PlayerLoop.DestroyNow(o);

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? (o as Component)?.gameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns for others; this stub
            // instead marks the root of whatever tree the object is in.
            if (go != null) go.transform.root.gameObject.kept = true;
        }

        /// <summary>
        /// Unlike Unity, which keeps the original's position and rotation, this stub places the
        /// copy at zero with no rotation.
        /// </summary>
        public static Object Instantiate(Object original) => Instantiate(original, Vector3.zero, Quaternion.identity);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        /// <summary>A copy of the object with its components, their field values and its children;
        /// references inside the copied tree point at the copies.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (var c in map.Values.OfType<Component>().ToList()) Remap(c, map);
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            PlayerLoop.Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { activeSelf = src.activeSelf };
            map[src] = go;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            go.transform.localRotation = src.transform.localRotation;
            map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.components.Skip(1))
            {
                var cc = (Component)c.MemberwiseClone();
                cc.gameObject = go;
                cc.awoken = cc.started = false;
                go.components.Add(cc);
                PlayerLoop.Added(cc, false);
                map[c] = cc;
            }
            foreach (var child in src.transform.children.ToList()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            // This stub remaps every instance field, private ones too, and gives each UnityEvent
            // field a new empty event; Unity copies only serialized fields and keeps an event's
            // persistent listeners.
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var n)) f.SetValue(c, n);
                    else if (v is Events.UnityEvent) f.SetValue(c, new Events.UnityEvent());
                    else if (v is IList list && f.FieldType.IsGenericType && !f.FieldType.IsArray)
                    {
                        var nl = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var en) ? en : e);
                        f.SetValue(c, nl);
                    }
                }
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, asset;
        public bool activeSelf { get; internal set; } = true;
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            asset = PlayerLoop.buildingAsset;
            // Every object here gets a RectTransform; Unity gives a plain Transform unless the
            // object is a UI element.
            var t = new RectTransform { gameObject = this };
            components.Add(t);
            if (!asset) PlayerLoop.roots.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            PlayerLoop.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.Added(c);
            return c;
        }

        /// <summary>Standing in for scene data: a component that the object lacks is added.</summary>
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var c = components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
            // Unity returns null for a component that is not there instead of adding one.
            if (c == null && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type)) c = AddComponent(type);
            return c;
        }

        public T[] GetComponents<T>() => components.Where(x => !x.destroyed).OfType<T>().ToArray();

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        /// <summary>Calls the method on every component of the object that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A method that no component has is skipped silently; Unity's default options log an
            // error when there is no receiver.
            foreach (var c in components.ToList()) PlayerLoop.Call(c, methodName, value == null ? null : new[] { value });
        }

        /// <summary>An active object by name, or null, as in Unity.</summary>
        public static GameObject Find(string name) =>
            PlayerLoop.roots.ToList().SelectMany(r => r.transform.Walk()).Select(t => t.gameObject)
                .FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public new string name { get => gameObject.name; set => gameObject.name = value; }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; PlayerLoop.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) => Debug.Log(message);

        /// <summary>
        /// This stub starts the coroutine even on an inactive object; Unity refuses and logs an
        /// error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)PlayerLoop.Find(GetType(), methodName, 0).Invoke(this, null));
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        internal IEnumerable<Transform> Walk() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Walk()));

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            // The parent's rotation is ignored here; Unity rotates the local offset by it before
            // adding it.
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : Vector3.Unscale(value - _parent.position, _parent.lossyScale);
        }

        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        /// <summary>
        /// Both return and set the local angles here; in Unity these are world angles.
        /// </summary>
        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }
        /// <summary>
        /// Local here; Unity's rotation is the world rotation, which combines the parents'
        /// rotations.
        /// </summary>
        public Quaternion rotation { get => localRotation; set => localRotation = value; }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else PlayerLoop.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.asset) PlayerLoop.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            PlayerLoop.ActiveChanged(gameObject, was);
        }

        /// <summary>A child by name or path (a/b), or null.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
            return t;
        }

        public Transform FindChild(string path) => Find(path);
        public int GetSiblingIndex() => _parent == null ? 0 : _parent.children.IndexOf(this);
        public void SetAsLastSibling() { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Add(this); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
