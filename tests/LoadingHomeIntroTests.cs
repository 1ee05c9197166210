using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 5: loading, home, phone call, car intro and choosing a cup.</summary>
public class LoadingHomeIntroTests : TestScene
{
    /// <summary>
    /// The order must match AssertIds, which reads full_version, all_content, all_level, no_ads and
    /// then downloadLink; "link" is the key that pairs with downloadLink.
    /// </summary>
    static readonly string[] Keys = { "full_version", "all_content", "all_level", "no_ads", "link" };

    /// <summary>A loading scene whose inspector ids are " ios_no_ads\t" and so on.</summary>
    static LoadingScene Loading()
    {
        LoadingScene s = new GameObject("LoadingScene").AddComponent<LoadingScene>();
        s.shakeIts = new[] { new GameObject("shake").transform };
        s.kidsfoods = new[] { new GameObject("food0").transform, new GameObject("food1").transform };
        // Fills all fifteen public string fields, such as ios_full_version or amazon_link, by
        // reflection; if a field is renamed on LoadingScene, GetField returns null and the test
        // fails with a NullReferenceException.
        foreach (string p in new[] { "ios", "gp", "amazon" })
        {
            foreach (string k in Keys)
            {
                // The value is padded with a leading space and a trailing tab, so a passing
                // AssertIds shows the scene trims its ids: " gp_no_ads\t" must arrive as
                // "gp_no_ads".
                typeof(LoadingScene).GetField(p + "_" + k).SetValue(s, " " + p + "_" + k + "\t");
            }
        }
        return s;
    }

    static void AssertIds(string p)
    {
        // For p = "amazon", the expected array is amazon_full_version, amazon_all_content,
        // amazon_all_level, amazon_no_ads, amazon_link, compared in order with the five
        // UnlockManager statics.
        Assert.Equal(System.Array.ConvertAll(Keys, k => p + "_" + k), new[] { UnlockManager.full_version,
            UnlockManager.all_content, UnlockManager.all_level, UnlockManager.no_ads, UnlockManager.downloadLink });
    }

