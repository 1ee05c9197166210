// Stand-in for the game engine's event system (UnityEngine.EventSystems): EventSystem, which here is also
// the mouse input module, pointer event data, raycast results and the pointer/drag handler interfaces.
// Events go, as in the engine, to the first object up the hierarchy from the top-most UI graphic under
// the pointer that has an active and enabled handler.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Drives mouse pointer events from one Update: a press walks up from the top-most graphic to
    /// find handler objects, moves past the pixel threshold begin and continue a drag, and a
    /// release sends up, click and end-drag.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here, while the engine's BaseEventData keeps it for
        /// its currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition, delta;
        public bool dragging, eligibleForClick;
        public GameObject pointerPress, pointerDrag;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
        public int index;
    }

    public class EventSystem : MonoBehaviour
    {
        static List<EventSystem> s_Systems = new List<EventSystem>();

        // The first enabled event system, as in the engine: null while the only one is disabled.
        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public int pixelDragThreshold = 10;
        [NonSerialized] PointerEventData m_Pointer;
        [NonSerialized] Vector2 m_LastPosition;

        internal static void ResetStatics()
        {
            s_Systems.Clear();
            Graphic.s_Active.Clear();
        }

        protected virtual void OnEnable()
        {
            if (!s_Systems.Contains(this))
            {
                s_Systems.Add(this);
            }
        }

        protected virtual void OnDisable() { s_Systems.Remove(this); }

        // The input module's work, once a frame: press, release, then drag (as StandaloneInputModule).
        void Update()
        {
            if (current != this)
            {
                return;
            }
            Vector2 pos = Input.mousePosition;
            if (m_Pointer == null)
            {
                m_Pointer = new PointerEventData(this);
                m_LastPosition = pos;
            }
            PointerEventData e = m_Pointer;
            e.delta = pos - m_LastPosition;
            e.position = pos;
            m_LastPosition = pos;
            if (Input.GetMouseButtonDown(0))
            {
                GameObject over = RaycastTop(e);
                e.eligibleForClick = true;
                e.delta = Vector2.zero;
                e.dragging = false;
                e.pressPosition = e.position;
                // No potential-drag event is sent on press, and no drop event on release, unlike
                // the engine's standalone input module, which sends both.
                GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(e));
                e.pointerPress = pressed != null ? pressed : GetEventHandler<IPointerClickHandler>(over);
                e.pointerDrag = GetEventHandler<IDragHandler>(over);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                GameObject clickHandler = GetEventHandler<IPointerClickHandler>(RaycastTop(e));
                if (e.eligibleForClick && e.pointerPress != null && e.pointerPress == clickHandler)
                {
                    Execute<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
                }
                e.eligibleForClick = false;
                e.pointerPress = null;
                if (e.pointerDrag != null && e.dragging)
                {
                    Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
                }
                e.dragging = false;
                e.pointerDrag = null;
            }
            else if (Input.GetMouseButton(0) && e.pointerDrag != null && e.delta.magnitude > 0)
            {
                if (!e.dragging && (e.position - e.pressPosition).magnitude >= pixelDragThreshold)
                {
                    Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
                    e.dragging = true;
                }
                if (e.dragging)
                {
                    // A drag taken by another object cancels the press: it gets its up and no click.
                    if (e.pointerPress != e.pointerDrag)
                    {
                        Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                        e.eligibleForClick = false;
                        e.pointerPress = null;
                    }
                    Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                }
            }
        }

        static GameObject RaycastTop(PointerEventData e)
        {
            List<Graphic> hits = RaycastGraphics(e.position, null);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            List<T> list = new List<T>();
            if (go != null)
            {
                foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                {
                    if (b is T && b.isActiveAndEnabled)
                    {
                        list.Add((T)(object)b);
                    }
                }
            }
            return list;
        }

        static GameObject GetEventHandler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A handler that throws stops this loop and the exception reaches the caller, while the
        /// engine's ExecuteEvents logs the exception and goes on.
        /// </summary>
        static void Execute<T>(GameObject go, Action<T> call)
        {
            foreach (T h in Handlers<T>(go))
            {
                call(h);
            }
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call)
        {
            GameObject target = GetEventHandler<T>(go);
            Execute(target, call);
            return target;
        }

        // Raycast targets (active, enabled, raycastTarget) whose rect holds the point, under root if
        // given; top-most first, i.e. latest in depth-first hierarchy (draw) order.
        internal static List<Graphic> RaycastGraphics(Vector2 screen, Transform root)
        {
            Camera cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0)) : (Vector3)screen;
            // Canvas sort order, canvas groups and raycast filters are not consulted here, unlike
            // the engine's graphic raycaster.
            Graphic.s_Active.RemoveAll(g => g == null);
            List<Graphic> hits = new List<Graphic>();
            Vector3[] c = new Vector3[4];
            foreach (Graphic g in Graphic.s_Active)
            {
                RectTransform rt = g.transform as RectTransform;
                if (!g.raycastTarget || !g.isActiveAndEnabled || rt == null || (root != null && !IsUnder(g.transform, root)))
                {
                    continue;
                }
                rt.GetWorldCorners(c);
                int sign = 0;
                bool inside = true;
                for (int i = 0; i < 4 && inside; i++)
                {
                    Vector3 a = c[i], b = c[(i + 1) % 4];
                    int s = Math.Sign((b.x - a.x) * (world.y - a.y) - (b.y - a.y) * (world.x - a.x));
                    inside = s == 0 || sign == 0 || s == sign;
                    sign = sign == 0 ? s : sign;
                }
                if (inside && sign != 0)
                {
                    hits.Add(g);
                }
            }
            hits.Sort((x, y) => CompareDrawOrder(y.transform, x.transform));
            return hits;
        }

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent)
            {
                if (t == root)
                {
                    return true;
                }
            }
            return false;
        }

        // Sibling indices from the root down; roots are ordered by instance id.
        static List<int> DrawPath(Transform t)
        {
            List<int> path = new List<int>();
            for (; t.parent != null; t = t.parent)
            {
                int i = 0;
                while (t.parent.GetChild(i) != t)
                {
                    i++;
                }
                path.Insert(0, i);
            }
            path.Insert(0, t.GetInstanceID());
            return path;
        }

        static int CompareDrawOrder(Transform a, Transform b)
        {
            List<int> pa = DrawPath(a), pb = DrawPath(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
            {
                if (pa[i] != pb[i])
                {
                    return pa[i].CompareTo(pb[i]);
                }
            }
            return pa.Count.CompareTo(pb.Count);
        }
    }
}
