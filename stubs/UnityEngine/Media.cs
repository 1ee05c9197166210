// Stand-in for the game engine's media types (UnityEngine): textures (encoded and decoded through
// SkiaSharp), render textures, sprites, renderers and materials, animators (which keep their triggers
// and floats), audio clips and sources (which play nothing but keep their state), WWW for file:// urls
// and RectTransformUtility's screen-to-rect mapping.
using System;
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }
    public enum TextureWrapMode { Clamp }
    public enum FilterMode { Bilinear }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        SKBitmap m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_Width = Math.Max(1, width);
            m_Height = Math.Max(1, height);
        }

        SKBitmap Pixels
        {
            get
            {
                if (m_Pixels == null)
                {
                    m_Pixels = new SKBitmap(m_Width, m_Height);
                    m_Pixels.Erase(SKColors.Transparent);
                }
                return m_Pixels;
            }
        }

        // Image files decode to a texture of their real size; null when the bytes are no image.
        internal static Texture2D FromEncoded(byte[] bytes)
        {
            SKBitmap bmp = bytes == null || bytes.Length == 0 ? null : SKBitmap.Decode(bytes);
            if (bmp == null)
            {
                return null;
            }
            Texture2D tex = new Texture2D(bmp.Width, bmp.Height);
            tex.m_Pixels = bmp;
            return tex;
        }

        // Nothing is rendered, so the pixels read are blank.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Pixels.Erase(SKColors.Black, new SKRectI(destX, m_Height - destY - (int)source.height, destX + (int)source.width, m_Height - destY));
        }

        /// <summary>
        /// Empty here, since the pixels only ever live in the bitmap; in Unity, Apply uploads the
        /// changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Pixels.Encode(SKEncodedImageFormat.Png, 100).ToArray(); }

        public byte[] EncodeToJPG(int quality = 75) { return Pixels.Encode(SKEncodedImageFormat.Jpeg, quality).ToArray(); }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int antiAliasing = 1;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels from the rect's bottom-left corner, as in the engine.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.pixelsPerUnit = pixelsPerUnit;
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] Material m_Material;
        [NonSerialized] bool m_Instanced;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }

        // The first get gives this renderer its own copy, as in the engine.
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material();
                    m_Instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                m_Instanced = true;
            }
        }

        /// <summary>
        /// Unlike Unity, only a sprite renderer gets a nonzero size here, and rotation is ignored;
        /// Unity's bounds enclose the rotated sprite. Example: a 200×100 pixel rect at 100 pixels
        /// per unit, with its pivot at the centre and a scale of (2, 1), gives a 4×1 box centred on
        /// the position.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                SpriteRenderer sr = this as SpriteRenderer;
                if (sr == null || sr.sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Sprite s = sr.sprite;
                Vector3 scale = transform.lossyScale;
                Vector3 size = new Vector3(s.rect.width / s.pixelsPerUnit * Math.Abs(scale.x), s.rect.height / s.pixelsPerUnit * Math.Abs(scale.y), 0);
                Vector3 offset = new Vector3((s.rect.width / 2 - s.pivot.x) / s.pixelsPerUnit * scale.x, (s.rect.height / 2 - s.pivot.y) / s.pixelsPerUnit * scale.y, 0);
                return new Bounds(transform.position + offset, size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
    }

    // Clips are engine assets: nothing plays; the triggers set (in order) and floats are kept for the host.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] public List<string> Triggers = new List<string>();
        [NonSerialized] Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetTrigger(string name) { Triggers.Add(name); }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return m_Floats.TryGetValue(name, out v) ? v : 0;
        }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.frequency = frequency;
            return c;
        }
    }

    // Plays nothing; a clip that does not loop stops once its length has passed.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_StartTime;

        public bool isPlaying
        {
            get
            {
                return m_Playing && clip != null && Time.time >= m_StartTime && (loop || Time.time < m_StartTime + clip.length);
            }
        }

        public void Play() { PlayDelayed(0); }

        public void PlayDelayed(float delay)
        {
            m_Playing = clip != null;
            m_StartTime = Time.time + delay;
        }

        public void Stop() { m_Playing = false; }

        // As in the engine: a temporary object plays the clip and is destroyed after its length.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            GameObject go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0);
        }
    }

    // Reads "file://" urls from disk at once; other urls fail with an error.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                error = "Cannot resolve destination host";
                return;
            }
            try
            {
                bytes = File.ReadAllBytes(url.Substring(7));
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        // A new texture on every get, as in the engine; a small blank one when the data is no image.
        public Texture2D texture
        {
            get
            {
                if (bytes == null)
                {
                    return null;
                }
                Texture2D tex = Texture2D.FromEncoded(bytes);
                return tex != null ? tex : new Texture2D(8, 8);
            }
        }

        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Always true in this stub; Unity returns false when the screen ray never meets the
        /// rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = ScreenToLocal(rect, screenPoint, cam);
            return true;
        }

        // Screen -> world through the camera (screen = world without one) -> the transform's local space.
        internal static Vector2 ScreenToLocal(Transform t, Vector2 screenPoint, Camera cam)
        {
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0)) : (Vector3)screenPoint;
            world.z = t.position.z;
            return t.InverseTransformPoint(world);
        }
    }
}
