// Stand-in for the game engine's UI (UnityEngine.UI): graphics (Image, RawImage, Text), selectables
// (Button, Toggle with ToggleGroup), ScrollRect, CanvasScaler and GraphicRaycaster. Nothing is drawn;
// graphics keep their state and take pointer events through the EventSystem stand-in.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        // Enabled graphics, for the raycasts.
        internal static List<Graphic> s_Active = new List<Graphic>();

        [SerializeField] Color m_Color = Color.white;
        public bool raycastTarget = true;
        public Material material;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected virtual void OnEnable()
        {
            if (!s_Active.Contains(this))
            {
                s_Active.Add(this);
            }
        }

        protected virtual void OnDisable() { s_Active.Remove(this); }
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null)
            {
                // Only sizeDelta is set, to the sprite's rect size; Unity's SetNativeSize also
                // divides by the pixels-per-unit ratio and sets anchorMax to anchorMin.
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>
        /// Only the flag is read here; Unity also returns false when a parent CanvasGroup blocks
        /// interaction.
        /// </summary>
        public bool IsInteractable() { return m_Interactable; }

        // Selectables take presses in the engine (for their look), which makes them the press target.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here; Unity's Button ignores all but the left button.
            if (isActiveAndEnabled && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

        protected virtual void OnEnable() { SetToggleGroup(m_Group, false); }

        protected virtual void OnDisable() { SetToggleGroup(null, false); }

        void SetToggleGroup(ToggleGroup newGroup, bool setMember)
        {
            if (m_Group != null)
            {
                m_Group.m_Toggles.Remove(this);
            }
            if (setMember)
            {
                m_Group = newGroup;
            }
            if (newGroup != null && isActiveAndEnabled)
            {
                if (!newGroup.m_Toggles.Contains(this))
                {
                    newGroup.m_Toggles.Add(this);
                }
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this);
                }
            }
        }

        // As in the engine: within a group that may not be all off, switching the last one off
        // keeps it on, and the callback still fires.
        void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && isActiveAndEnabled)
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here; Unity's Toggle reacts only to the left button.
            if (isActiveAndEnabled && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] internal List<Toggle> m_Toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }

    // Horizontal only, as the game's lists are: the content follows the pointer from where the drag
    // began, in the content parent's local units. No inertia or elasticity.
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        [NonSerialized] Vector2 m_StartCursor, m_StartContent;

        Vector2 LocalCursor(PointerEventData e)
        {
            return RectTransformUtility.ScreenToLocal(content.parent, e.position, Camera.main);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (content != null)
            {
                m_StartCursor = LocalCursor(eventData);
                m_StartContent = content.anchoredPosition;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content != null)
            {
                Vector2 p = content.anchoredPosition;
                p.x = m_StartContent.x + LocalCursor(eventData).x - m_StartCursor.x;
                content.anchoredPosition = p;
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    /// <summary>
    /// This stub does nothing; Unity's CanvasScaler sets the canvas scale factor.
    /// </summary>
    public class CanvasScaler : MonoBehaviour { }

    public class GraphicRaycaster : MonoBehaviour
    {
        // Graphics under this object that the pointer hits, top-most first.
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (Graphic g in EventSystem.RaycastGraphics(eventData.position, transform))
            {
                resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = eventData.position, index = resultAppendList.Count });
            }
        }
    }
}
