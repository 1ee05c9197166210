/*
 * Sells the game's unlocks (full version, all levels, all content, no ads) and restores past
 * purchases, or, in Full_Decora mode, only plays an interstitial reward ad and removes itself. In
 * the normal path Start subscribes to PluginManager's purchase events, greys out items already
 * owned, and scales the container in. Purchase clicks check ownership, then network, then call
 * PurchaseById. The answer arrives later through OnPurchaseSuccess or OnRestoreQuerySuccess, which
 * route to the Unlock methods; these save the unlock, broadcast Messenger events, refresh the
 * buttons and close the popup unless shopType is All. The component's enabled flag serves as the
 * input lock, and OnDestroy unsubscribes.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class IapPopUp : MonoBehaviour
{

	public enum IapShopType
	{
		All,
		Full_Level,
		Full_Decora
	}

	/// <summary>
	/// Decides which Start path runs and which buttons InitBtns hides, so it must be set before
	/// Start runs.
	/// </summary>
	public IapPopUp.IapShopType shopType;

	public UnityEngine.UI.Button btnClose;

	public UnityEngine.UI.Image mask;

	public Transform container;

	public RectTransform p1;

	public RectTransform p2;
    public UnityEngine.UI.Button btnFullVersion;

    public UnityEngine.UI.Button btnAllLevel;

    public UnityEngine.UI.Button btnAllContent;

    public UnityEngine.UI.Button btnNoAds;

    /// <summary>
    /// OnClickVideo only checks that this is non-empty before offering the reward ad.
    /// </summary>
    private string m_videoId;

    private string m_Alert = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";

    /// <summary>
    /// One-shot continuation: every path that invokes it nulls it afterwards, so one assignment
    /// runs at most once.
    /// </summary>
    private System.Action callBack;

	private void Start()
	{
        // Full_Decora never shows the shop UI; the ad result alone decides whether the callback
        // runs.
        if(this.shopType == IapPopUp.IapShopType.Full_Decora)
        {
            // Zero scale keeps the container invisible for the frame before the object is removed.
            this.container.localScale = Vector3.zero;
            PluginManager.Instance.ShowInterstitialRewardAd((bool flag)=> {
                if (flag)
                {
                    if(this.callBack != null)
                    {
                        this.callBack.Invoke();
                    }
                    this.callBack = null;
                }
            });
            // The return skips the listener setup, so the IAP events are never subscribed on this
            // path.
            GameObject.Destroy(this.gameObject);
            return;
        }
        Messenger.DispatchEvent("event_popup");
        // Subscriptions made here are undone in OnDestroy. Calling this twice would make every
        // purchase event handled twice.
        this.AddIapListener();
		this.InitBtns();
		AudioManager.Instance.PlaySoundEffect("Sound/Window pop up", 1f, 0.2f);
		// X and Y start at zero while Z stays 1, then grow to full size over 0.7 s with an OutExpo
		// ease.
		this.container.localScale = new Vector3(0.0f, 0.0f, 1f);
		this.container.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutExpo);


		
	}

	private void InitBtns()
	{
        // The full version includes every other item, so this one flag greys out everything below.
        bool flag = UnlockManager.instance.GetUnlockFullVersion();
        if (flag)
        {
            // Only the Button component is disabled, so the button stays visible but ignores
            // clicks; the grey tint marks it as owned. No path re-enables it, so repeated calls
            // only add newly owned items.
            this.btnFullVersion.enabled = false;
            this.btnFullVersion.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
        }
        if (this.shopType == IapPopUp.IapShopType.All)
        {

            // In All mode each button is greyed when the full version or its own item is owned.
            if (flag ||UnlockManager.instance.GetUnlockAllLevel())
            {
                this.btnAllLevel.enabled = false;
                this.btnAllLevel.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
            }
            if (flag || UnlockManager.instance.GetUnlockAllContent())
            {
                this.btnAllContent.enabled = false;
                this.btnAllContent.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
            }
            if (flag || PluginManager.Instance.IsAdRemovedByIAP)
            {
                this.btnNoAds.enabled = false;
                this.btnNoAds.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
            }
        }
        else if (this.shopType == IapPopUp.IapShopType.Full_Decora)
        {
            // Per-mode shops hide the item that belongs to the other category.
            this.btnAllLevel.gameObject.SetActive(false);
        }
        else if (this.shopType == IapPopUp.IapShopType.Full_Level)
        {
            this.btnAllContent.gameObject.SetActive(false);
        }
    }

	public void OnClickGetFullVersion()
	{
        // enabled is cleared once a close or store transition starts, so clicks during the shrink
        // animation are ignored.
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (PluginManager.netAvailable)
            {
                // The purchase result comes back asynchronously through OnPurchaseSuccess, not
                // from this call.
                PluginManager.Instance.PurchaseById(UnlockManager.full_version, SkuType.Managed);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
            }
        }
    }

	public void OnClickGetAllContent()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            // The full-version check comes first so that owners see the "all items" message rather
            // than the per-item one.
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (UnlockManager.instance.GetUnlockAllContent())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            }
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.all_content, SkuType.Managed);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
            }
        }
    }

	public void OnClickGetAllLevel()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (UnlockManager.instance.GetUnlockAllLevel())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            }
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.all_level, SkuType.Managed);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
            }
        }
    }

	public void OnClickGetNoAds()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (PluginManager.Instance.IsAdRemovedByIAP)
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased this item.");
            }
            else if (PluginManager.netAvailable)
            {
                PluginManager.Instance.PurchaseById(UnlockManager.no_ads, SkuType.Managed);
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
            }
        }
    }

	public void OnClickRestore()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            if (UnlockManager.instance.GetUnlockFullVersion())
            {
                PluginManager.Instance.internalSDk.popAlertDialog("You've already purchased all items.");
            }
            else if (PluginManager.netAvailable)
            {
                // Restored product ids arrive through OnRestoreQuerySuccess.
                PluginManager.Instance.RestoreAllPurchases();
            }
            else
            {
                PluginManager.Instance.internalSDk.popAlertDialog("Please connect to internet and try again!");
            }
        }
    }

    /// <summary>
    /// Must be called before OnClickVideo, because the video button does nothing while the id is
    /// null or empty.
    /// </summary>
    public void SetVideoUnlockCallback(string id, System.Action callBack)
    {
        this.callBack = callBack;
        this.m_videoId = id;
    }

    public void OnClickVideo()
    {
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            if (!string.IsNullOrEmpty(this.m_videoId))
            {
                // The reward lambda ignores its arguments, runs the stored callback once, and
                // removes the popup.
                if(PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady(
                    (string s, int i, bool arg3)=> {
                        if (this.callBack != null)
                        {
                            this.callBack.Invoke();
                        }
                        this.callBack = null;
                        GameObject.Destroy(this.gameObject);
                    }))
                {

                }
            }
        }
    }

	private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
	{
		this.RemoveAllVideoListeners();
		this.OnUnlocked();
	}

    private void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.AdTypeRewardedAds)
        {
            RemoveAllVideoListeners();
        }
        else if (adType == AdType.AdTypeInterstitialAds)
        {
            RemoveAllVideoListeners();
            if (callBack != null)
            {
                callBack.Invoke();
            }
            callBack = null;
            Destroy(gameObject);
        }
    }

    private void RemoveAllVideoListeners()
	{
		PluginManager.Instance.OnAdsRewardHandler -= this.OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

	private void OnUnlocked()
	{
		this.enabled = false;
		// Input is locked first. After the 0.5 s shrink the object is destroyed and the callback
		// invoked; Unity defers the actual destruction to the end of the frame, so the callback
		// still runs.
		this.container.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InExpo).OnComplete(()=> {
            Destroy(this.gameObject);
            if (this.callBack != null)
            {
                this.callBack.Invoke();
            }
            this.callBack = null;
        });
	}

	public void OnClickStore()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            this.enabled = false;
            // The store prefab is created only after this popup has shrunk, then parented under
            // the object tagged "Canvas".
            this.container.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InExpo).OnComplete(()=> {
                Transform transform = UnityEngine.Object.Instantiate(Resources.Load<Transform>("UI/storePrefab"));
                transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
                // Scale and local position are reset so the store opens at full size, centred on
                // the canvas origin.
                transform.localScale = Vector3.one;
                transform.localPosition = Vector3.zero;
                Destroy(this.gameObject);
            });
        }
    }

	public void OnClickClose()
	{
        if (this.enabled)
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
            this.Close();
        }
    }

	private void Close()
	{
        this.enabled = false;
        // enabled is cleared before the 0.5 s InExpo shrink so that no button acts on a closing
        // popup.
        this.container.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InExpo).OnComplete(delegate
		{
			UnityEngine.Object.Destroy(base.gameObject);

		});
	}
    private void AddIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent+= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }
    private void RemoveIapListener()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent -= OnPurchaseSuccess;
        PluginManager.Instance.OnRestoreQuerySuccessEvent -= OnRestoreQuerySuccess;
        PluginManager.Instance.OnStartIapEvent -= OnProductRequestBegin;
        PluginManager.Instance.OnEndIapEvent -= OnProductRequestEnd;
    }

    private void OnPurchaseSuccess(string iapId)
    {
        Debug.Log("iosDebug IapPopUp OnPurchaseSuccess"+ iapId);
        // Product ids are matched against UnlockManager's constants, and unknown ids are ignored.
        if (iapId.Equals(UnlockManager.full_version))
        {
            UnlockedFullVersion();
        }
        else if (iapId.Equals(UnlockManager.all_content))
        {
            UnlockAllContent();
        }
        else if (iapId.Equals(UnlockManager.all_level))
        {
            UnlockAllLevel();
        }
        else if (iapId.Equals(UnlockManager.no_ads))
        {
            UnlockNoAds();
        }
    }
    private void OnPurchaseFailed(string iapId)
    {

    }
    private void OnPurchaseCancelled(string iapId)
    {

    }
    private void OnRestoreFailed(string iapId)
    {

    }
    private void OnRestoreQuerySuccess(string[] iapIds)
    {
        // A null or empty result unlocks nothing.
        if(iapIds!=null && iapIds.Length > 0)
        {
            for(int i= 0; i < iapIds.Length; i++)
            {
                string id = iapIds[i];
                if (id.Equals(UnlockManager.full_version))
                {
                    UnlockedFullVersion();
                    // The full version covers every item, so the rest of the list is skipped.
                    // Example: [all_level, full_version, no_ads] runs UnlockAllLevel, then
                    // UnlockedFullVersion, and never reaches no_ads.
                    break;
                }
                else if (id.Equals(UnlockManager.all_content))
                {
                    UnlockAllContent();
                }
                else if (id.Equals(UnlockManager.all_level))
                {
                   UnlockAllLevel();
                }
                else if (id.Equals(UnlockManager.no_ads))
                {
                    UnlockNoAds();
                }
            }
        }
    }

    private void OnProductRequestBegin()
    {
        // Shows a blocking layer for the duration of a store request; OnProductRequestEnd removes
        // it with a 0.5f argument.
        BlockLayer.Show("BlockLayer");
    }
    private void OnProductRequestEnd()
    {
        BlockLayer.Remove(0.5f);
    }
    private void OnProductsNotReady()
    {

    }
    /// <summary>
    /// 解锁完整版
    /// </summary>
    private void UnlockedFullVersion()
    {
        // The guard stops a repeated purchase or restore event from saving and broadcasting again.
        // Buying the full version also removes ads and announces both content and levels.
        if (!UnlockManager.instance.GetUnlockFullVersion())
        {
            UnlockManager.instance.SaveUnlockFullVersion();
            PluginManager.Instance.IsAdRemovedByIAP = true;
            Messenger.DispatchEvent("event_unlock_content");
            Messenger.DispatchEvent("event_unlock_level");
        }
        // The buttons are refreshed even when the item was already owned.
        InitBtns();
        // The All shop stays open so further items can be bought; the per-mode shops close after
        // an unlock.
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }
    /// <summary>
    /// 解锁所有装饰
    /// </summary>
    private void UnlockAllContent()
    {
        // Saves and broadcasts only on the first unlock, then applies the same refresh-and-close
        // rule as the full version.
        if (!UnlockManager.instance.GetUnlockAllContent())
        {
            UnlockManager.instance.SaveUnlockAllContent();
            Messenger.DispatchEvent("event_unlock_content");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }
    /// <summary>
    /// 解锁所有关卡
    /// </summary>
    private void UnlockAllLevel()
    {
        Debug.Log("iosDebug IapPopUp UnlockAllLevel0");
        // Saves and broadcasts only on the first unlock, then applies the same refresh-and-close
        // rule as the full version.
        if (!UnlockManager.instance.GetUnlockAllLevel())
        {
            Debug.Log("iosDebug IapPopUp UnlockAllLeve1");
            UnlockManager.instance.SaveUnlockAllLevel();
            Messenger.DispatchEvent("event_unlock_level");
        }
        InitBtns();
        if (shopType != IapShopType.All)
        {
            Close();
        }
    }
    /// <summary>
    /// 解锁无广告
    /// </summary>
    private void UnlockNoAds()
    {
        // No-ads sets only the plugin flag, saves nothing through UnlockManager, and never closes
        // the popup.
        PluginManager.Instance.IsAdRemovedByIAP = true;
        InitBtns();
    }

    private void OnDestroy()
    {
        RemoveIapListener();
        this.RemoveAllVideoListeners();
    }
}
