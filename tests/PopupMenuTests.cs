/*
 * Drives the shared popups and menu widgets through the test host: the rate popup, the yes/no
 * dialog, the slide-out menu, the more-games button, the store panel and the touch-scale effect.
 * Popup builds a prefab holding the script, its "bg" and one button per click method. Open
 * instantiates that prefab on the canvas, and TapButton taps a button by the name of the method it
 * calls. Several tests tap during the opening animation and again after it, checking that early
 * input is ignored and that only the first closing click counts. Native stubs record requests,
 * alerts and dismissals for the asserts.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 14 to 19: rate popup, dialog, slide-out menu, more-games button, store panel, touch scale.</summary>
public class PopupMenuTests : TestScene
{
    // A popup prefab: script on the root, "bg" under it, and one button per click method, wired
    // as the inspector does; the first at bg's centre, the next 150 px to the right.
    static GameObject Popup<T>(string name, Action<T, Transform> setBg, params string[] clicks) where T : Component
    {
        // The prefab root carries a RectTransform and the script under test.
        GameObject prefab = EngineHost.CreatePrefab(name, typeof(RectTransform), typeof(T));
        T script = prefab.GetComponent<T>();
        Transform bg = Make(prefab.transform, "bg").transform;
        setBg(script, bg);
        for (int i = 0; i < clicks.Length; i++)
        {
            // Each button is named after the method it calls, and that name is what TapButton
            // looks up.
            Btn(bg, clicks[i], new Vector2(150 * i, 0)).onClick.AddPersistentListener(script, clicks[i]);
        }
        return prefab;
    }

    T Open<T>(GameObject prefab) where T : Component
    {
        // SetParent with worldPositionStays false keeps the local positions, so the buttons keep
        // their offsets from bg.
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        go.transform.SetParent(canvas, false);
        return go.GetComponent<T>();
    }

    static void TapButton(Component popup, string name)
    {
        // The path "bg/" + name finds the button that calls the method of that name.
        Tap(popup.transform.Find("bg/" + name));
    }

    [Fact]
    public void Job14_RatePopupRatesOrClosesOnceAfterOpening()
    {
        GameObject prefab = Popup<RetausManager>("reteusPrefab", (r, bg) => r.bg = bg, "yesClick", "closeClick");
        int ends = 0;
        RetausManager rate = Open<RetausManager>(prefab);
        // showEnd counts how many times the popup reports that it has closed.
        rate.showEnd = () => ends++;
        EngineHost.RunSeconds(0.3f);
        // Taps during the first 0.3 s of opening must do nothing.
        TapButton(rate, "yesClick");
        TapButton(rate, "closeClick");
        EngineHost.RunSeconds(0.75f);
        Assert.Equal(0, ends);
        // The close tap starts the closing. The yes tap right after it is ignored, so no rate
        // request is sent and the preference stays 0.
        TapButton(rate, "closeClick");
        TapButton(rate, "yesClick");
        Assert.Equal(0, ends);
        EngineHost.RunSeconds(0.8f);
        Assert.True(rate == null);
        // 0.8 s after closing starts, the popup is destroyed and showEnd has run once.
        Assert.Equal(1, ends);
        Assert.Equal(0, NativeInternalSdk.RateUsRequests);
        Assert.Equal(0, PlayerPrefs.GetInt("isGotoRetaus"));

        rate = Open<RetausManager>(prefab);
        rate.showEnd = () => ends++;
        EngineHost.RunSeconds(0.8f);
        TapButton(rate, "yesClick");
        // A second yes during closing adds nothing, so exactly one rate request is made.
        TapButton(rate, "yesClick");
        Assert.Equal(1, NativeInternalSdk.RateUsRequests);
        Assert.Equal(1, PlayerPrefs.GetInt("isGotoRetaus"));
        EngineHost.RunSeconds(0.8f);
        Assert.True(rate == null);
        Assert.Equal(2, ends);
    }

    [Fact]
    public void Job15_DialogRunsOneActionOnceAfterOpening()
    {
        // The flag is static and survives between tests, so it is cleared before the dialog opens.
        DialogManager.isDialogShow = false;
        GameObject prefab = Popup<DialogManager>("DailogPrefab", (d, bg) => d.bg = bg, "yesClick", "closeClick");
        int yes = 0, no = 0;
        Func<DialogManager> open = () =>
        {
            DialogManager d = Open<DialogManager>(prefab);
            d.yesAction = () => yes++;
            d.noAction = () => no++;
            return d;
        };
        DialogManager dialog = open();
        EngineHost.RunSeconds(0.3f);
        // Escape and the button taps during opening are all ignored, so no action runs.
        EngineHost.PressKey(KeyCode.Escape);
        TapButton(dialog, "yesClick");
        TapButton(dialog, "closeClick");
        EngineHost.RunSeconds(0.75f);
        Assert.True(DialogManager.isDialogShow);
        Assert.Equal(0, yes + no);
        TapButton(dialog, "yesClick");
        // Yes wins over the Escape that follows it: only the yes action runs, and the flag is
        // cleared once the dialog is gone.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.8f);
        Assert.True(dialog == null);
        Assert.False(DialogManager.isDialogShow);
        Assert.Equal(1, yes);
        Assert.Equal(0, no);

        dialog = open();
        EngineHost.RunSeconds(0.8f);
        // Escape on an open dialog counts as no.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunSeconds(0.8f);
        Assert.True(dialog == null);
        Assert.Equal(1, no);
        dialog = open();
        EngineHost.RunSeconds(0.8f);
        // Close followed by yes runs only the no action.
        TapButton(dialog, "closeClick");
        TapButton(dialog, "yesClick");
        EngineHost.RunSeconds(0.8f);
        Assert.Equal(1, yes);
        Assert.Equal(2, no);
    }

    // The menu button, then reset, home, rate and store in a column below it, on the canvas.
    MainBtnManager Menu(bool showReset)
    {
        // Placeholder prefabs are registered under the paths the menu loads when the rate and
        // store buttons are tapped.
        EngineHost.AddResource("UI/reteusPrefab", EngineHost.CreatePrefab("reteusPrefab", typeof(RectTransform)));
        EngineHost.AddResource("UI/storePrefab", EngineHost.CreatePrefab("storePrefab", typeof(RectTransform)));
        MainBtnManager m = Make(canvas, "menu", typeof(MainBtnManager)).GetComponent<MainBtnManager>();
        m.isShowReset = showReset;
        m.btn_pane = Make(m.transform, "pane").transform;
        // The menu button sits at y 400, with the other buttons 100 px apart below it, so the
        // reset slot is y 300.
        m.btn_menu = Btn(m.transform, "menu", new Vector2(-250, 400));
        m.btn_reset = Btn(m.transform, "reset", new Vector2(-250, 300));
        m.btn_home = Btn(m.transform, "home", new Vector2(-250, 200));
        m.btn_rateUs = Btn(m.transform, "rate", new Vector2(-250, 100));
        m.btn_store = Btn(m.transform, "store", new Vector2(-250, 0));
        return m;
    }

    [Fact]
    public void Job16_SlideOutMenuOpensPopupsAndReset()
    {
        MainBtnManager m = Menu(true);
        EngineHost.RunSeconds(0.28f);
        // A tap 0.28 s in leaves the pane hidden. The pane shows only after a second tap 0.2 s
        // later, followed by 0.5 s.
        Tap(m.btn_menu);
        Assert.False(m.btn_pane.gameObject.activeSelf);
        EngineHost.RunSeconds(0.2f);
        Tap(m.btn_menu);
        EngineHost.RunSeconds(0.5f);
        Assert.True(m.btn_pane.gameObject.activeSelf);
        Tap(m.btn_rateUs);
        Tap(m.btn_store);
        // Both popups are instantiated under the menu's own transform.
        Assert.NotNull(m.transform.Find("reteusPrefab(Clone)"));
        Assert.NotNull(m.transform.Find("storePrefab(Clone)"));
        Tap(m.btn_reset);
        Assert.Equal("DecorationLayer", EngineHost.ActiveScene);
    }

    [Fact]
    public void MenuItemsActOnlyWhileOpenAndHomeTakesResetSlotWithoutReset()
    {
        GameObject cup = new GameObject("cup");
        // Saves a cup flavour so the test can check that going home destroys it and clears the
        // saved root.
        GameManager.Instance.saveCupFlavor(cup);
        MainBtnManager m = Menu(false);
        // Records the reset slot's position before any animation moves the buttons.
        Vector3 slot0 = m.btn_reset.transform.position;
        EngineHost.RunSeconds(0.5f);
        Tap(m.btn_menu);
        EngineHost.RunSeconds(0.5f);
        // When the menu is built without reset, the reset button stays hidden even with the menu
        // open.
        Assert.False(m.btn_reset.gameObject.activeSelf);
        Tap(m.btn_menu);
        // Tapping menu again closes it, and the home tap right after is ignored: pane and home end
        // up hidden and no scene loads.
        Tap(m.btn_home);
        EngineHost.RunSeconds(0.5f);
        Assert.False(m.btn_pane.gameObject.activeSelf);
        Assert.False(m.btn_home.gameObject.activeSelf);
        Assert.Equal(string.Empty, EngineHost.ActiveScene);
        Tap(m.btn_menu);
        EngineHost.RunSeconds(0.5f);
        // Tapping the reset slot now hits the home button, which loads HomeScene and destroys the
        // saved cup.
        Tap(slot0);
        Assert.Equal("HomeScene", EngineHost.ActiveScene);
        Assert.True(cup == null);
        Assert.Null(GameManager.Instance.getCupFlavorRoot());
    }

    SmallClick MoreGamesButton()
    {
        // Writes a 24x12 icon and points the more-games stub at it, so the loaded texture can be
        // recognised by its width.
        string icon = Path.Combine(Application.persistentDataPath, "small.png");
        File.WriteAllBytes(icon, new Texture2D(24, 12).EncodeToPNG());
        NativeMoreGame.SmallButtonImagePath = icon;
        SmallClick more = Make(canvas, "more", typeof(RawImage), typeof(SmallClick)).GetComponent<SmallClick>();
        // Three frames give the button time to load the icon.
        EngineHost.RunFrames(3);
        return more;
    }

    [Fact]
    public void Job17_MoreGamesButtonShowsIconAndView()
    {
        // On Android the icon shows. A tap records one show request with the argument 2, and the
        // appear and disappear events each fire one frame later.
        EngineHost.Platform = RuntimePlatform.Android;
        SmallClick more = MoreGamesButton();
        int appeared = 0, gone = 0;
        more.moreGameDidAppear.AddListener(() => appeared++);
        more.moreGameDidDisappear.AddListener(() => gone++);
        RawImage image = more.GetComponent<RawImage>();
        Assert.True(image.enabled);
        Assert.Equal(24, image.texture.width);
        Tap(more);
        Assert.Equal(new[] { 2 }, NativeMoreGame.ShowRequests);
        EngineHost.RunFrame();
        Assert.True(more.isMoreGameShowing);
        Assert.Equal(1, appeared);
        NativeMoreGame.Dismiss();
        EngineHost.RunFrame();
        Assert.False(more.isMoreGameShowing);
        Assert.Equal(1, gone);
    }

    [Fact]
    public void MoreGamesButtonStaysHiddenOnDesktop()
    {
        // Without setting the platform, the button stays hidden and gets no texture, and a tap
        // sends no request.
        SmallClick more = MoreGamesButton();
        Tap(more);
        Assert.False(more.GetComponent<RawImage>().enabled);
        Assert.Null(more.GetComponent<RawImage>().texture);
        Assert.Empty(NativeMoreGame.ShowRequests);
    }

    [Fact]
    public void Job18_StorePanelGrowsInAndCloseRemovesIt()
    {
        GameObject prefab = Popup<StoreManager>("storePrefab", (s, bg) => s.bg = bg, "closeClick");
        StoreManager store = Open<StoreManager>(prefab);
        EngineHost.RunSeconds(0.2f);
        // The store panel grows in: its scale is partway at 0.2 s and reaches 1 by 0.8 s.
        Assert.InRange(store.bg.localScale.x, 0.1f, 0.99f);
        EngineHost.RunSeconds(0.6f);
        Assert.Equal(1f, store.bg.localScale.x, 3);
        TapButton(store, "closeClick");
        EngineHost.RunSeconds(0.55f);
        // 0.55 s after close its scale is between 0.01 and 0.9. 0.2 s later the panel has been
        // destroyed.
        Assert.InRange(store.bg.localScale.x, 0.01f, 0.9f);
        EngineHost.RunSeconds(0.2f);
        Assert.True(store == null);
    }

    [Fact]
    public void Job19_TouchScaleWobblesOnlyAnEnabledButton()
    {
        Button btn = Btn(canvas, "btn", Vector2.zero);
        UITouchScale touch = btn.gameObject.AddComponent<UITouchScale>();
        int downs = 0;
        // onTouchDown counts presses that reach the effect.
        touch.onTouchDown.AddListener(() => downs++);
        EngineHost.RunFrame();
        Press(btn.transform.position);
        EngineHost.RunSeconds(0.15f);
        Assert.Equal(1, downs);
        // 0.15 s after the press, the scale has grown to between 1.05 and about 1.07. After
        // release it settles back to 1.
        Assert.InRange(btn.transform.localScale.x, 1.05f, 1.0701f);
        Release(btn.transform.position);
        EngineHost.RunSeconds(0.4f);
        Assert.Equal(1f, btn.transform.localScale.x, 3);

        // A non-interactable button and a disabled Button component both leave the press count at
        // one and the scale at 1.
        btn.interactable = false;
        Tap(btn);
        btn.interactable = true;
        btn.enabled = false;
        Tap(btn);
        EngineHost.RunSeconds(0.1f);
        Assert.Equal(1, downs);
        Assert.Equal(1f, btn.transform.localScale.x, 3);
    }

    [Fact]
    public void MirroredButtonSquashesTheSameWay()
    {
        Button btn = Btn(canvas, "btn", Vector2.zero);
        btn.transform.localScale = new Vector3(-1, 1, 1);
        UITouchScale touch = btn.gameObject.AddComponent<UITouchScale>();
        // With onlyScale off and a mirrored baseScale, the squash keeps the sign. x grows in size
        // to between -1.05 and about -1.07 while y shrinks to between about 0.93 and 0.95.
        touch.onlyScale = false;
        touch.baseScale = new Vector3(-1, 1, 1);
        EngineHost.RunFrame();
        Press(btn.transform.position);
        EngineHost.RunSeconds(0.07f);
        Assert.InRange(btn.transform.localScale.x, -1.0701f, -1.05f);
        Assert.InRange(btn.transform.localScale.y, 0.9299f, 0.95f);
    }
}
