// Stand-in for the Unity engine: renderers, sprites, textures and materials (nothing is drawn; sizes and settings are kept).
using System;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    /// <summary>Base of the renderers: on/off, sorting and material; bounds is the world box.</summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public Material material { get { return m_Material; } set { m_Material = value; } }
        public Bounds bounds { get { return GetBounds(); } }

        internal virtual Bounds GetBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>World AABB of a local rectangle pushed through the transform.</summary>
        internal static Bounds WorldBox(Transform t, Vector2 min, Vector2 max)
        {
            Vector3 a = t.TransformPoint(new Vector3(min.x, min.y, 0f)), b = t.TransformPoint(new Vector3(max.x, min.y, 0f));
            Vector3 c = t.TransformPoint(new Vector3(max.x, max.y, 0f)), d = t.TransformPoint(new Vector3(min.x, max.y, 0f));
            float x0 = Math.Min(Math.Min(a.x, b.x), Math.Min(c.x, d.x)), x1 = Math.Max(Math.Max(a.x, b.x), Math.Max(c.x, d.x));
            float y0 = Math.Min(Math.Min(a.y, b.y), Math.Min(c.y, d.y)), y1 = Math.Max(Math.Max(a.y, b.y), Math.Max(c.y, d.y));
            return new Bounds(new Vector3((x0 + x1) / 2f, (y0 + y1) / 2f, t.position.z), new Vector3(x1 - x0, y1 - y0, 0f));
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        internal override Bounds GetBounds()
        {
            if (m_Sprite == null) return base.GetBounds();
            Bounds local = m_Sprite.bounds;
            return WorldBox(transform, local.min, local.max);
        }
    }

    /// <summary>A rectangle of a texture with a pivot (in pixels) and a pixels-per-unit scale.</summary>
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite();
            s.m_Texture = texture; s.m_Rect = rect; s.m_PixelsPerUnit = pixelsPerUnit;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        /// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
        public bool packed { get { return false; } }
        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                float w = m_Rect.width / m_PixelsPerUnit, h = m_Rect.height / m_PixelsPerUnit;
                return new Bounds(new Vector3(w / 2f - m_Pivot.x / m_PixelsPerUnit, h / 2f - m_Pivot.y / m_PixelsPerUnit, 0f), new Vector3(w, h, 0f));
            }
        }
    }

    public sealed class Material : Object
    {
        /// <summary>Stand-in extra: there are no shaders here, so a blank material can be made directly.</summary>
        public Material() { }
        public Material(Material source) { if (source != null) { name = source.name; mainTexture = source.mainTexture; } }
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        [SerializeField] TextureWrapMode m_WrapMode;
        [SerializeField] FilterMode m_FilterMode = FilterMode.Bilinear;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public TextureWrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
    }

    /// <summary>A texture with a size only: pixels are never stored, encodings give a tiny blank image.</summary>
    public sealed class Texture2D : Texture
    {
        // A valid 1x1 black RGB PNG.
        const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC";

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_Width = width; m_Height = height; this.format = format; }

        public TextureFormat format { get; private set; }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public byte[] EncodeToPNG() { return Convert.FromBase64String(BlankPng); }
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        /// <summary>Takes the size from a PNG header; false (size unchanged) for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!PngSize(data, out w, out h)) return false;
            m_Width = w; m_Height = h;
            return true;
        }

        internal static bool PngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != (byte)'P' || d[12] != (byte)'I' || d[13] != (byte)'H') return false;
            w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return true;
        }
    }
}
