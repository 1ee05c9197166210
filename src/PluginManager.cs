/*
 * Wires the game to native plugin objects and turns their string answers into C# callbacks and
 * events. Awake builds every native helper with this object's name as the receiver and starts the
 * first network check. The public request methods only forward to those helpers; the results come
 * back later through the interface methods below, which parse the message text. Network, reward
 * and interstitial answers go to callbacks the caller handed over, each run once and then dropped,
 * while the other answers raise the public events or are only logged. The ad-removal flag is kept
 * in PlayerPrefs rather than in a field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's hub to the maker's native SDK. It lives on a DontDestroyOnLoad object named
/// "PluginManager", made on first use; the native side answers by sending messages to that object
/// by name, on a later frame, and the callbacks here turn them into the events the scripts use.
/// </summary>
public class PluginManager : MonoBehaviour, IAdsInterface, IIAPInterface, IInternalSDKInterface, IShareInterface, IPermissionInterface, IRateToolInterface
{
    private static PluginManager m_instance;

    public static PluginManager Instance
    {
        get
        {
            // The new object's name matters: Awake passes it to every native helper as the
            // receiver, so the native answers reach this component only while the object keeps
            // that name.
            if (m_instance == null)
            {
                // Awake runs inside AddComponent and sets m_instance.
                new GameObject("PluginManager").AddComponent<PluginManager>();
            }
            return m_instance;
        }
    }

    // Last answer of the native network check. It stays false until the first answer arrives.
    public static bool netAvailable = false;

    /// <summary>
    /// This is the PlayerPrefs key. If it changes, a flag stored under the old key is no longer
    /// read and the getter falls back to 0, which is false.
    /// </summary>
    private const string AD_REMOVED_KEY = "IsAdRemovedByIAP";
    /// <summary>
    /// This code goes to the native request and comes back as text in onPermissionGranted or
    /// onPermissionDenied, where it is parsed again for OnPermissionAction.
    /// </summary>
    private const int PERMISSION_REQUEST_CODE = 1;

    /// <summary>
    /// These are null until Awake has run on the instance, so code that reaches them must go
    /// through Instance.
    /// </summary>
    public NativeInternalSdk internalSDk;
    public NativeAnalytics analyticsPlugin;
    public NativeMoreGame moreGame;
    public NativeShare sharePlugin;
    private NativeStore m_store;
    private NativeAds m_ads;
    private NativePermission m_permission;

    /// <summary>
    /// This event is raised on every reward, after the one-shot callback given to
    /// ShowRewardAdOrShowCrossIfRewardNotReady.
    /// </summary>
    public event Action<string, int, bool> OnAdsRewardHandler;
    /// <summary>
    /// This is raised on every ad collapse. A message that is not a number arrives here as
    /// AdTypeNone.
    /// </summary>
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string> OnPurchaseSuccessEvent;
    /// <summary>
    /// This gets the restorable ids already split. An empty answer gives an empty array, not null.
    /// </summary>
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action OnImageSaveSuccessed;
    public event Action OnImageSaveFailed;

    // Assigned, not added: each permission request replaces the previous callback.
    public Action<bool, int> OnPermissionAction;

    /// <summary>
    /// Callbacks wait here for the pending check. OnNetworkIsReady replaces the list rather than
    /// clearing it, so the loop there walks a list nobody else touches.
    /// </summary>
    private List<Action<string>> m_networkCallBacks = new List<Action<string>>();
    /// <summary>
    /// This is true while a check is out, so further callbacks join that check instead of starting
    /// another native call.
    /// </summary>
    private bool m_networkChecking = false;
    /// <summary>
    /// There is one slot for each ad kind. Showing again before the native side answers overwrites
    /// the slot, so only the newest callback runs.
    /// </summary>
    private Action<string, int, bool> m_rewardCallBack;
    private Action<bool> m_interstitialCallBack;

    // Kept in PlayerPrefs, so a bought ad removal survives a restart.
    public bool IsAdRemovedByIAP
    {
        // A missing key reads as 0, and any stored value other than 1 also reads as false.
        get { return PlayerPrefs.GetInt(AD_REMOVED_KEY, 0) == 1; }
        set
        {
            PlayerPrefs.SetInt(AD_REMOVED_KEY, value ? 1 : 0);
            // Save writes to disk at once, so the flag does not depend on the app shutting down
            // normally.
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        // A duplicate destroys its whole GameObject, not just the component. It returns before any
        // native helper is built, so no second receiver is registered.
        if (m_instance != null && m_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        m_instance = this;
        DontDestroyOnLoad(gameObject);
        // Every native object answers to this object's name.
        string receiver = gameObject.name;
        internalSDk = new NativeInternalSdk(receiver);
        analyticsPlugin = new NativeAnalytics();
        moreGame = new NativeMoreGame();
        sharePlugin = new NativeShare(receiver);
        m_store = new NativeStore(receiver);
        m_ads = new NativeAds(receiver);
        m_permission = new NativePermission(receiver);
        // The flag is raised before the call, so callbacks added before the first answer join this
        // check rather than starting a second one.
        m_networkChecking = true;
        internalSDk.checkNetwork();
    }

    void OnDestroy()
    {
        // Only the live instance clears the slot. A duplicate destroyed in Awake leaves the real
        // instance registered.
        if (m_instance == this)
            m_instance = null;
    }

    // The callback runs once, with the answer of the next network check.
    public void AddNetworkCheckCallBack(Action<string> callBack)
    {
        // The callback is added before any check starts, so it cannot miss the answer. If a check
        // is already pending, it gets that check's answer, which may have been asked for before
        // this call.
        m_networkCallBacks.Add(callBack);
        if (!m_networkChecking)
        {
            m_networkChecking = true;
            internalSDk.checkNetwork();
        }
    }

    public void PurchaseById(string productId, SkuType skuType)
    {
        // Only SkuType.Managed passes true; every other SKU type passes false.
        m_store.purchase(productId, skuType == SkuType.Managed);
    }

    public void RestoreAllPurchases()
    {
        m_store.restore();
    }

    // Returns whether a reward ad is shown. The callback runs once, when the ad rewards.
    public bool ShowRewardAdOrShowCrossIfRewardNotReady(Action<string, int, bool> callBack)
    {
        // The callback is stored only when the native side reports the ad as shown. Otherwise
        // moreGame.show(0) runs instead and the callback is never called.
        if (m_ads.showRewardAd())
        {
            m_rewardCallBack = callBack;
            return true;
        }
        moreGame.show(0);
        return false;
    }

    // The callback gets true once the interstitial has played and closed.
    public void ShowInterstitialRewardAd(Action<bool> callBack)
    {
        // The callback is stored before the ad is asked for, so an answer can always find it. If
        // no interstitial collapse ever arrives, it stays until the next call replaces it.
        m_interstitialCallBack = callBack;
        m_ads.showInterstitialAd();
    }

    public void RequestPermission()
    {
        // The answer arrives later through onPermissionGranted or onPermissionDenied and is passed
        // on to OnPermissionAction.
        m_permission.request(PERMISSION_REQUEST_CODE);
    }

    public void QuitGame()
    {
        internalSDk.quit();
    }

    #region IAdsInterface
    /// <summary>
    /// Ad lifecycle answers other than collapse and reward are only logged and raise nothing.
    /// </summary>
    public void OnAdsLoaded(string message) { Debug.Log("OnAdsLoaded:" + message); }
    public void OnAdsFailed(string message) { Debug.Log("OnAdsFailed:" + message); }
    public void OnAdsWillCollapse(string message) { Debug.Log("OnAdsWillCollapse:" + message); }
    public void OnAdsExpanded(string message) { Debug.Log("OnAdsExpanded:" + message); }
    public void OnAdsClicked(string message) { Debug.Log("OnAdsClicked:" + message); }

    // message is the closed ad's type code.
    public void OnAdsCollapsed(string message)
    {
        Debug.Log("OnAdsCollapsed:" + message);
        int code;
        // A message that is not a number, such as "", becomes AdTypeNone. Any number is cast even
        // when no AdType member has that value.
        AdType adType = int.TryParse(message, out code) ? (AdType)code : AdType.AdTypeNone;
        if (adType == AdType.AdTypeInterstitialAds && m_interstitialCallBack != null)
        {
            // The slot is cleared before the call, so a callback that shows another interstitial
            // keeps the new callback it installs.
            Action<bool> callBack = m_interstitialCallBack;
            m_interstitialCallBack = null;
            callBack(true);
        }
        if (OnAdsRemoveHandler != null)
            OnAdsRemoveHandler(adType);
    }

    // message is "item,amount,skipped".
    public void OnRewarded(string message)
    {
        Debug.Log("OnRewarded:" + message);
        // For example, "coins,5,true" gives item "coins", amount 5 and skipped true, while "coins"
        // alone gives amount 0 and skipped false. A part that does not parse also leaves 0 or
        // false, because TryParse writes the default when it fails.
        string[] parts = message.Split(',');
        int amount = 0;
        bool skipped = false;
        if (parts.Length > 1) int.TryParse(parts[1], out amount);
        if (parts.Length > 2) bool.TryParse(parts[2], out skipped);
        if (m_rewardCallBack != null)
        {
            // The slot is cleared before the call for the same reason as with interstitials: a
            // callback that asks for a new reward ad keeps its new callback.
            Action<string, int, bool> callBack = m_rewardCallBack;
            m_rewardCallBack = null;
            callBack(parts[0], amount, skipped);
        }
        if (OnAdsRewardHandler != null)
            OnAdsRewardHandler(parts[0], amount, skipped);
    }
    #endregion

    #region IIAPInterface
    public void OnPurchaseSuccess(string message)
    {
        Debug.Log("OnPurchaseSuccess:" + message);
        if (OnPurchaseSuccessEvent != null)
            OnPurchaseSuccessEvent(message);
    }

    // message is the restorable product ids, comma separated.
    public void OnRestoreQuerySuccess(string message)
    {
        Debug.Log("OnRestoreQuerySuccess:" + message);
        // For example, "a,,b" gives ["a","b"]; the empty entries are dropped.
        string[] ids = message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (OnRestoreQuerySuccessEvent != null)
            OnRestoreQuerySuccessEvent(ids);
    }

    /// <summary>
    /// OnStartIapEvent and OnEndIapEvent come from the product request's begin and end answers, not
    /// from the purchase itself.
    /// </summary>
    public void OnProductRequestBegin(string message)
    {
        Debug.Log("OnProductRequestBegin:" + message);
        if (OnStartIapEvent != null)
            OnStartIapEvent();
    }

    public void OnProductRequestEnd(string message)
    {
        Debug.Log("OnProductRequestEnd:" + message);
        if (OnEndIapEvent != null)
            OnEndIapEvent();
    }

    /// <summary>
    /// These only log. No event is raised for a failed or cancelled purchase or restore.
    /// </summary>
    public void OnPurchaseFailed(string message) { Debug.Log("OnPurchaseFailed:" + message); }
    public void OnPurchaseCancelled(string message) { Debug.Log("OnPurchaseCancelled:" + message); }
    public void OnRestoreFailed(string message) { Debug.Log("OnRestoreFailed:" + message); }
    public void OnRestoreSuccess(string message) { Debug.Log("OnRestoreSuccess:" + message); }
    public void OnRestoreCancelled(string message) { Debug.Log("OnRestoreCancelled:" + message); }
    public void OnNoRestore(string message) { Debug.Log("OnNoRestore:" + message); }
    public void OnProductsNotReady(string message) { Debug.Log("OnProductsNotReady:" + message); }
    public void OnProductsInfos(string message) { Debug.Log("OnProductsInfos:" + message); }
    public void OnSubscriptionStatus(string message) { Debug.Log("OnSubscriptionStatus:" + message); }
    #endregion

    #region IInternalSDKInterface and IShareInterface
    // message is "true" when the network is reachable.
    public void OnNetworkIsReady(string message)
    {
        Debug.Log("OnNetworkIsReady:" + message);
        // Only the exact text "true" counts as available; "True" or "1" set it to false.
        netAvailable = message == "true";
        // The flag is cleared before the callbacks run, so a callback that adds another one starts
        // a fresh native check at once.
        m_networkChecking = false;
        // Callbacks added while these run wait for the next check.
        List<Action<string>> callBacks = m_networkCallBacks;
        m_networkCallBacks = new List<Action<string>>();
        foreach (Action<string> callBack in callBacks)
            callBack(message);
    }

    /// <summary>
    /// The save-image answers raise events but drop the message text.
    /// </summary>
    public void OnSaveImageSuccessed(string message)
    {
        Debug.Log("OnSaveImageSuccessed:" + message);
        if (OnImageSaveSuccessed != null)
            OnImageSaveSuccessed();
    }

    public void OnSaveImageFailed(string message)
    {
        Debug.Log("OnSaveImageFailed:" + message);
        if (OnImageSaveFailed != null)
            OnImageSaveFailed();
    }

    // One method each serves both interfaces' share callbacks.
    public void OnShareSuccessed(string message) { Debug.Log("OnShareSuccessed:" + message); }
    public void OnShareFailed(string message) { Debug.Log("OnShareFailed:" + message); }
    public void OnUserDataIsReady(string message) { Debug.Log("OnUserDataIsReady:" + message); }
    public void OnRestoreUserDataSuccessfully(string message) { Debug.Log("OnRestoreUserDataSuccessfully:" + message); }
    public void OnRestoreUserDataFailed(string message) { Debug.Log("OnRestoreUserDataFailed:" + message); }
    public void OnWillOpenWebview(string message) { Debug.Log("OnWillOpenWebview:" + message); }
    public void OnWillCloseWebview(string message) { Debug.Log("OnWillCloseWebview:" + message); }
    #endregion

    #region IPermissionInterface
    public void onPermissionGranted(string requestCode)
    {
        Debug.Log("onPermissionGranted:" + requestCode);
        // The request code arrives as text and is parsed in OnPermissionResult.
        OnPermissionResult(true, requestCode);
    }

    public void onPermissionDenied(string requestCode)
    {
        Debug.Log("onPermissionDenied:" + requestCode);
        OnPermissionResult(false, requestCode);
    }

    private void OnPermissionResult(bool granted, string requestCode)
    {
        int code;
        // If the text does not parse, code stays 0, which differs from PERMISSION_REQUEST_CODE.
        int.TryParse(requestCode, out code);
        // The action is not cleared after it runs, so it gets every later result until someone
        // assigns a new one.
        if (OnPermissionAction != null)
            OnPermissionAction(granted, code);
    }
    #endregion

    #region IRateToolInterface
    /// <summary>
    /// Rate tool answers are only logged.
    /// </summary>
    public void willShowStoreProductViewController(string message) { Debug.Log("willShowStoreProductViewController:" + message); }
    public void dismissedStoreProductViewController(string message) { Debug.Log("dismissedStoreProductViewController:" + message); }
    #endregion
}
