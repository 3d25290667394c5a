// Stand-in for Unity's built-in components (UnityEngine): renderers, camera, animator, audio,
// particles and 2D colliders hold plain values; a collider's bounds come from its object's
// position and size. Ping never contacts the address the scripts name: BG_PING_HOST points it at
// this machine.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true, receiveShadows;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public int sortingOrder;
        public Material material = new Material(null);
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipY;
        /// <summary>The sprite's size, or the object's scale standing for it, at its position.</summary>
        public Bounds bounds => new Bounds(transform.position, sprite != null ? Vector3.Scale(sprite.bounds.size, transform.lossyScale) : transform.lossyScale);
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float playbackSpeed = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void Clear() { }
        public void Emit(int count) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
    }

    public class Animator : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<string, int> ints = new System.Collections.Generic.Dictionary<string, int>();
        public void SetInteger(string name, int value) => ints[name] = value;
        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute, isPlaying;
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        protected virtual Vector3 Size => Vector3.one;
        public Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.Scale(Size, transform.lossyScale) + new Vector3(0, 0, 1));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        protected override Vector3 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        protected override Vector3 Size => new Vector3(radius * 2, radius * 2, 0);
    }

    public class Ping
    {
        public bool isDone { get; private set; }
        public int time { get; private set; } = -1;

        public Ping(string address)
        {
            var host = PlayerLoop.Setting("BG_PING_HOST", "127.0.0.1");
            Task.Run(async () =>
            {
                try
                {
                    using var p = new System.Net.NetworkInformation.Ping();
                    var r = await p.SendPingAsync(host, 1000);
                    if (r.Status == IPStatus.Success) { time = (int)r.RoundtripTime; isDone = true; }
                }
                catch (PingException) { }
            });
        }

        public void DestroyPing() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum BlendMode { One, DstColor, DstAlpha, OneMinusDstColor, OneMinusSrcAlpha }
    public enum BlendOp { Add, Max, ReverseSubtract }
}
