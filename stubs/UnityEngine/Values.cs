// Stand-in for Unity's value types and static services (UnityEngine): vectors, colours, time,
// screen, application, device and log. Time comes from the host's frames; the application's data
// path, language and device come from settings.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        public override string ToString() => $"({x:0.0}, {y:0.0}, {z:0.0})";
    }

    /// <summary>Rotations are kept as Euler angles, which is all that the scripts read and set.</summary>
    public struct Quaternion
    {
        /// <summary>
        /// Angles are returned as they were set, such as -90; Unity returns them normalised to 0 to
        /// 360, so -90 reads as 270.
        /// </summary>
        public Vector3 eulerAngles;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(Vector3 e) => new Quaternion { eulerAngles = e };
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
        System.Numerics.Quaternion Q => System.Numerics.Quaternion.CreateFromYawPitchRoll(eulerAngles.y * MathF.PI / 180, eulerAngles.x * MathF.PI / 180, eulerAngles.z * MathF.PI / 180);
        public float x => Q.X;
        public float y => Q.Y;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
        public static bool operator !=(Color p, Color q) => !(p == q);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        /// <summary>
        /// t is not clamped here, so 1.5 goes past y; Unity clamps t to 0 to 1.
        /// </summary>
        public static Color Lerp(Color x, Color y, float t) => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public bool Contains(Vector3 p) =>
            Math.Abs(p.x - center.x) <= size.x / 2 && Math.Abs(p.y - center.y) <= size.y / 2 && Math.Abs(p.z - center.z) <= size.z / 2;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        /// <summary>As in Unity: the int form excludes max, the float form includes it.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Each frame advances a fixed 1/60 of a second times timeScale; Unity uses the real time
        /// that the frame took.
        /// </summary>
        internal static void Advance() { frameCount++; deltaTime = timeScale / 60f; time += deltaTime; }
        internal static void Reset() { time = deltaTime = 0; frameCount = 0; timeScale = 1; }
    }

    public static class Screen
    {
        public static int width => int.Parse(PlayerLoop.Setting("BG_SCREEN_WIDTH", "1920"));
        public static int height => int.Parse(PlayerLoop.Setting("BG_SCREEN_HEIGHT", "1080"));
    }

    public enum SystemLanguage { Afrikaans, Arabic, Chinese, Czech, Danish, Dutch, English, French, German, Greek, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Unknown }

    public static class Application
    {
        public static int targetFrameRate;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string persistentDataPath => Path.GetFullPath(PlayerLoop.Setting("BG_DATA", "playerdata"));
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(PlayerLoop.Setting("BG_LANGUAGE", "English"), out SystemLanguage l) ? l : SystemLanguage.Unknown;
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("open url " + url);

        /// <summary>The network library's hook decides first: when it answers false, this call does
        /// not quit (the hook may have asked for the quit itself).</summary>
        public static void Quit()
        {
            var hook = BestHTTP.HTTPUpdateDelegator.OnBeforeApplicationQuit;
            if (hook != null && !hook()) return;
            // Unity ends the player; here only a flag is set, and the host decides when to stop.
            PlayerLoop.QuitRequested = true;
        }

        public static void CancelQuit() => PlayerLoop.QuitRequested = false;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => PlayerLoop.Setting("BG_DEVICE", "device-1");
        public static string deviceModel => PlayerLoop.Setting("BG_DEVICE_MODEL", "PC");
    }

    public static class Debug
    {
        /// <summary>
        /// A null message prints an empty line here; Unity prints "Null".
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }
}
