// Stand-in for Unity's textures and sprites: pixel arrays in memory; PNG encoding and image loading are real, the screen is a blank black frame.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int w, h;
        internal Color[] px;
        public virtual int width { get { return w; } }
        public virtual int height { get { return h; } }

        internal void Alloc(int width, int height, Color fill)
        {
            w = Math.Max(width, 1); h = Math.Max(height, 1);
            px = new Color[w * h];
            for (int i = 0; i < px.Length; i++) px[i] = fill;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(1, 1) { } // stand-in only: blank placeholder made by Resources.Load
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Alloc(width, height, Color.clear);
        }

        public TextureFormat format { get; private set; }
        bool HasAlpha { get { return format != TextureFormat.RGB24; } }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates always wrap around here, whatever the wrap mode. Unity
            // clamps or repeats them according to the texture's wrapMode.
            x = ((x % w) + w) % w; y = ((y % h) + h) % h;
            Color c = px[y * w + x];
            if (!HasAlpha) c.a = 1;
            return c;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }

        public Color[] GetPixels() { return GetPixels(0); }
        /// <summary>
        /// The mip level is ignored, since the stub keeps a single level of pixels. Unity reads the
        /// level asked for.
        /// </summary>
        public Color[] GetPixels(int miplevel)
        {
            Color[] r = new Color[px.Length];
            for (int i = 0; i < r.Length; i++) r[i] = GetPixel(i % w, i / w);
            return r;
        }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, px, px.Length);
        }

        // Copies a block of the active render texture (or of the blank screen) to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    Color c = Color.black;
                    if (rt != null && sx >= 0 && sy >= 0 && sx < rt.w && sy < rt.h) c = rt.px[sy * rt.w + sx];
                    px[dy * w + dx] = c;
                }
        }

        /// <summary>
        /// Empty here, because pixel writes go straight into the array. In Unity, Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Unity's ImageConversion.LoadImage: the texture takes a PNG's or JPEG's size and pixels
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(new MemoryStream(data)))
                {
                    Alloc(bmp.Width, bmp.Height, Color.clear);
                    for (int y = 0; y < h; y++)
                        for (int x = 0; x < w; x++)
                        {
                            System.Drawing.Color c = bmp.GetPixel(x, h - 1 - y); // texture rows run bottom-up
                            px[y * w + x] = new Color32(c.R, c.G, c.B, c.A);
                        }
                }
                return true;
            }
            catch (ArgumentException) { return false; }
        }

        public byte[] EncodeToPNG()
        {
            int ch = HasAlpha ? 4 : 3;
            byte[] raw = new byte[(w * ch + 1) * h];
            int k = 0;
            for (int y = h - 1; y >= 0; y--) // PNG rows run top-down, texture rows bottom-up
            {
                raw[k++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b;
                    if (ch == 4) raw[k++] = c.a;
                }
            }
            MemoryStream z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(raw, 0, raw.Length);
            uint a1 = 1, a2 = 0;
            foreach (byte b in raw) { a1 = (a1 + b) % 65521; a2 = (a2 + a1) % 65521; }
            WriteBE(z, (a2 << 16) | a1);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream hdr = new MemoryStream();
            WriteBE(hdr, (uint)w); WriteBE(hdr, (uint)h);
            hdr.Write(new byte[] { 8, (byte)(ch == 4 ? 6 : 2), 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", hdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }

        static uint[] crcTable;
        static void Chunk(Stream s, string type, byte[] data)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int i = 0; i < 8; i++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            WriteBE(s, (uint)data.Length);
            s.Write(head, 0, 4); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in head) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            WriteBE(s, crc ^ 0xFFFFFFFFu);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { Alloc(width, height, Color.black); }
    }

    public class Sprite : Object
    {
        public Sprite() { texture = new Texture2D(); } // stand-in only: blank placeholder made by Resources.Load
        Texture2D m_Texture;
        public Texture2D texture { get { return m_Texture; } private set { m_Texture = value; } }

        /// <summary>
        /// rect and pivot are ignored, and the whole texture stands as the sprite. Unity cuts the
        /// sprite out of rect and places it around pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.m_Texture = texture;
            return s;
        }
        /// <summary>
        /// Renaming the sprite also renames its texture in this stub. In Unity the two names are
        /// separate.
        /// </summary>
        public override string name { get { return base.name; } set { base.name = value; if (m_Texture != null) m_Texture.name = value; } }
    }
}
