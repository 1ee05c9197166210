/*
 * Lets the player press, drag and drop a 2D world object that has a 2D collider, driven by mouse
 * input polled in Update. A press counts only when a Physics2D point raycast under the pointer
 * finds this GameObject, optionally skipped when a UGUI element is under the pointer. Holding the
 * button moves dragTarget toward the pointer, and releasing it either ends the drag or sends the
 * object back, depending on _dragType and limitColliders. During a drag every SpriteRenderer under
 * dragTarget is moved to dragSortLayerName and later restored to the layer read in Start. Events
 * report press, begin, move, end and cancel to listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

/// <summary>
/// 拖动、点击2D世界坐标物件.
/// 射线检测必须设置collider(3D或2D都可以)
/// </summary>
public class DragSprite : MonoBehaviour
{
    // 触摸点时回调事件.
    public event Action<DragSprite> onTouchDownAction;
    // 取消拖动事件.
    public event Action<DragSprite> OnCancleDragAction;
    // 拖动开始.
    public event Action<DragSprite> OnBeginDragAction;
    // 拖动时回调.
    public event Action<DragSprite> OnDragAction;
    // 拖动结束调用.
    public event Action<DragSprite> OnEndDragAction;

    /// <summary>
    /// How the release is handled: BackToStart ends the drag only if triggerPos lies inside one of
    /// limitColliders, otherwise it tweens back; the other two values always end the drag where it
    /// was dropped.
    /// </summary>
    public enum DragType
    {
        EndInTouchPos = 0,                  // 放下的时候知否在放置物品的碰撞体区域.
        BackToStart = 1,                    // 放下的时候放回原地.
        MoveInLimitColliders = 2,           // 在碰撞体内拖动
    }

    #region member
    [Header("uiRaycaster")]
    [Tooltip("判断是否在ugui")]
    public GraphicRaycaster uiRaycaster;

    /// <summary>
    /// If isDragOriginPoint is false, the grab offset between object and pointer is kept; if it is
    /// true, the object's origin follows the pointer plus dragOffset.
    /// </summary>
    [Header("Drag Setting")]
    [Tooltip("在拖动时是否固定在拖动物的原点.")]
    public bool isDragOriginPoint;
    [Tooltip("当isDragOriginPoint为true时，拖动时的偏移值.")]
    public Vector2 dragOffset;
    [Tooltip("拖动的对象，默认为自己.")]
    public Transform dragTarget;
    [Tooltip("触发坐标，默认为当前对象")]
    public Transform triggerPos;
    [Tooltip("射线检测的Layer")]
    public LayerMask dragRayCastMask = -1;
    [Tooltip("如果为null，则使用mainCamera.")]
    public Camera rayCastCamera;
    /// <summary>
    /// Layer mask used on release when looking for limitColliders under triggerPos.
    /// </summary>
    public LayerMask dropRayCastMask = -1;
    /// <summary>
    /// When true, a press over any UGUI graphic found by uiRaycaster is ignored.
    /// </summary>
    public bool dragCheckUGUI;

    [Tooltip("返回时的效果")]
    public DragType _dragType;
    [Tooltip("效果时间")]
    public float backDuring = 0.3f;
    [Tooltip("Tween 的效果")]
    public Ease tweenEase = Ease.Linear;

    [Tooltip("限制区域")]
    public Collider2D[] limitColliders;
    [Tooltip("拖动的时候在哪个层.没有设置的话为当前Sort Layer")]
    public string dragSortLayerName;
    [Tooltip("判断drag时是否忽略上面")]
    public bool dragIgnoreTop = true;

    // 标记是否落下坐标.
    private bool m_isDown;
    // 标记在拖动.
    private bool m_isDragging;
    // 开始拖动的原点
    private Vector3 m_mousePressPosition;
    // 拖动时的位置.
    private Vector3 m_currentPosition;
    // 开始拖动时与目标物的偏移值.
    private Vector3 m_dragOffset;
    // 拖动时的系数，使拖动呈弹性.
    private float m_dragMoveDamp;
    // 当前的碰撞体
    private Collider2D m_currentDragCollider;
    // 开始拖动是的位置
    private Vector3? m_cachePosition;
    // 当前的layerName;
    private string m_sortLayerName;
    
    // 当前的碰撞体
    public Collider2D CurrentDragCollide
    {
        get
        {
            return m_currentDragCollider;
        }
    }
    // 拖动的原点位置
    public Vector3 mousePressPosition
    {
        get
        {
            return m_mousePressPosition;
        }
    }

    /// <summary>
    /// True only between a press on this object and its release, and only after at least one held
    /// frame has begun the drag.
    /// </summary>
    public bool isDragging
    {
        get
        {
            return m_isDragging && m_isDown;
        }
    }
    #endregion

    // -------------------------------------------
    //  method
    // -------------------------------------------
    #region MonoBehaviour
    // Use this for initialization
    void Start()
    {
        // Fallbacks are resolved in order: dragTarget defaults to this transform, then triggerPos
        // defaults to dragTarget, so both must be set before the lines that rely on them.
        if (uiRaycaster == null)
        {
            uiRaycaster = GameObject.Find("Canvas").GetComponent<GraphicRaycaster>();
        }
        if (!dragTarget)
        {
            dragTarget = transform;
        }
        if (!triggerPos) {
            triggerPos = dragTarget;
        }
        if (!rayCastCamera)
        {
            rayCastCamera = Camera.main;
        }
        // dragTarget needs a SpriteRenderer on itself or a child; its sorting layer is the one
        // restored after every drag.
        SpriteRenderer tmpChild = dragTarget.GetComponentInChildren<SpriteRenderer>();
        m_sortLayerName = tmpChild.sortingLayerName;
        if(string.IsNullOrEmpty(dragSortLayerName)){
            dragSortLayerName = m_sortLayerName;
        }
    }
    #region input
    // Update is called once per frame
    void Update()
    {
        if (!this.isActiveAndEnabled)
            return;
        // Multi-touch is ignored so that a pinch does not start or move a drag.
        if (Input.touchCount >= 2)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A second button-down while already pressed is ignored until the release resets
            // m_isDown.
            if (!m_isDown)
            {
                if (dragCheckUGUI)
                {
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = Input.mousePosition;
                    List<RaycastResult> results = new List<RaycastResult>();
                    uiRaycaster.Raycast(eventData, results);
                    // 在U物件上没有射线检测.
                    if (results.Count > 0)
                    {
                        return;
                    }
                }
                //2D射线检测
                RaycastHit2D[] rcs = Physics2D.RaycastAll((Vector2)rayCastCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, dragRayCastMask);
                if (rcs != null && rcs.Length > 0)
                {
                    for (int i = 0; i < rcs.Length; i++)
                    {
                        if (rcs[i].collider.gameObject == this.gameObject)
                        {
                            m_isDragging = false;
                            m_isDown = true;
                            m_mousePressPosition = Input.mousePosition;
                            // The start position is cached only on the first press and never
                            // cleared here, so backToStart always returns to where the object was
                            // on that first press.
                            if (m_cachePosition == null)
                            {
                                m_cachePosition = dragTarget.transform.position;
                            }
                            //触发点下事件.
                            if (onTouchDownAction != null)
                            {
                                onTouchDownAction(this);
                            }
                            break;
                        }
                        else if (!dragIgnoreTop)
                        {
                            break;
                        }
                    }

                }
            }
        }
        else
        {
            // A held frame and a release frame are exclusive branches; a press with no held frame
            // in between goes straight to the release handling.
            if (m_isDown && Input.GetMouseButton(0))
            {
                OnMouseDragHandler();
            }
            else if (m_isDown && Input.GetMouseButtonUp(0))
            {
                OnMouseUpHandler();
            }
        }
    }
    #endregion
    #endregion

    #region child method
    /// <summary>
    /// Runs once, on the first held frame after a press, before the first move.
    /// </summary>
    private void OnMouseBeginDrag()
    {
        //改变游戏坐标
        //改变顺序
        foreach (var item in dragTarget.GetComponentsInChildren<SpriteRenderer>())
        {
            item.sortingLayerName = dragSortLayerName;
        }
        // 中断动画.
        DOTween.Kill(dragTarget);
        // 重置.
        m_currentDragCollider = null;
        // The follow factor starts at 0.3, so on the first frame the object covers 30% of the gap
        // to the pointer.
        m_dragMoveDamp = 0.3f;
        m_dragOffset = Vector3.zero;
        // 当点击物体时，保持点击位置的偏移值.
        if (!isDragOriginPoint)
        {
            // Example: object at (2, 1) and pointer at world (1.5, 1) give an offset of (0.5, 0);
            // when the pointer later reaches (3, 2) the object heads for (3.5, 2). The z is zeroed
            // so the drag never changes depth.
            m_dragOffset = dragTarget.position - rayCastCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            m_dragOffset.z = 0;
        }
        if (OnBeginDragAction != null)
        {
            OnBeginDragAction(this);
        }
    }

    private void OnMouseDragHandler()
    {

        if (!m_isDragging)
        {
            m_isDragging = true;
            OnMouseBeginDrag();
        }
        // The factor grows by 0.01 per held frame, reaching about 1 after roughly 70 frames, after
        // which the object sits on the pointer; this gives the elastic lag at the start of a drag.
        if (m_dragMoveDamp < 1f)
        {
            m_dragMoveDamp += 0.01f;
        }
        Vector3 rayVecPoint = rayCastCamera.ScreenToWorldPoint(Input.mousePosition);
        // The object keeps its own z; only x and y follow the pointer.
        m_currentPosition = new Vector3(rayVecPoint.x, rayVecPoint.y, dragTarget.transform.position.z);
        if (!isDragOriginPoint)
        {
            m_currentPosition += m_dragOffset;
        }
        else
        {
            m_currentPosition += (Vector3)dragOffset;
        }
        dragTarget.position = Vector3.Lerp(dragTarget.position, m_currentPosition, m_dragMoveDamp);
        // 回调
        if (null != OnDragAction)
        {
            OnDragAction(this);
        }
    }

    private void OnMouseUpHandler()
    {
        // m_isDown is cleared first so that no further held frames reach the drag handler.
        m_isDown = false;
        m_currentDragCollider = null;
        switch (this._dragType)
        {
            case DragType.BackToStart:

                if (limitColliders != null && limitColliders.Length > 0)
                {
                    // Collects every collider on dropRayCastMask at triggerPos within depth -100
                    // to 100.
                    Collider2D[] cols = Physics2D.OverlapPointAll(triggerPos.position, dropRayCastMask, -100, 100);
                    // limitColliders are checked in array order, and the first one present in the
                    // overlap set becomes CurrentDragCollide for the end listeners.
                    for (int i = 0; i < limitColliders.Length; i++)
                    {
                        bool tFlag = false;
                        for (int j = 0; j < cols.Length; j++)
                        {
                            if (cols[j] == limitColliders[i])
                            {
                                m_currentDragCollider = cols[j];
                                tFlag = true;
                                break;
                            }
                        }
                        if (tFlag)
                        {
                            break;
                        }
                    }
                }
                if (m_currentDragCollider != null)
                {
                    // 在碰撞体内部抬手
                    this.OnMouseTouchEnd();
                }
                else
                {
                    // 不在碰撞体内部抬手
                    this.onMouseTouchCancle();
                }
                break;
            case DragType.EndInTouchPos:
            case DragType.MoveInLimitColliders:
                this.OnMouseTouchEnd();
                break;
        }
    }

    /// <summary>
    /// Restores the original sorting layer and raises the end event; the object stays where it was
    /// dropped.
    /// </summary>
    private void OnMouseTouchEnd()
    {
        // 改回坐标.
        //顺序
        foreach (var item in dragTarget.GetComponentsInChildren<SpriteRenderer>())
        {
            item.sortingLayerName = m_sortLayerName;
        }
        if (this.OnEndDragAction != null)
        {
            OnEndDragAction(this);
        }
    }
    /// <summary>
    /// 返回原位.
    /// </summary>
    public void backToStart()
    {
        DOTween.Kill(dragTarget);
        // With no cached start position the object tweens to where it already is, so only the
        // layer reset and the cancel event take effect.
        Vector3 _cachePoint = m_cachePosition == null ? dragTarget.position : (Vector3)m_cachePosition;
        // The tween keeps the current z; the completion callback then sets the full cached
        // position, z included.
        dragTarget.DOMove(new Vector3(_cachePoint.x, _cachePoint.y, dragTarget.position.z), backDuring).SetEase(this.tweenEase).OnComplete(delegate
            {
                dragTarget.position = _cachePoint;
                // 改回坐标.
                //顺序
                foreach (var item in dragTarget.GetComponentsInChildren<SpriteRenderer>())
                {
                    item.sortingLayerName = m_sortLayerName;
                }
                if (this.OnCancleDragAction != null)
                {
                    OnCancleDragAction(this);
                }
            });
    }
    /// <summary>
    /// touch cancle handle.
    /// </summary>
    private void onMouseTouchCancle()
    {
        // For types other than BackToStart, cancelling leaves the object in place and only
        // restores the layer and raises the cancel event.
        if (this._dragType == DragType.BackToStart)
        {
            backToStart();
        }
        else
        {
            //顺序
            foreach (var item in dragTarget.GetComponentsInChildren<SpriteRenderer>())
            {
                item.sortingLayerName = m_sortLayerName;
            }
            if (this.OnCancleDragAction != null)
            {
                OnCancleDragAction(this);
            }
        }
    }


    ///<summary>
    /// iOS.
    ///</summary>   
    void OnApplicationFocus(bool flag)
    {
        // Losing focus during a press cancels it, so a release that happens while the app is in
        // the background does not leave the drag stuck.
        if (!flag && m_isDown)
        {
            m_isDown = false;
            m_currentDragCollider = null;

            this.onMouseTouchCancle();
        }
    }


    /// <summary>
    /// Disposes the touch.
    /// </summary>
    public void disposeTouch()
    {
        // Reuses the focus-loss path, so it does nothing unless a press is active.
        OnApplicationFocus(false);
    }
    #endregion
}
