// Stand-in for Unity's assets and renderers (TextAsset, Sprite, Texture2D, Material, Shader, Font, AudioClip, Renderer,
// SpriteRenderer, AudioSource, Camera): they hold their state; art and sound are blank placeholders and nothing is drawn or played.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        internal TextAsset(byte[] bytes) { _bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The size is ignored here, while Unity's Texture2D reports it as width and height.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public Vector2[] vertices { get { float w = rect.width / pixelsPerUnit / 2f, h = rect.height / pixelsPerUnit / 2f; return new[] { new Vector2(-w, -h), new Vector2(-w, h), new Vector2(w, h), new Vector2(w, -h) }; } }
        /// <summary>
        /// These are fixed to the whole texture here, while Unity derives them from the sprite's
        /// rect within its texture.
        /// </summary>
        public Vector2[] uv { get { return new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) }; } }
        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        /// <summary>
        /// Only the texture's name is kept and the pivot is ignored, so bounds and vertices stay
        /// centred, while Unity keeps the texture and the pivot moves them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
        internal static Sprite blank(string name)
        {
            Texture2D t = new Texture2D(100, 100) { name = name };
            return Create(t, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Renderer : Component
    {
        Material _material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial { get; set; }
        public Material material
        {
            get { if (_material == null) _material = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); return _material; }
            set { _material = value; sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop here, while in Unity it turns false when a non-looping
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in UnityHost.findObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                }
                return null;
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// Every camera is treated as orthographic here, while Unity uses a perspective projection
        /// for cameras that are not orthographic.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize, w = h * aspect;
            Vector3 local = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * new Vector3(local.x, local.y, 0f) + transform.forward * v.z;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            float h = orthographicSize, w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / (2f * w) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
    }
}
