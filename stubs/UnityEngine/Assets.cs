// Stand-in for Unity's assets (UnityEngine): Resources.Load reads the game's Resources folder that
// is copied next to the build output; textures keep their size and encode as blank PNGs (nothing
// is rendered here); prefabs come from the host's builders or are blank objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object { public string text; }
    public class AudioClip : Object { public float length = 1; }
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public enum HideFlags { None, HideAndDontSave }

    public class Material : Object
    {
        public Shader shader;
        public HideFlags hideFlags;
        public int renderQueue;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
        public void SetInt(string name, int value) { }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>Reads the size of a PNG; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        /// <summary>A blank (black) PNG of the texture's size.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BE(width).Concat(BE(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xffffffff;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BE(data.Length)); s.Write(body); s.Write(BE((int)~crc));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            if (path.StartsWith("Prefabs/"))
            {
                string name = path.Substring(8);
                if (!prefabs.TryGetValue(name, out var p) || p.destroyed) prefabs[name] = p = PlayerLoop.BuildPrefab(name);
                return p;
            }
            string file = new[] { ".json", ".txt", ".png" }.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            if (file == null) return null;
            if (!file.EndsWith(".png")) return new TextAsset { name = path, text = File.ReadAllText(file) };
            var tex = new Texture2D(0, 0) { name = path };
            tex.LoadImage(File.ReadAllBytes(file));
            return type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero) : tex;
        }

        public static void UnloadUnusedAssets() { }
    }
}
