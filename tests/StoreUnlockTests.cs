/*
 * xUnit tests that drive the store popup, the locked tool icons and the unlock manager through
 * simulated taps, then check saved PlayerPrefs values, button states, native alerts and purchase
 * requests. The constructor runs for each test after the base scene reset, registering the product
 * keys and the prefabs the popup and icons load by path. Popup builds each popup prefab with one
 * button per tap handler. Open, Icon and Btn create and find objects for the tests. Locked reads
 * an icon's lock state from its children.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 12, 13 and 20: the store popup, locked icons with their video unlock, and the saved
/// progress and unlock state.
/// </summary>
public class StoreUnlockTests : TestScene
{
    // The popup's tap handlers, one button each, wired as the inspector would.
    static readonly string[] Handlers = { "OnClickGetFullVersion", "OnClickGetAllContent", "OnClickGetAllLevel",
        "OnClickGetNoAds", "OnClickRestore", "OnClickStore", "OnClickClose", "OnClickVideo" };

    /// <summary>
    /// The base constructor runs first and resets the engine, so the resources registered here
    /// start fresh for every test instance.
    /// </summary>
    public StoreUnlockTests()
    {
        // Product keys are set before any popup loads, because the tests also use them as
        // PlayerPrefs keys and as NativeStore product ids.
        UnlockManager.full_version = "full_version";
        UnlockManager.all_content = "all_content";
        UnlockManager.all_level = "all_level";
        UnlockManager.no_ads = "no_ads";
        Popup("storePrefab", "UI/storePrefab");
        Popup("MiniIapPopupstorePrefab", "UI/MiniIapPopupstorePrefab");
        // Sized like the 640 x 960 canvas so the layer covers every button and blocks taps while
        // it is up.
        GameObject block = EngineHost.CreatePrefab("BlockLayer", typeof(RectTransform), typeof(Image), typeof(BlockLayer));
        ((RectTransform)block.transform).sizeDelta = new Vector2(640, 960);
        EngineHost.AddResource("BlockLayer", block);
        EngineHost.AddResource("UI/IconParticle", EngineHost.CreatePrefab("IconParticle"));
        EngineHost.AddResource("UI/IconParticle 1", EngineHost.CreatePrefab("IconParticle 1"));
    }

    /// <summary>
    /// The fields wired below take buttons by their index in Handlers, so reordering that array
    /// changes which button each field gets. Restore, Store and Video get no field and are found by
    /// name.
    /// </summary>
    static void Popup(string name, string path)
    {
        GameObject prefab = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(IapPopUp));
        IapPopUp popup = prefab.GetComponent<IapPopUp>();
        popup.container = Make(prefab.transform, "container").transform;
        Button[] buttons = new Button[Handlers.Length];
        for (int i = 0; i < Handlers.Length; i++)
        {
            // Three columns 200 px apart keep each button at its own tap point: i = 4
            // (OnClickRestore) sits at (0, 100) and i = 7 (OnClickVideo) at (0, -100).
            buttons[i] = Make(popup.container, Handlers[i], typeof(Image), typeof(Button)).GetComponent<Button>();
            ((RectTransform)buttons[i].transform).anchoredPosition = new Vector2(-200 + 200 * (i % 3), 300 - 200 * (i / 3));
            // The button calls the popup method named by the handler, as inspector wiring would.
            buttons[i].onClick.AddPersistentListener(popup, Handlers[i]);
        }
        popup.btnFullVersion = buttons[0];
        popup.btnAllContent = buttons[1];
        popup.btnAllLevel = buttons[2];
        popup.btnNoAds = buttons[3];
        popup.btnClose = buttons[6];
        EngineHost.AddResource(path, prefab);
    }

    // Opens the store as the home scene's shop button does, and lets it grow in.
    IapPopUp Open(IapPopUp.IapShopType type)
    {
        // The store prefab is always loaded. shopType is set before any frame runs, and the
        // one-second run lets the popup finish growing in so taps land on the buttons' final
        // positions.
        GameObject go = Object.Instantiate(Resources.Load("UI/storePrefab") as GameObject);
        go.transform.SetParent(canvas, false);
        IapPopUp popup = go.GetComponent<IapPopUp>();
        popup.shopType = type;
        EngineHost.RunSeconds(1);
        return popup;
    }

    static Button Btn(IapPopUp popup, string handler)
    {
        // Popup names each button after its handler, so the handler name finds the button.
        return popup.container.Find(handler).GetComponent<Button>();
    }

    ToolIconButton Icon(string id, ToolIconButton.LockType lockType, IapPopUp.IapShopType shop, float x)
    {
        // Icons share y = -400 and differ in x so that taps on one don't hit another. The frame
        // run below lets the icon set up its lock before the test reads it.
        ToolIconButton icon = Make(canvas, "icon_" + id, typeof(Image), typeof(ToolIconButton)).GetComponent<ToolIconButton>();
        icon.id = id;
        icon.lockType = lockType;
        icon.iapShopType = shop;
        icon.iapUnlockSprite = Resources.Load<Sprite>("UI/lock_iap");
        icon.adUnlockSprite = Resources.Load<Sprite>("UI/lock_video");
        icon.transform.localPosition = new Vector3(x, -400, 0);
        EngineHost.RunFrame();
        return icon;
    }

    static bool Locked(ToolIconButton icon)
    {
        // An icon counts as unlocked when it has no child named lockImg.
        return icon.transform.Find("lockImg") != null;
    }

    [Fact]
    public void Job12_StorePopup()
    {
        ToolIconButton decora = Icon("sticker", ToolIconButton.LockType.Iap, IapPopUp.IapShopType.Full_Decora, -200);
        ToolIconButton level = Icon("level2", ToolIconButton.LockType.Iap, IapPopUp.IapShopType.Full_Level, 200);
        IapPopUp popup = Open(IapPopUp.IapShopType.All);
        Button content = Btn(popup, "OnClickGetAllContent");
        // Offline, the tap only raises the connection alert and sends no purchase request.
        PluginManager.netAvailable = false;
        Tap(content);
        Assert.Equal("Please connect to internet and try again!", NativeInternalSdk.Alerts.Last());
        Assert.Empty(NativeStore.PurchaseRequests);

        // Unpaid: the block layer covers the screen through the request and 0.5 s after its end.
        PluginManager.netAvailable = true;
        Tap(content);
        EngineHost.RunFrame();
        Assert.NotNull(GameObject.Find("BlockLayer(Clone)"));
        EngineHost.RunFrame();
        EngineHost.RunSeconds(0.4f);
        // This tap lands while the block layer is still up, so it is blocked and the request count
        // stays at one.
        Tap(content);
        Assert.Single(NativeStore.PurchaseRequests);
        EngineHost.RunSeconds(0.1f);
        Assert.Null(GameObject.Find("BlockLayer(Clone)"));
        // The store begins a new request while the last one's layer waits out its 0.5 s: each
        // layer goes 0.5 s after its own request ends.
        PluginManager.Instance.OnProductRequestBegin("restore");
        EngineHost.RunFrame();
        PluginManager.Instance.OnProductRequestEnd("restore");
        EngineHost.RunSeconds(0.2f);
        PluginManager.Instance.OnProductRequestBegin("restore");
        EngineHost.RunFrame();
        PluginManager.Instance.OnProductRequestEnd("restore");
        // The second request ends 0.2 s after the first. 0.6 s later both layers have gone, each
        // 0.5 s after its own request ended.
        EngineHost.RunSeconds(0.6f);
        Assert.Null(GameObject.Find("BlockLayer(Clone)"));
        Assert.False(UnlockManager.instance.GetUnlockAllContent());
        // The request was not paid, so nothing unlocks: the button stays enabled and the
        // decoration stays locked.
        Assert.True(content.enabled && Locked(decora));

        // Paid: saved, greyed, and the content event takes the decoration locks only.
        NativeStore.MarkPaid(UnlockManager.all_content);
        Tap(content);
        EngineHost.RunSeconds(1);
        Assert.Equal(1, PlayerPrefs.GetInt(UnlockManager.all_content));
        Assert.False(content.enabled);
        Assert.Equal(Color.gray, content.GetComponent<Image>().color);
        Assert.False(Locked(decora));
        // The level icon's shop type is Full_Level, so the content purchase leaves it locked.
        Assert.True(Locked(level));

        NativeStore.MarkOwned(UnlockManager.all_level);
        Tap(Btn(popup, "OnClickRestore"));
        EngineHost.RunSeconds(1);
        Assert.Equal(1, PlayerPrefs.GetInt(UnlockManager.all_level));
        Assert.False(Btn(popup, "OnClickGetAllLevel").enabled || Locked(level));
        // Only the all-level item was owned, so restoring leaves the no-ads button enabled.
        Assert.True(Btn(popup, "OnClickGetNoAds").enabled);

        NativeStore.MarkPaid(UnlockManager.full_version);
        Tap(Btn(popup, "OnClickGetFullVersion"));
        EngineHost.RunSeconds(1);
        Assert.Equal(1, PlayerPrefs.GetInt(UnlockManager.full_version));
        Assert.True(PluginManager.Instance.IsAdRemovedByIAP);
        Assert.False(Btn(popup, "OnClickGetFullVersion").enabled || Btn(popup, "OnClickGetNoAds").enabled);
        Tap(Btn(popup, "OnClickRestore"));
        // With every item owned, restoring shows an alert instead.
        Assert.Equal("You've already purchased all items.", NativeInternalSdk.Alerts.Last());

        // The All shop stayed open; its store button swaps it for the full store.
        Assert.True(popup);
        Tap(Btn(popup, "OnClickStore"));
        EngineHost.RunSeconds(0.6f);
        Assert.False(popup);
        IapPopUp store = canvas.GetComponentInChildren<IapPopUp>();
        Assert.Equal(IapPopUp.IapShopType.All, store.shopType);
        Assert.Equal(canvas, store.transform.parent);
    }

    [Fact]
    public void NarrowShopClosesAfterUnlockAndTellsOwnedBeforeNetwork()
    {
        IapPopUp popup = Open(IapPopUp.IapShopType.Full_Level);
        // A Full_Level shop hides the all-content button.
        Assert.False(Btn(popup, "OnClickGetAllContent").gameObject.activeSelf);
        PluginManager.netAvailable = true;
        NativeStore.MarkPaid(UnlockManager.all_level);
        Tap(Btn(popup, "OnClickGetAllLevel"));
        EngineHost.RunSeconds(1);
        Assert.True(UnlockManager.instance.GetUnlockAllLevel());
        // A narrow shop closes after its unlock succeeds.
        Assert.False(popup);

        popup = Open(IapPopUp.IapShopType.Full_Level);
        PluginManager.netAvailable = false;
        Tap(Btn(popup, "OnClickGetAllLevel"));
        Assert.Equal("You've already purchased this item.", NativeInternalSdk.Alerts.Last());
        // The owned check runs before the network check. The offline tap gets the owned alert and
        // no second purchase request.
        Assert.Single(NativeStore.PurchaseRequests);
    }

    [Fact]
    public void Job13_LockedIconsAndVideoUnlock()
    {
        GameObject target = Make(canvas, "target");
        ToolIconButton icon = Icon("straw_7", ToolIconButton.LockType.Video, IapPopUp.IapShopType.Full_Decora, 0);
        // A tap on an unlocked icon sets the target inactive, which shows whether the click event
        // fired.
        icon.onClickEvent.AddPersistentListener(target, "SetActive", false);
        Assert.True(Locked(icon));
        Tap(icon);
        Assert.NotNull(GameObject.Find("MiniIapPopupstorePrefab(Clone)"));
        Assert.Contains(NativeAds.REWARDED, NativeAds.ShownAds);
        EngineHost.RunSeconds(1);
        Assert.False(Locked(icon));
        // The tap on the locked icon opened the mini popup and played the rewarded ad instead of
        // firing the click event.
        Assert.True(target.activeSelf);
        Assert.True(PlayerPrefs.HasKey("straw_7"));
        // A new icon with the same id reads the saved stamp and starts unlocked.
        Assert.False(Locked(Icon("straw_7", ToolIconButton.LockType.Video, IapPopUp.IapShopType.Full_Decora, 200)));

        // The saved unlock runs out 24 h after its stamp.
        PlayerPrefs.SetInt("straw_7", PlayerPrefs.GetInt("straw_7") - 24 * 60);
        // Moving the stamp back by 24 * 60 puts it past the 24 h limit, so a new icon starts
        // locked.
        Assert.True(Locked(Icon("straw_7", ToolIconButton.LockType.Video, IapPopUp.IapShopType.Full_Decora, -200)));

        Tap(icon);
        // The first icon unlocked earlier, so this tap now fires its click event.
        Assert.False(target.activeSelf);
    }

    [Fact]
    public void Job20_ProgressAndUnlockState()
    {
        UnlockManager unlock = UnlockManager.instance;
        unlock.SetMapLevel(3);
        unlock.SetMapLevel(2);
        // The saved map level only rises: 3 then 2 leaves 3.
        Assert.Equal(3, unlock.GetUnlockMapLevel());
        UnlockManager.currentLv = 3;
        unlock.ResetMapLevel();
        Assert.Equal(1, unlock.GetUnlockMapLevel());
        Assert.Equal(1, UnlockManager.currentLv);

        unlock.SaveMapSceneUnlocked(UnlockManager.Level2);
        Assert.True(unlock.GetMapSceneUnlockStatus(UnlockManager.Level2));
        Assert.False(unlock.GetMapSceneUnlockStatus(UnlockManager.Level3));
        PlayerPrefs.SetInt(UnlockManager.Level2, PlayerPrefs.GetInt(UnlockManager.Level2) - 24 * 60);
        // Scene unlocks expire like icon unlocks once the stamp is moved back by 24 * 60.
        Assert.False(unlock.GetMapSceneUnlockStatus(UnlockManager.Level2));
        unlock.SaveUnlockAllLevel();
        // Unlocking all levels opens scenes that were never unlocked one by one.
        Assert.True(unlock.GetMapSceneUnlockStatus(UnlockManager.Level3));

        Assert.False(unlock.GetRateused());
        unlock.SaveRateused();
        Assert.True(unlock.GetRateused());
        GameManager.Instance.currentFlavor = "kiwi";
        GameManager.Instance.setWillUnlockFlavor();
        Assert.False(GameManager.Instance.isFlavorMade("kiwi"));
        GameManager.Instance.saveFlavorMade();
        Assert.True(GameManager.Instance.isFlavorMade("kiwi"));
        // Saving the made flavor records it and clears the pending flavor to an empty string.
        Assert.Equal("", GameManager.Instance.getWillUnlockFlavor());
    }
}
