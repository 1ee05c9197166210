// Stand-in for the game engine's services (UnityEngine): Time, Input, Screen, Application, Debug,
// PlayerPrefs (a key-value file under persistentDataPath), Resources (assets the host added, blank
// placeholders for missing art), SceneManager, an orthographic Camera (Render draws nothing: the
// renderer is not rebuilt), Physics2D point tests over box colliders, and AndroidJavaObject statics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time { get { return (float)EngineHost.s_Time; } }
        public static int frameCount { get { return EngineHost.s_Frame; } }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        internal static Vector2 s_Position;
        internal static bool s_Held, s_Down, s_Up;
        internal static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        public static bool multiTouchEnabled = true;
        public static Vector3 mousePosition { get { return new Vector3(s_Position.x, s_Position.y, 0); } }
        /// <summary>
        /// Always 0 here, so code that reads touches sees none; Unity reports the touches on the
        /// screen.
        /// </summary>
        public static int touchCount { get { return 0; } }
        /// <summary>
        /// Only button 0 is fed by the host here, so buttons 1 and 2 always read false; in Unity
        /// they report the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }
    }

    public static class Screen
    {
        public static int width { get { return EngineHost.ScreenWidth; } }
        public static int height { get { return EngineHost.ScreenHeight; } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
        public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Logs.Add(message + string.Empty); }
        public static void LogError(object message) { EngineHost.Logs.Add("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }
                return s_Values;
            }
        }

        static string Get(string key, string type)
        {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v); }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = new[] { "i", value.ToString() }; }
        public static void SetString(string key, string value) { Values[key] = new[] { "s", value }; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// Changes reach the file only through this call in the stub, while Unity also saves
        /// PlayerPrefs when the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        public static void DeleteAll()
        {
            s_Values = new Dictionary<string, string[]>();
            if (File.Exists(FilePath)) File.Delete(FilePath);
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> s_Placeholders = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            return EngineHost.s_Assets.TryGetValue(path, out o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            Object o = Load(path);
            if (o != null && type.IsInstanceOfType(o)) return o;
            if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
            if (o != null) return null;
            // Unity returns null for a missing asset; this stub returns a cached placeholder for
            // sprite and texture types and a one-second silent clip for audio, and null for any
            // other type.
            return Placeholder(path, type);
        }

        // Missing art is a blank placeholder named after the path's last part.
        static Object Placeholder(string path, Type type)
        {
            string key = type.Name + ":" + path;
            Object p;
            if (s_Placeholders.TryGetValue(key, out p)) return p;
            string name = Path.GetFileName(path);
            if (type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(4, 4);
                tex.name = name;
                p = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture)) p = new Texture2D(4, 4);
            else if (type == typeof(AudioClip)) p = AudioClip.Create(name, 44100, 1, 44100, false);
            else return null;
            p.name = name;
            s_Placeholders[key] = p;
            return p;
        }

        public static Object[] LoadAll(string path)
        {
            string prefix = path.TrimEnd('/') + "/";
            List<Object> list = new List<Object>();
            foreach (KeyValuePair<string, Object> a in EngineHost.s_Assets) if (a.Key.StartsWith(prefix)) list.Add(a.Value);
            return list.ToArray();
        }

        /// <summary>
        /// The stub frees nothing.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public RenderTexture targetTexture;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.s_Objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        /// <summary>
        /// The stub treats the camera as orthographic and axis-aligned, ignoring its rotation;
        /// Unity also handles perspective and rotated cameras. Example: on an 800×600 screen with
        /// size 5 at the origin, the point (800, 300) maps to world (6.67, 0).
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * HalfWidth, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }

        public void Render() { }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Only BoxCollider2D overrides this test, so any other collider never contains a point in
        /// this stub, while Unity tests each collider's own shape.
        /// </summary>
        internal virtual bool Contains(Vector2 point) { return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
        internal override bool Contains(Vector2 point)
        {
            Vector3 l = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Math.Abs(l.x - offset.x) <= size.x / 2 && Math.Abs(l.y - offset.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        // Enabled colliders of active objects at the point, front-most (smallest z) first.
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (GameObject go in EngineHost.s_Objects.ToArray())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>()) if (c.enabled && c.Contains(point)) hits.Add(c);
            }
            hits.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return hits.ToArray();
        }

        // Only the point test the scripts use: a zero direction.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            Collider2D[] cols = OverlapPointAll(origin, layerMask);
            RaycastHit2D[] hits = new RaycastHit2D[cols.Length];
            for (int i = 0; i < cols.Length; i++) hits[i] = new RaycastHit2D { collider = cols[i], point = origin };
            return hits;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal static Dictionary<string, Dictionary<string, object>> s_Statics = new Dictionary<string, Dictionary<string, object>>();
        readonly string m_Class;
        /// <summary>
        /// The class name and arguments create no Java object here: statics are kept in a
        /// dictionary per class name that all instances share, and an unset field reads as
        /// default(T), whereas Unity reads the real Java field.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { m_Class = className; }

        Dictionary<string, object> Statics
        {
            get
            {
                Dictionary<string, object> d;
                if (!s_Statics.TryGetValue(m_Class, out d)) s_Statics[m_Class] = d = new Dictionary<string, object>();
                return d;
            }
        }
        public T GetStatic<T>(string fieldName) { object v; return Statics.TryGetValue(fieldName, out v) ? (T)v : default(T); }
        public void SetStatic<T>(string fieldName, T value) { Statics[fieldName] = value; }
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { EngineHost.LoadScene(sceneName); return new AsyncOperation(); }
    }
}
