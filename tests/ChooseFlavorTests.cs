using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 6: the flavour machines' list, the unlock pour of a flavour just blended, pouring made
/// flavours into the cup in layers, and the full cup handed to DecorationLayer.
/// </summary>
public class ChooseFlavorTests : TestScene
{
    // The add button of the machine in the middle of the list.
    static readonly Vector3 AddBtn = new Vector3(0, -2, 0);

    string dir;
    GameObject root;
    RectTransform content;
    Animator animator;
    AnimationCotroll clip;

    public ChooseFlavorTests()
    {
        dir = Path.Combine(Path.GetTempPath(), "choose-flavor-" + System.Guid.NewGuid());
        Directory.CreateDirectory(dir);
        EngineHost.PersistentDataPath = dir;
        EngineHost.AddResource("inCupPrefab", EngineHost.CreatePrefab("inCupPrefab", typeof(SpriteRenderer)));
    }

    // The cup's 2D layer: AddFlavor with the cup (its image first) and the pour stream.
    static GameObject Container()
    {
        GameObject r = new GameObject("rootContainer", typeof(AddFlavor), typeof(Native2DLayerScaler));
        AddFlavor add = r.GetComponent<AddFlavor>();
        add.cup = Make(r.transform, "cup");
        add.cup.transform.position = new Vector3(0, -2, 0);
        Make(add.cup.transform, "cupImage", typeof(SpriteRenderer));
        add.cupFallAniation = Make(r.transform, "cupFall", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        return r;
    }

    // Sprites of the layers poured into the cup, bottom first.
    static string Layers(GameObject container)
    {
        string s = "";
        foreach (SpriteRenderer r in container.GetComponent<AddFlavor>().cup.GetComponentsInChildren<SpriteRenderer>())
        {
            s += r.name == "cupImage" ? "" : r.sprite.name + " ";
        }
        return s.Trim();
    }

    // The scene: a list of 12 machines, each as wide as the view, the cup, the blend cup and the
    // decorated cup's view.
    void Scene()
    {
        GameObject view = Make(canvas, "chooseFlavorView", typeof(ScrollRect), typeof(ScollViewChange));
        ((RectTransform)view.transform).sizeDelta = new Vector2(640, 600);
        view.GetComponent<ScollViewChange>().itemSize = 640;
        content = (RectTransform)Make(view.transform, "content").transform;
        content.anchorMin = content.anchorMax = content.pivot = new Vector2(0, 0.5f);
        content.sizeDelta = new Vector2(640 * 12, 600);
        content.anchoredPosition = Vector2.zero;
        view.GetComponent<ScrollRect>().content = content;
        for (int i = 0; i < 12; i++)
        {
            RectTransform item = (RectTransform)Make(content, GameManager.Instance.flavorNames[i], typeof(Image), typeof(FlavorItem), typeof(ToolIconButton)).transform;
            item.anchorMin = item.anchorMax = new Vector2(0, 0.5f);
            item.sizeDelta = new Vector2(640, 600);
            item.anchoredPosition = new Vector2(320 + 640 * i, 0);
            FlavorItem f = item.GetComponent<FlavorItem>();
            f.Machichs = new Button[0];
            f.FlavorInMachie = Make(item, "flavor", typeof(Image)).GetComponent<Image>();
            f.FlavorInMachie.gameObject.SetActive(false);
            Make(item, "machine_lid");
            f.addBtn = Make(item, "add", typeof(TouchEvent), typeof(Button), typeof(Image)).GetComponent<Button>();
            f.addBtn.transform.localPosition = new Vector3(0, -200, 0);
        }
        GameObject deco = Make(canvas, "cupDecoration");
        Make(deco.transform, "cupDecorationImage", typeof(Image));
        Make(deco.transform, "cupFlavorDecoration", typeof(RawImage));
        new GameObject("CameraIncup", typeof(Camera));
        Make(canvas, "blendCup");
        Make(canvas, "flavorInBlendCup", typeof(Image));
        Make(canvas, "fallCup", typeof(Image));
        Make(canvas, "startParticle", typeof(Particle2DUGUI));
        Make(canvas, "startParticle2", typeof(Particle2DUGUI));
        GameObject gm = new GameObject("GameManager", typeof(ChooseFlavor), typeof(Animator), typeof(AnimationCotroll));
        ChooseFlavor cf = gm.GetComponent<ChooseFlavor>();
        animator = cf._animtionControll = gm.GetComponent<Animator>();
        clip = gm.GetComponent<AnimationCotroll>();
        cf.rootContainer = root = Container();
        cf._canvas = canvas.gameObject.AddComponent<CanvasScaler>();
    }

    static void Pour(float seconds)
    {
        Press(AddBtn);
        EngineHost.RunSeconds(seconds);
        Release(AddBtn);
    }

    [Fact]
    public void ChooseFlavor_PoursBlendedFlavourThenFillsCupInLayersAndOpensDecorationLayer()
    {
        // Back from blending carambola, with banana made before and the cup kept.
        PlayerPrefs.SetInt("banana", 1);
        GameManager.Instance.currentFlavor = "carambola";
        GameManager.Instance.setWillUnlockFlavor();
        GameObject kept = Container();
        GameManager.Instance.saveCupFlavor(kept);
        Scene();
        EngineHost.RunFrame();
        Assert.Equal(-640, content.anchoredPosition.x, 3);
        Assert.Equal("pourTomachie", animator.Triggers[0]);
        Assert.False(eventSystem.enabled);
        EngineHost.RunSeconds(1);
        // The pour clip's event, then its moveBack clip's end.
        clip.pourStart();
        Assert.True(EngineHost.RunUntil(() => animator.Triggers.Contains("moveBack"), 10));
        Assert.Equal(1, PlayerPrefs.GetInt("carambola"));
        Assert.Equal("", GameManager.Instance.getWillUnlockFlavor());
        Assert.Null(GameObject.Find("blendCup"));
        Assert.Equal("carambola0", GameObject.Find("carambola").GetComponent<FlavorItem>().FlavorInMachie.sprite.name);
        Assert.Equal(1, GameObject.Find("startParticle").GetComponent<Particle2DUGUI>().playCount);
        clip.moveBackEnd();
        EngineHost.RunSeconds(1);
        Assert.True(eventSystem.enabled);
        Assert.True(root == null); // the scene's own container gave way to the kept cup

        // The new flavour pours into the kept cup; pouring it again keeps its layer.
        Pour(1);
        Pour(1);
        Assert.Equal("carambola_down", Layers(kept));
        Drag(new Vector3(-2, 1, 0), new Vector3(2, 1, 0));
        Assert.True(EngineHost.RunUntil(() => content.anchoredPosition.x == 0, 5));
        Press(AddBtn);
        Assert.Equal("carambola_down banana_down", Layers(kept));
        Material banana = kept.GetComponent<AddFlavor>().cup.transform.GetChild(2).GetComponent<SpriteRenderer>().material;
        Assert.Equal(0.1f, banana.GetFloat("_bottomHeigth"), 2);

        // 20 s of pouring in all fill the cup.
        string png = Path.Combine(dir, "slusy.png");
        EngineHost.RunSeconds(17.5f);
        Assert.False(File.Exists(png));
        Assert.True(EngineHost.RunUntil(() => File.Exists(png), 1));
        Texture shot = GameObject.Find("cupFlavorDecoration").GetComponent<RawImage>().texture;
        Assert.Equal(298, shot.width);
        Assert.Equal(441, shot.height);
        Assert.Same(Resources.Load<Sprite>(GameManager.Instance.cupPath), GameObject.Find("cupDecorationImage").GetComponent<Image>().sprite);
        Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "DecorationLayer", 4));
        Assert.True(kept == null && GameManager.Instance.getCupFlavorRoot() == null);
    }

    [Fact]
    public void UnmadeFlavourOpensMakeIceKeepingTheCup()
    {
        GameManager.Instance.currentFlavor = "mint";
        Scene();
        EngineHost.RunFrame();
        Assert.False(eventSystem.enabled);
        EngineHost.RunSeconds(2.4f);
        Assert.True(eventSystem.enabled);

        // Banana is not made: its add button takes no touch and the machine opens MakeIce.
        Tap(AddBtn);
        Assert.True(EngineHost.RunUntil(() => EngineHost.ActiveScene == "MakeIce", 2));
        Assert.Equal("", Layers(root));
        Assert.Equal("banana", GameManager.Instance.currentFlavor);
        Assert.True(root != null && !root.activeSelf);
        Assert.Same(root, GameManager.Instance.getCupFlavorRoot());
    }
}
