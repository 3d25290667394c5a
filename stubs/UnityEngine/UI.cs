// Stand-in for Unity's UI, events and scene management (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.SceneManagement). Scenes are built by the host's builders
// through PlayerLoop.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction a) => listeners.Add(a);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Nothing in this stub raises onClick; in Unity a click on an interactable button invokes
        /// it.
        /// </summary>
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class ScrollRect : Behaviour
    {
        public Vector2 velocity;
        public void StopMovement() => velocity = Vector2.zero;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public class PointerEventData { public GameObject pointerPress; }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>As in Unity, the scene is loaded at the end of the frame.</summary>
        public static void LoadScene(string name) => PlayerLoop.RequestScene(name);

        /// <summary>Progress stops at 0.9 until allowSceneActivation; the scene then loads at the end
        /// of the frame and the operation is done.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            // The mode is ignored, so Additive also replaces the scene; Unity's Additive load
            // keeps the objects already loaded.
            PlayerLoop.Post(() => op.Load(name));
            return op;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        string scene;
        bool _allow = true;
        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get => _allow; set { _allow = value; Go(); } }
        internal void Load(string name) { scene = name; progress = 0.9f; Go(); }

        void Go()
        {
            if (!_allow || scene == null || isDone) return;
            PlayerLoop.RequestScene(scene);
            PlayerLoop.Post(() => { progress = 1; isDone = true; });
        }
    }
}
