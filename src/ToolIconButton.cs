/*
 * Adds lock handling to a side icon. The icon works as a plain click target, or as a toggle when a
 * Toggle sits on the same object. In Start, a locked icon gets a child lock image and an
 * uninteractable toggle. For the two full-unlock shop types it also gets a message listener that
 * drops the lock once the matching unlock-all flag holds. Unless the pointer was dragging,
 * clicking a locked icon opens a popup wired to OnUnlock, which saves the unlock, removes the lock
 * and plays a particle effect and a bounce. Unlocked clicks reach onClickEvent directly or, for
 * toggles, through OnToggleChange.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class ToolIconButton : MonoBehaviour, IPointerClickHandler
{
    public enum LockType
    {
        None,
        Iap,
        Video
    }

    [Header("Unlock Setting")]
    public string id;
    public LockType lockType;
    public IapPopUp.IapShopType iapShopType = IapPopUp.IapShopType.Full_Decora;
    public Sprite iapUnlockSprite;
    public Sprite adUnlockSprite;
    public Material unlockMat;
    public Vector2 lockImgPos;
    public float lockImgScale = 1;
    /// <summary>
    /// When present, clicks reach onClickEvent through the toggle's value change rather than
    /// through OnPointerClick.
    /// </summary>
    private Toggle m_tg;
    /// <summary>
    /// Last seen isOn value, which lets OnToggleChange tell an off-to-on change from a repeat.
    /// </summary>
    private bool m_tg_default;
    /// <summary>
    /// Set only while the icon shows its lock; OnPointerClick and every unlock path test it as the
    /// lock state.
    /// </summary>
    private Image m_lockImg;

    [Header("Call Funtions")]
#pragma warning disable RECS0122
    [SerializeField]
    private UnityEngine.Events.UnityEvent m_onClick = new UnityEngine.Events.UnityEvent();
#pragma warning restore RECS0122
    public UnityEngine.Events.UnityEvent onClickEvent
    {
        get
        {
            return m_onClick;
        }
    }

	void Start()
	{
        m_tg = GetComponent<Toggle>();
        if (m_tg)
        {
            m_tg.onValueChanged.AddListener(OnToggleChange);
            m_tg_default = m_tg.isOn;
        }
        if (this.lockType != LockType.None)
        {
            // Iap locks show iapUnlockSprite and all other lock types show adUnlockSprite.
            // OnPointerClick later tells them apart by comparing this sprite.
            Sprite targetSprite = this.lockType == LockType.Iap ? iapUnlockSprite : adUnlockSprite;
            if (!UnlockManager.instance.GetSideIconUnlockStatus(this))
            {
                GameObject lockObj = new GameObject("lockImg");
                m_lockImg = lockObj.AddComponent<Image>();
                m_lockImg.raycastTarget = false;
                m_lockImg.sprite = targetSprite;
                m_lockImg.material = unlockMat;
                m_lockImg.rectTransform.SetParent(this.transform);
                m_lockImg.transform.localPosition = new Vector3(this.lockImgPos.x, lockImgPos.y, -0.01f);
                m_lockImg.transform.localScale = Vector3.one * lockImgScale;
                m_lockImg.SetNativeSize();
                // A locked toggle cannot be switched on until an unlock path makes it interactable
                // again.
                if (m_tg) m_tg.interactable = false;
                if(iapShopType == IapPopUp.IapShopType.Full_Decora)
                {
                    Messenger.AddListener("event_unlock_content", removeContentLock);
                }
                else if (iapShopType == IapPopUp.IapShopType.Full_Level)
                {
                    Messenger.AddListener("event_unlock_level", removeLEVELock);
                }
            }
        }
	}

    void OnDestroy()
    {
        // Both listeners are removed, whichever one Start added.
        Messenger.RemoveListener("event_unlock_content", removeContentLock);
        Messenger.RemoveListener("event_unlock_level", removeLEVELock);
    }

    public void removeContentLock()
    {
        // The listener removes itself before checking, so if all content is still locked the icon
        // stays locked and stops listening.
        Messenger.RemoveListener("event_unlock_content", removeContentLock);
        if (UnlockManager.instance.GetUnlockAllContent())
        {
            if (m_lockImg)
            {
                GameObject.Destroy(this.m_lockImg.gameObject);
            }
            if (m_tg) m_tg.interactable = true;
            m_lockImg = null;
        }
    }

    public void removeLEVELock()
    {
        Debug.Log("iosDebug ToolIconButton removeLEVELock");
        Messenger.RemoveListener("event_unlock_level", removeLEVELock);
        if (UnlockManager.instance.GetUnlockAllLevel())
        {
            if (m_lockImg)
            {
                GameObject.Destroy(this.m_lockImg.gameObject);
            }
            if (m_tg) m_tg.interactable = true;
            m_lockImg = null;
        }
    }

	public void OnPointerClick(PointerEventData eventData)
	{
        AudioManager.Instance.PlaySoundEffect("Sound/Click button");
        if (m_lockImg != null)
        {
            if (m_lockImg.sprite == this.iapUnlockSprite)
            {
                // A drag that ends over the icon, such as scrolling a list, does not open the
                // popup.
                if (!eventData.dragging)
                {
                    ShowVideoAlert();
                }
            }
            else if (m_lockImg.sprite == this.adUnlockSprite)
            {
                if (!eventData.dragging) ShowVideoAlert();
            }
        }
        else if (m_tg == null)
        {
            // Only non-toggle icons fire the event here; toggle icons fire it from OnToggleChange,
            // so one tap does not fire it twice.
            this.onClickEvent.Invoke();
        }
    }
    void ShowVideoAlert()
    {
        // The popup is parented to the object tagged Canvas at scale zero and given this icon's
        // shop type, its id and OnUnlock as the callback. OnClickVideo is then called on it right
        // away.
        Transform obj = GameObject.Instantiate(Resources.Load<Transform>("UI/MiniIapPopupstorePrefab"));
        obj.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
        obj.localScale = Vector3.zero;
        var popup = obj.GetComponent<IapPopUp>();
        popup.shopType = this.iapShopType;
        popup.SetVideoUnlockCallback(this.id, OnUnlock);
        popup.OnClickVideo();
    }
    void ShowIapPopUp()
    {
        Transform obj = GameObject.Instantiate(Resources.Load<Transform>("UI/storePrefab"));
        obj.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform, false);
    }
    void OnUnlock()
    {
        Unlock();

        AudioManager.Instance.PlaySoundEffect("Sound/draw_success");
        if (iapShopType == IapPopUp.IapShopType.Full_Decora)
        {
            // Decoration icons use "UI/IconParticle 1" at 25×30 scale, and other icons use
            // "UI/IconParticle" at 50×50. Either effect is destroyed after 3 s.
            Transform fxObj = GameObject.Instantiate(Resources.Load<Transform>("UI/IconParticle 1"));
            fxObj.SetParent(this.transform);
            fxObj.localScale = new Vector3(25, 30, 1);
            fxObj.localPosition = Vector3.zero;
            GameObject.Destroy(fxObj.gameObject, 3f);
        }
        else
        {
            Transform fxObj = GameObject.Instantiate(Resources.Load<Transform>("UI/IconParticle"));
            fxObj.SetParent(this.transform);
            fxObj.localScale = new Vector3(50, 50, 1);
            fxObj.localPosition = Vector3.zero;
            GameObject.Destroy(fxObj.gameObject, 3f);
        }
        
        Sequence seq = DOTween.Sequence();
        // Both targets read localScale.x when the sequence is built, so from 1 the icon scales
        // uniformly to 1.2 and back to 1 over 0.4 s.
        seq.Append(this.transform.DOScale(this.transform.localScale.x + 0.2f, 0.2f));
        seq.Append(this.transform.DOScale(this.transform.localScale.x, 0.2f));
        seq.Play();
    }

    public void Unlock()
    {
        // Stamps the current minute under id, which GetSideIconUnlockStatus treats as a 24-hour
        // unlock for Video icons. An empty id saves nothing.
        UnlockManager.instance.SaveSideIconUnlock(this);
        if (m_lockImg)
        {
            GameObject.Destroy(this.m_lockImg.gameObject);
        }
        if (m_tg) m_tg.interactable = true;
        m_lockImg = null;
    }

    void OnToggleChange(bool flag)
    {
        // Only an off-to-on change fires the event: from false, turning on invokes it, while
        // turning off just records false.
        if(flag && m_tg_default != flag)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button");
            this.onClickEvent.Invoke();
        }
        m_tg_default = flag;
    }
}
