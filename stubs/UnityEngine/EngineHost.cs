// Stand-in for the game engine's player loop (UnityEngine), plus the small host part that only the
// example and the tests use: run frames, press and move the pointer, press keys, add assets under a
// Resources path, set platform, screen and paths, and reset everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal class PendingInvoke { internal MonoBehaviour owner; internal string method; internal double at; internal float repeat; }
        internal static List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        static List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        static List<Action> s_Later = new List<Action>();
        static string s_PendingScene;
        internal static Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        internal static double s_Time;
        internal static int s_Frame;

        public static float FrameStep = 1f / 60f;
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static int ScreenWidth = 640, ScreenHeight = 960;
        public static string PersistentDataPath, StreamingAssetsPath, DataPath;
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> LoadedScenes = new List<string>();
        public static readonly List<string> Logs = new List<string>();
        public static bool QuitRequested;
        public static string ActiveScene = string.Empty;

        static EngineHost() { SetDefaultPaths(); }

        static void SetDefaultPaths()
        {
            string root = Path.Combine(Path.GetTempPath(), "engine-host-" + Environment.ProcessId);
            PersistentDataPath = Path.Combine(root, "persistent");
            StreamingAssetsPath = Path.Combine(root, "StreamingAssets");
            DataPath = Path.Combine(root, "Data");
            Directory.CreateDirectory(PersistentDataPath);
        }

        // ---- host: frames and input ----
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-4)); }
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60)
        {
            for (int i = 0; i < maxSeconds / FrameStep; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void PointerDown(Vector2 screen) { Input.s_Position = screen; Input.s_Held = true; Input.s_Down = true; }
        public static void PointerMove(Vector2 screen) { Input.s_Position = screen; }
        public static void PointerUp(Vector2 screen) { Input.s_Position = screen; Input.s_Held = false; Input.s_Up = true; }
        public static void PressKey(KeyCode key) { Input.s_Keys.Add(key); }

        // ---- host: assets ----
        public static void AddResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null && !go.m_IsAsset) MakeAsset(go);
            if (asset.name == string.Empty) asset.name = Path.GetFileName(path);
            s_Assets[path] = asset;
        }
        public static GameObject CreatePrefab(string name, params Type[] components) { return new GameObject(name, true, components); }
        // A child made under a prefab part is a prefab part too, and wakes only when cloned.
        public static GameObject CreateChild(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, parent != null && parent.gameObject.m_IsAsset);
            bool rect = parent is RectTransform;
            foreach (Type t in components) if (typeof(UI.Graphic).IsAssignableFrom(t)) rect = true;
            if (rect) go.transform.SwapToRect();
            go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static void Reset()
        {
            // Repeated until none is left: an OnDestroy may make a new object (a singleton's Instance).
            while (s_Objects.Count > 0) foreach (GameObject go in s_Objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Later.Clear();
            s_Assets.Clear();
            Resources.s_Placeholders.Clear();
            s_PendingScene = null;
            s_Time = 0;
            s_Frame = 0;
            FrameStep = 1f / 60f;
            Platform = RuntimePlatform.LinuxPlayer;
            ScreenWidth = 640;
            ScreenHeight = 960;
            SetDefaultPaths();
            OpenedUrls.Clear();
            LoadedScenes.Clear();
            Logs.Clear();
            QuitRequested = false;
            ActiveScene = string.Empty;
            Input.s_Keys.Clear();
            Input.s_Down = Input.s_Up = Input.s_Held = false;
            PlayerPrefs.DeleteAll();
            AndroidJavaObject.s_Statics.Clear();
            Random.Reset();
            DG.Tweening.TweenRunner.Reset();
            EventSystems.EventSystem.ResetStatics();
            SdkHost.Reset();
        }

        // ---- the player loop ----
        internal static void Later(Action action) { s_Later.Add(action); }

        public static void RunFrame()
        {
            s_Frame++;
            s_Time += FrameStep;
            Time.deltaTime = FrameStep;
            Action[] later = s_Later.ToArray();
            s_Later.Clear();
            foreach (Action a in later) a();
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Message(mb, "Start");
                }
            }
            // Only Start and Update are sent each frame; unlike Unity's player loop, FixedUpdate,
            // LateUpdate and OnGUI are never called, so code placed in them does not run here.
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_Started && mb.isActiveAndEnabled) Message(mb, "Update");
            }
            foreach (PendingInvoke inv in s_Invokes.ToArray())
            {
                if (inv.at > s_Time + 1e-6 || !s_Invokes.Contains(inv)) continue;
                if (inv.repeat > 0) inv.at += inv.repeat; else s_Invokes.Remove(inv);
                if (inv.owner == null) { s_Invokes.Remove(inv); continue; }
                // A method name the owner lacks is skipped without a word, since Call just returns
                // false; Unity logs an error when an Invoke cannot find its method.
                Call(inv.owner, inv.method, null);
            }
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.steppedFrame == s_Frame || co.resumeAt > s_Time + 1e-6) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.done);
            DG.Tweening.TweenRunner.Tick(Time.deltaTime);
            foreach (KeyValuePair<Object, double> d in s_Destroys.ToArray())
            {
                if (d.Value <= s_Time + 1e-6)
                {
                    s_Destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                foreach (GameObject go in s_Objects.ToArray())
                {
                    if (go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
                }
                ActiveScene = scene;
                LoadedScenes.Add(scene);
            }
            Input.s_Down = Input.s_Up = false;
            Input.s_Keys.Clear();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component c in go.m_Components.ToArray()) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            }
            return list;
        }

        internal static void LoadScene(string name) { s_PendingScene = name; }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new PendingInvoke { owner = owner, method = method, at = s_Time + time, repeat = repeat });
        }

        internal static void Step(Coroutine co)
        {
            co.steppedFrame = s_Frame;
            co.waitFor = null;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                // Any yielded value other than a nested routine, a WaitForSeconds or a Coroutine,
                // an AsyncOperation included, only waits until the next frame; Unity waits until
                // an AsyncOperation is done.
                object cur = top.Current;
                if (cur is IEnumerator) co.stack.Push((IEnumerator)cur);
                else if (cur is WaitForSeconds) co.resumeAt = s_Time + ((WaitForSeconds)cur).m_Seconds;
                else if (cur is Coroutine) co.waitFor = (Coroutine)cur;
                return;
            }
            co.done = true;
        }

        // ---- messages ----
        static Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && mi.GetParameters().Length == (withArg ? 1 : 0)) { m = mi; break; }
                }
            }
            s_Methods[key] = m;
            return m;
        }

        // Calls a method by name with the argument, or with none when it takes none.
        internal static bool Call(Component c, string name, object arg)
        {
            MethodInfo m = arg != null ? FindMethod(c.GetType(), name, true) : null;
            if (m == null) m = FindMethod(c.GetType(), name, false);
            if (m == null && arg == null) m = FindMethod(c.GetType(), name, true);
            return Run(c, m, arg);
        }

        // An engine message (Awake, Start, Update, OnEnable...): a method by name that takes nothing.
        internal static void Message(Component c, string name) { Run(c, FindMethod(c.GetType(), name, false), null); }

        // A method that returns a routine runs it as a coroutine, as Start may.
        static bool Run(Component c, MethodInfo m, object arg)
        {
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
            try
            {
                object r = m.Invoke(c, args);
                // Every method reached by name that returns an IEnumerator becomes a coroutine,
                // Awake, OnEnable, Update and SendMessage targets included; Unity runs Start this
                // way but reports an error for an Update written as a coroutine.
                if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
            }
            catch (TargetInvocationException e)
            {
                // The script's exception leaves RunFrame with its own stack trace, so the rest of
                // the frame (later Updates, invokes, coroutines, tweens, destroys) is skipped;
                // Unity logs an exception thrown in a script message and carries on with the
                // frame.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        internal static void Awaken(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null || b.m_Awoken) return;
            b.m_Awoken = true;
            if (b is MonoBehaviour) Message(b, "Awake");
            if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Message(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (active)
                {
                    if (!b.m_Awoken) Awaken(b);
                    else if (b.enabled) Message(b, "OnEnable");
                }
                else if (b.m_Awoken && b.enabled)
                {
                    Message(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Active) ActivationChanged(child.gameObject, active);
            }
        }

        // ---- destroying ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, t <= 0 ? 0 : s_Time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
                go.m_Destroyed = true;
                Transform p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform does nothing and logs nothing; Unity logs an error that
                // the Transform component cannot be destroyed.
                if (comp is Transform) return;
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            Behaviour b = c as Behaviour;
            if (b != null && b.m_Awoken)
            {
                if (active && b.enabled) Message(b, "OnDisable");
                Message(b, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        // ---- prefabs and cloning ----
        internal static void MakeAsset(GameObject go)
        {
            go.m_IsAsset = true;
            s_Objects.Remove(go);
            foreach (Transform child in go.transform.m_Children) MakeAsset(child.gameObject);
        }

        internal static Object Clone(Object original)
        {
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject dst = CloneObject(srcGo, map, pairs);
            dst.name = srcGo.name + "(Clone)";
            Func<Object, Object> remap = o => { Object r; return o != null && map.TryGetValue(o, out r) ? r : o; };
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, remap);
            Register(dst);
            if (dst.activeInHierarchy) AwakenTree(dst);
            return original is Component ? map[original] : dst;
        }

        static GameObject CloneObject(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject dst = new GameObject(src.name, true);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_Active = src.m_Active;
            if (src.transform is RectTransform) dst.transform.SwapToRect();
            map[src] = dst;
            foreach (Component c in src.m_Components)
            {
                Component d = c is Transform ? dst.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    d.m_GameObject = dst;
                    dst.m_Components.Add(d);
                }
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cd = CloneObject(child.gameObject, map, pairs);
                cd.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(cd.transform);
            }
            return dst;
        }

        static void Register(GameObject go)
        {
            go.m_IsAsset = false;
            s_Objects.Add(go);
            foreach (Transform child in go.transform.m_Children) Register(child.gameObject);
        }

        static void AwakenTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray()) Awaken(c);
            foreach (Transform child in go.transform.m_Children.ToArray()) AwakenTree(child.gameObject);
        }

        // Script components copy what the engine serializes (public or [SerializeField] fields of
        // serializable types); the stand-in's own components copy all their state.
        static void CopyFields(Component src, Component dst, Func<Object, Object> remap)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // A script's public field whose type is a custom [Serializable] class or
                    // struct, or a List or array of one, fails Serializable and is not copied, so
                    // the clone keeps whatever its constructor set; Unity deep-copies such fields
                    // into the clone.
                    if (!engineType && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), remap));
                }
            }
        }

        // The engine makes every serialized event field of a new component, as the inspector would.
        internal static void CreateEvents(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.GetValue(c) == null
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static object CopyValue(object v, Func<Object, Object> remap)
        {
            if (v is Object) return remap((Object)v);
            if (v is UnityEventBase) return ((UnityEventBase)v).CloneRemapped(remap);
            if (v is Array)
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), remap), i);
                return a;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object o in (IList)v) copy.Add(CopyValue(o, remap));
                return copy;
            }
            return v;
        }
    }
}
