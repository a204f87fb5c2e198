// Stand-in for the Unity engine: asset types (TextAsset, Texture, Texture2D, Sprite, ScriptableObject).
using System;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum SpriteMeshType { FullRect, Tight }

    public partial class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
    }

    public partial class Texture : Object
    {
        internal int m_width, m_height;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        Color[] m_pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width; m_height = height; format = textureFormat;
            m_pixels = new Color[Math.Max(0, width * height)];
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public TextureFormat format { get; private set; }
        static Color[] Fill(int n, Color c) { var a = new Color[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode says,
        /// while Unity clamps or repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_pixels.Length == 0 ? Color.clear : m_pixels[Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1)];
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        // Image bytes are not decoded in this stand-in: the texture keeps its size.
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;
        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
    }

    public sealed partial class Sprite : Object
    {
        Texture2D m_texture;
        Rect m_rect;
        Vector2 m_pivot;
        public Sprite() { m_texture = new Texture2D(0, 0); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_texture = texture, m_rect = rect, m_pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
            => Create(texture, rect, pivot, pixelsPerUnit);
        public Texture2D texture => m_texture;
        public Rect rect => m_rect;
        // Sprites here are not packed into an atlas, so the sprite's area of its texture is its rect.
        public Rect textureRect => m_rect;
        public Vector2 pivot => m_pivot;
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>
        /// The box is always centred at the origin here, while Unity offsets the sprite's bounds by
        /// its pivot, so only a centred pivot gives a zero centre there.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_rect.width / pixelsPerUnit, m_rect.height / pixelsPerUnit, 0f));
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineHost.FindType(className));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.CallMessage(so, "Awake");
            EngineHost.CallMessage(so, "OnEnable");
            return so;
        }
        public void SetDirty() { }
    }
}
