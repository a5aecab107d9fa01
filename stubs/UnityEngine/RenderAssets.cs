// Stand-in for the Unity engine (textures, sprites, materials, shaders, fonts), written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    // Textures hold real RGBA pixels, row 0 at the bottom as in Unity.
    public class Texture : Object
    {
        internal int w, h;
        internal Color32[] pixels = new Color32[0];

        public int width { get { return w; } }
        public int height { get { return h; } }

        internal void Allocate(int width, int height) { w = width; h = height; pixels = new Color32[width * height]; }
        internal Color32 Sample(float u, float v)
        {
            if (pixels.Length == 0) return new Color32(255, 255, 255, 255);
            int x = Mathf.Clamp((int)(u * w), 0, w - 1), y = Mathf.Clamp((int)(v * h), 0, h - 1);
            return pixels[y * w + x];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height); }
        /// <summary>
        /// This stub ignores format and mipmap and stores RGBA pixels with no mip levels, unlike
        /// Unity, which honours both.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Allocate(width, height); }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }

        // Copies the rectangle of RenderTexture.active (bottom-left origin) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            // This stub throws when no RenderTexture is active, unlike Unity, which then reads
            // from the screen.
            if (src == null) throw new InvalidOperationException("ReadPixels needs an active RenderTexture");
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < src.w && sy < src.h && sx >= 0 && sy >= 0 && dx < w && dy < h && dx >= 0 && dy >= 0)
                        pixels[dy * w + dx] = src.pixels[sy * src.w + sx];
                }
        }

        // PNG, 8-bit RGBA, filter 0 on every row, top row first.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++) { Color32 c = pixels[y * w + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            PutInt(ihdr, 0, w); PutInt(ihdr, 4, h);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Reads an 8-bit RGBA PNG with filter 0 (as EncodeToPNG writes) and takes its size.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 8 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int width = 0, height = 0;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= data.Length;)
            {
                int len = GetInt(data, p);
                string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                if (type == "IHDR")
                {
                    width = GetInt(data, p + 8); height = GetInt(data, p + 12);
                    if (data[p + 16] != 8 || data[p + 17] != 6) return false;
                }
                else if (type == "IDAT") idat.Write(data, p + 8, len);
                p += 12 + len;
            }
            idat.Position = 0;
            var raw = new MemoryStream();
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
            byte[] b = raw.ToArray();
            int stride = width * 4 + 1;
            if (b.Length < stride * height) return false;
            // A row whose filter byte is not 0 makes this return false, whereas Unity decodes
            // every PNG filter, and JPG too.
            for (int row = 0; row < height; row++) if (b[row * stride] != 0) return false;
            Allocate(width, height);
            for (int row = 0; row < height; row++)
                for (int x = 0; x < width; x++)
                {
                    int i = row * stride + 1 + x * 4;
                    pixels[(height - 1 - row) * width + x] = new Color32(b[i], b[i + 1], b[i + 2], b[i + 3]);
                }
            return true;
        }

        static void PutInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int GetInt(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[8];
            PutInt(head, 0, body.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(body, 0, body.Length);
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; crcTable[n] = c; }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (byte x in body) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            PutInt(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    // A RenderTexture keeps a pixel buffer that Graphics.Blit/DrawTexture write and Texture2D.ReadPixels reads.
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { Allocate(width, height); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// This stub drops the pivot, while Unity's Sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        public static Shader Find(string name)
        {
            // Any name gives a shader here, made once per name and then reused, unlike Unity's
            // Shader.Find, which returns null when no shader of that name exists.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    // A material keeps the properties set on it.
    public class Material : Object
    {
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { props[name] = value; }
        public Color GetColor(string name) { return props.TryGetValue(name, out var c) ? (Color)c : Color.white; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out var f) ? (float)f : 0f; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
    }

}
