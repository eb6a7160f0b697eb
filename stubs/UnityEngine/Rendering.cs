// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn or heard): the
// drawing side (Canvas, Camera, renderers, sprites, textures, materials, shaders, Screen).
// Values are kept as set; the camera does plain orthographic math on a fixed 1080x1920 screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = -2;
    }

    public partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }

        // World units per screen pixel of an orthographic camera on the fixed screen.
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public static partial class RectTransformUtility
    {
        // With no camera (an overlay canvas) the world point is the screen point, as in Unity.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) =>
            cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public partial class Renderer : Component
    {
        Material ownMaterial;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material
        {
            get => ownMaterial ??= new Material { name = "Default Material (Instance)" };
            set => ownMaterial = value;
        }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public partial class Sprite : Object
    {
        Sprite() { }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) =>
            new Sprite { rect = rect };
    }

    public enum SpriteMeshType { FullRect, Tight }

    public partial class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public enum TextureFormat { ARGB32 = 5 }

    // A texture keeps its size and the image bytes it was loaded from; pixels are not decoded.
    public partial class Texture2D : Texture
    {
        byte[] imageBytes = new byte[0];

        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height) { }

        // Accepts PNG and JPEG data and takes the size from its header, as Unity would after decoding.
        public bool LoadImage(byte[] data)
        {
            if (data == null || !ReadSize(data, out int w, out int h)) return false;
            width = w; height = h;
            imageBytes = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG() => (byte[])imageBytes.Clone();
        public void SetPixel(int x, int y, Color color) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1], length = d[i + 2] << 8 | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public partial class RenderTexture : Texture
    {
        RenderTexture() { }
        public static RenderTexture active { get; set; }
    }

    public partial class Shader : Object
    {
        Shader() { }
        public static Shader Find(string name) => new Shader { name = name };
    }

    // A material keeps the colours, numbers and texture placement set on it. The tables are replaced,
    // never changed in place, so a copy made by Instantiate does not share later changes.
    public partial class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        internal Material() { }
        public Material(Material source)
        {
            name = source.name;
            floats = source.floats;
            colors = source.colors;
            mainTextureScale = source.mainTextureScale;
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }

        public void SetFloat(string name, float value) => floats = new Dictionary<string, float>(floats) { [name] = value };
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => colors = new Dictionary<string, Color>(colors) { [name] = value };
        Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    }
}