    [Fact]
    public void LoadingScene_TakesIosIdsAndOpensHomeFiveSecondsAfterNetworkAnswer()
    {
        // The platform is set before the scene object exists and before its first frame runs,
        // which is when the ids are expected to be chosen.
        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        LoadingScene s = Loading();
        EngineHost.RunFrame();
        AssertIds("ios");
        Assert.False(s.shakeIts[0].gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => EngineHost.Logs.Exists(l => l.StartsWith("OnNetworkIsReady")), 1));
        EngineHost.RunSeconds(0.3f);
        // Within 0.3 s of the network log, the second food item is expected to have risen above
        // 0.05.
        Assert.True(s.kidsfoods[1].position.y > 0.05f);
        // The network log plus 4.9 s still shows no scene, and 5.1 s shows HomeScene, which
        // brackets the five-second delay.
        EngineHost.RunSeconds(4.6f);
        Assert.Equal("", EngineHost.ActiveScene);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("HomeScene", EngineHost.ActiveScene);
    }

    [Fact]
    public void LoadingScene_OnAndroidCode32TakesGooglePlayIdsAndOtherCodesAmazonIds()
    {
        EngineHost.Platform = RuntimePlatform.Android;
        Loading();
        EngineHost.RunFrame();
        AssertIds("gp");
        // The first pass runs with the default platform code, which the test's name gives as 32;
        // code 7 must then overwrite the same static ids with the Amazon ones.
        AndroidHelper.PlatformCode = 7;
        Loading();
        EngineHost.RunFrame();
        AssertIds("amazon");
    }

    [Fact]
    public void HomeScene_ShopRatePrivacyEscapeQuitAndPlay()
    {
        // Reset because statics outlive a test, and a dialog flag left set would stop Escape from
        // opening one.
        DialogManager.isDialogShow = false;
        // Only one of the three taps below is expected to open this link, since OpenedUrls must
        // hold it exactly once.
        UnlockManager.downloadLink = "https://example.com/app";
        EngineHost.AddResource("UI/storePrefab", EngineHost.CreatePrefab("storePrefab"));
        EngineHost.AddResource("UI/reteusPrefab", EngineHost.CreatePrefab("reteusPrefab"));
        // The dialog prefab gets a bg child holding a yes button wired to the DialogManager's
        // yesClick, so "bg/yes" finds it later.
        GameObject dlg = EngineHost.CreatePrefab("DailogPrefab", typeof(RectTransform), typeof(DialogManager));
        DialogManager dm = dlg.GetComponent<DialogManager>();
        dm.bg = Make(dlg.transform, "bg", typeof(Image)).transform;
        Btn(dm.bg, "yes", new Vector2(0, -100), dm, "yesClick");
        EngineHost.AddResource("UI/DailogPrefab", dlg);

        HomeScene home = new GameObject("HomeScene").AddComponent<HomeScene>();
        home.car = new GameObject("car").transform;
        home.logo = new GameObject("logo").transform;
        home.btn_play = Btn(canvas, "btn_play", new Vector2(0, -300), home, "playClick").transform;
        home.btn_shop = Btn(canvas, "btn_shop", new Vector2(-200, -300), home, "shopClick").transform;
        Transform privacy = Btn(canvas, "btn_privacy", new Vector2(200, -300), home, "privacyClick").transform;
        Transform rate = Btn(canvas, "btn_rate", new Vector2(200, 300), home, "retausClicl").transform;
        EngineHost.RunFrame();
        // The play button is hidden on the first frame; after 3 s the logo shows and the play
        // button's scale is back to one.
        Assert.False(home.btn_play.gameObject.activeSelf);
        EngineHost.RunSeconds(3);
        Assert.True(home.logo.gameObject.activeSelf && home.btn_play.localScale == Vector3.one);

        Tap(home.btn_shop);
        Tap(rate);
        Tap(privacy);
        // The shop and rate taps must instantiate their prefabs directly under the canvas.
        Assert.Same(canvas, GameObject.Find("storePrefab(Clone)").transform.parent);
        Assert.Same(canvas, GameObject.Find("reteusPrefab(Clone)").transform.parent);
        Assert.Equal(new[] { "https://example.com/app" }, EngineHost.OpenedUrls);

        // A second Escape while the dialog opens makes no second dialog.
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFrame();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.RunFrame();
        DialogManager[] dialogs = canvas.GetComponentsInChildren<DialogManager>();
        Assert.Single(dialogs);
        // The dialog is given 1 s to open before its yes button is tapped; after another second
        // quit is requested and no DialogManager is left under the canvas.
        EngineHost.RunSeconds(1);
        Tap(dialogs[0].transform.Find("bg/yes"));
        EngineHost.RunSeconds(1);
        Assert.True(EngineHost.QuitRequested);
        Assert.Empty(canvas.GetComponentsInChildren<DialogManager>());

        Tap(home.btn_play);
        // The play tap opens PhonePage within 0.6 s.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal("PhonePage", EngineHost.ActiveScene);
    }

    TransitionLayer Call()
    {
        TransitionLayer t = new GameObject("TransitionLayer").AddComponent<TransitionLayer>();
        // Every public Transform field of TransitionLayer gets a fresh canvas child named after
        // the field, so a new Transform field is filled without changing this helper.
        foreach (FieldInfo f in typeof(TransitionLayer).GetFields())
        {
            if (f.FieldType == typeof(Transform))
            {
                f.SetValue(t, Make(canvas, f.Name).transform);
            }
        }
        // Image makes the call object a graphic the pointer can hit, and Button makes the tap a
        // click.
        t.call.gameObject.AddComponent<Image>();
        t.call.gameObject.AddComponent<Button>();
        // The two dialog texts are Text fields, not Transforms, so they are made here under
        // slushyDialog and rigthDialog.
        t.slushyText = Make(t.slushyDialog, "text", typeof(Text)).GetComponent<Text>();
        t.rightText = Make(t.rigthDialog, "text", typeof(Text)).GetComponent<Text>();
        t.btn_skip = Btn(canvas, "btn_skip", new Vector2(250, 400), t, "skipClick").gameObject;
        t.btn_skip.SetActive(false);
        return t;
    }

    [Fact]
    public void TransitionLayer_TapAnswersAndTheFiveLinesLeadToCarScene()
    {
        TransitionLayer t = Call();
        // The tap comes while the phone still slides in.
        EngineHost.RunSeconds(0.2f);
        Assert.False(t.btn_skip.activeSelf);
        Vector3 callAt = t.call.position;
        // The tap lands 0.2 s in, while the skip button is still hidden, and must show endCall at
        // once.
        Tap(t.call);
        Assert.True(t.endCall.gameObject.activeSelf);
        string[] lines =
        {
            "Pepi's Slushy Express. How can I help you?",
            "Hi ! I`d like to order a slushy",
            "No problem. Can I have your name and address please?",
            "Oh,sure. This is Angle Smith. My address is number two Front Street",
            "Okay. We'll be here just in a few minutes. Thanks for calling. Goodbye!"
        };
        Text[] texts = { t.slushyText, t.rightText };
        string[] last = { "", "" };
        List<string> typed = new List<string>();
        bool[] partial = { false, false };
        // Called each step until CarScene opens; it also checks that the call object stays where
        // it was tapped throughout.
        Assert.True(EngineHost.RunUntil(() =>
        {
            for (int i = 0; i < 2; i++)
            {
                string s = texts[i].text;
                bool full = System.Array.IndexOf(lines, s) >= 0;
                // Sets partial for a box once it holds text that is not yet a whole line, as it
                // does while the line is being typed.
                partial[i] |= s.Length > 0 && !full;
                // Records a whole line only when it first appears in a box, so lines that stay
                // shown over several steps are recorded once.
                if (s != last[i] && full)
                {
                    typed.Add(s);
                }
                last[i] = s;
            }
            Assert.Equal(callAt, t.call.position);
            return EngineHost.ActiveScene == "CarScene";
        }));
        // The extra 10 s checks that nothing loads after CarScene; typed matching lines means all
        // five lines appear once each, in order, across both boxes.
        EngineHost.RunSeconds(10);
        Assert.Equal(new[] { true, true }, partial);
        Assert.Equal(lines, typed);
        Assert.Equal(new[] { "CarScene" }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void TransitionLayer_AnswersByItselfAfterFourSecondsAndSkipOpensChooseCup()
    {
        // A saved btn_skip of 1 marks a return visit, which lets the skip button be used.
        PlayerPrefs.SetInt("btn_skip", 1);
        TransitionLayer t = Call();
        // 5.4 s after the scene starts the call is not yet answered, and at 5.6 s it is.
        EngineHost.RunSeconds(1.5f + 3.9f);
        Assert.False(t.endCall.gameObject.activeSelf);
        EngineHost.RunSeconds(0.2f);
        Assert.True(t.endCall.gameObject.activeSelf);
        Tap(t.btn_skip.transform);
        Assert.Equal(new[] { "ChooseCup" }, EngineHost.LoadedScenes);
    }

    CarScene Car()
    {
        CarScene s = new GameObject("CarScene").AddComponent<CarScene>();
        s.rootContainer = new GameObject("root").transform;
        s.car = Make(s.rootContainer, "car").transform;
        s.wheel0 = Make(s.car, "wheel0").transform;
        s.wheel1 = Make(s.car, "wheel1").transform;
        s.btn_skip = Btn(canvas, "btn_skip", new Vector2(250, 400), s, "skipClick").gameObject;
        s.btn_skip.SetActive(false);
        return s;
    }

    [Fact]
    public void CarScene_DriveInOpensChooseCupAndSkipShowsNextVisit()
    {
        // The camera, event system and canvas stay for the next visit.
        foreach (Component c in new Component[] { camera, eventSystem, canvas })
        {
            Object.DontDestroyOnLoad(c.gameObject);
        }
        CarScene s = Car();
        // Up to 7.9 s the skip button stays hidden and btn_skip stays 0; by 8.1 s ChooseCup is
        // open and btn_skip is saved as 1.
        EngineHost.RunSeconds(7.9f);
        Assert.False(s.btn_skip.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("btn_skip"));
        Assert.Equal("", EngineHost.ActiveScene);
        EngineHost.RunSeconds(0.2f);
        Assert.Equal("ChooseCup", EngineHost.ActiveScene);
        Assert.Equal(1, PlayerPrefs.GetInt("btn_skip"));

        // On the second visit the saved pref shows skip on the first frame, and tapping it loads
        // ChooseCup again.
        s = Car();
        EngineHost.RunFrame();
        Assert.True(s.btn_skip.activeSelf);
        Tap(s.btn_skip.transform);
        Assert.Equal(new[] { "ChooseCup", "ChooseCup" }, EngineHost.LoadedScenes);
    }

    [Fact]
    public void ChooseCup_PickingCupThreeShowsItAndNextOpensChooseFlavor()
    {
        // Starting from cup 0 shows that the tap rewrites the index in the path rather than
        // leaving it alone.
        GameManager.Instance.cupPath = "decorative pattern/0";
        ChooseCup s = new GameObject("ChooseCup").AddComponent<ChooseCup>();
        s.finger = Make(canvas, "finger", typeof(Image)).transform;
        // The finger image is marked as no raycast target, so taps meant for the cups are not
        // taken by it.
        s.finger.GetComponent<Image>().raycastTarget = false;
        GameObject view = Make(canvas, "chooseCupView", typeof(ScrollRect));
        RectTransform content = (RectTransform)Make(view.transform, "content").transform;
        view.GetComponent<ScrollRect>().content = content;
        for (int i = 0; i < 4; i++)
        {
            // The four cups sit at x = -180, -60, 60 and 180, and each passes its index i to
            // chooseCUp.
            Btn(content, "cup" + i, new Vector2(i * 120 - 180, 300), s, "chooseCUp", i);
        }
        GameObject cup = new GameObject("cup", typeof(SpriteRenderer));
        SpriteRenderer cupImage = Make(cup.transform, "cupImage", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        Transform next = Btn(canvas, "btn_next", new Vector2(200, -350), s, "nextbtnClick").transform;

        // 1.6 s pass before the tap, and the cup object is then expected to be active and showing
        // the sprite loaded from "decorative pattern/3".
        EngineHost.RunSeconds(1.6f);
        Tap(content.Find("cup3"));
        Assert.Equal("decorative pattern/3", GameManager.Instance.cupPath);
        Assert.True(cup.activeSelf);
        Assert.Same(Resources.Load<Sprite>("decorative pattern/3"), cupImage.sprite);
        EngineHost.RunSeconds(1);
        Tap(next);
        Assert.Equal("ChooseFlavor", EngineHost.ActiveScene);
    }
}
