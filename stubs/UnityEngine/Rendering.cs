// Stand-in for the Unity engine: renderers, sprites, textures and materials (nothing is drawn; sizes and settings are kept).
using System;
using System.Buffers.Binary;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get; set; }
        public Material sharedMaterial { get { return material; } set { material = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Only the texture is kept (named after it); a sprite is never packed here.</summary>
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite { texture = texture };
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Texture2D texture { get; private set; }
        public bool packed { get { return false; } }
    }

    public sealed class Material : Object
    {
        /// <summary>Stand-in extra: there are no shaders here, so a blank material can be made directly.</summary>
        public Material() { }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>A texture with a size only: pixels are never stored, encodings give a tiny blank image.</summary>
    public sealed class Texture2D : Texture
    {
        // A valid 1x1 black RGB PNG.
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC";

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }
        public byte[] EncodeToJPG(int quality = 75) { return Convert.FromBase64String(BlankPng); }

        /// <summary>Sized from a PNG header (0x0 for anything else).</summary>
        internal static Texture2D FromPng(byte[] d)
        {
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[12] != 'I' || d[13] != 'H') return new Texture2D(0, 0);
            return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20)));
        }
    }
}
