/*
 * Plays the blending, decorating, drinking and drink-menu scenes through the test host.
 * MixToBlender registers the flavour, ice, chooser and blender prefabs as resources and builds the
 * mix scene. It plays the scene up to the cup being dropped into the chosen blender, then returns
 * that blender's button. The two blend tests hold or turn that button and read the
 * willUnlockFlavor preference. The decorate test builds its scene on the canvas and walks through
 * decoration, straw, drinking, drinking again and the optional rate popup. DrinkMenu sets up the
 * save-photo tests, which read the native stubs' alerts and saved files.
 */
using System;
using System.IO;
using System.Linq;
using SkiaSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 9 to 11: blending the fruit and ice, decorating and drinking the cup, the drink menu.
/// </summary>
public class MixDecorateDrinkTests : TestScene
{
    /// <summary>
    /// Sets localPosition, so x and y are offsets inside the parent. On the canvas they are pixels.
    /// </summary>
    static GameObject UI(Transform parent, string name, float x, float y, params Type[] types)
    {
        GameObject go = Make(parent, name, types);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// SpriteRenderer and BoxCollider2D are appended to the given types, so every such object is
    /// visible and can be hit by the pointer in world space.
    /// </summary>
    static GameObject WorldSprite(string name, float x, float y, params Type[] types)
    {
        GameObject go = Make(null, name, types.Concat(new[] { typeof(SpriteRenderer), typeof(BoxCollider2D) }).ToArray());
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Writes a blank PNG of the given size, creating any subfolders first. The tests tell the
    /// files apart only by width and height.
    /// </summary>
    static void Png(string dir, string file, int w, int h)
    {
        string path = Path.Combine(dir, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new Texture2D(w, h).EncodeToPNG());
    }

    // The mix scene played up to the cup dropped into the blender of chooser button index;
    // returns the blender's button.
    Transform MixToBlender(int index)
    {
        // Flavour "mint" and mould 0 pick the resource names "mint" and "0" registered just below.
        GameManager.Instance.currentFlavor = "mint";
        GameManager.Instance.modle_index = 0;
        EngineHost.AddResource("mint", EngineHost.CreatePrefab("mint", typeof(SpriteRenderer)));
        EngineHost.AddResource("0", EngineHost.CreatePrefab("ice", typeof(SpriteRenderer)));
        EngineHost.AddResource("mixThings/temp", EngineHost.CreatePrefab("temp", typeof(Image)));
        GameObject chooser = EngineHost.CreatePrefab("chooseBlender", typeof(RectTransform));
        for (int i = 0; i < 2; i++)
        {
            // Places chooser button btn0 at x -150 and btn1 at x 150 (300 * i - 150). Tapping btn
            // + index chooses that blender.
            UI(chooser.transform, "btn" + i, 300 * i - 150, 0, typeof(Image), typeof(ToolIconButton));
            GameObject blender = EngineHost.CreatePrefab("blender" + i, typeof(RectTransform));
            // Each blender prefab gets the lid, flavour and fruit layers as Image children.
            foreach (string part in new[] { "lid", "flavorInner", "fruitInner0", "fruitInner1" })
            {
                Make(blender.transform, part, typeof(Image));
            }
            // The cup in the blender carries a "mask" child. After the pour, Job9 expects 18
            // children under it.
            Make(Make(blender.transform, "blenderCup", typeof(Image)).transform, "mask");
            // Each blender's start button sits 300 px below it and carries Blend. This is the
            // transform MixToBlender returns.
            UI(blender.transform, "btn_on" + i, 0, -300, typeof(Image), typeof(Blend));
            EngineHost.AddResource("mixThings/blender" + i, blender);
        }
        EngineHost.AddResource("chooseBlender", chooser);
        Make(canvas, "mixRotate", typeof(Image));
        Make(canvas, "startParticle", typeof(Particle2DUGUI));
        MixJuice mix = Make(null, "MixJuice", typeof(MixJuice)).GetComponent<MixJuice>();
        mix.finger = Make(canvas, "finger", typeof(Image)).transform;
        mix.fruitBowl = WorldSprite("fruitBowl", -2, -3, typeof(DragSprite), typeof(Animator)).transform;
        mix.iceBowl = WorldSprite("iceBowl", 2, -3, typeof(DragSprite), typeof(Animator)).transform;
        mix.blenderCup = WorldSprite("blender_cup", 0, -1, typeof(DragSprite)).transform;
        // The waits give the bowls time to slide in and each pour time to finish before the next
        // drag.
        EngineHost.RunSeconds(2);
        Drag(mix.fruitBowl.position, mix.blenderCup.position);
        EngineHost.RunSeconds(4);
        Drag(mix.iceBowl.position, mix.blenderCup.position);
        EngineHost.RunSeconds(4);
        Tap(GameObject.Find("btn" + index).transform.position);
        EngineHost.RunSeconds(1.5f);
        // The drop target is found by its scene name, "blener", as it stands.
        Drag(mix.blenderCup.position, GameObject.Find("blener").transform.position);
        EngineHost.RunSeconds(3);
        // Looked up by name because the blender in the scene is an instance of the registered
        // prefab, not the prefab itself.
        return GameObject.Find("btn_on" + index).transform;
    }

    [Fact]
    public void Job9_Mix()
    {
        Transform button = MixToBlender(0);
        // GameObject.Find returns the "mask" in the scene. Its 18 children are what the pour left
        // in the blender cup.
        Assert.Equal(18, GameObject.Find("mask").transform.childCount);
        Press(button.position);
        // A 7 s hold followed by 10 s released must not unlock the flavour. The 8 s hold after
        // that does.
        EngineHost.RunSeconds(7);
        Release(button.position);
        EngineHost.RunSeconds(10);
        Assert.Equal("", PlayerPrefs.GetString("willUnlockFlavor"));
        Press(button.position);
        EngineHost.RunSeconds(8);
        Assert.Equal("mint", PlayerPrefs.GetString("willUnlockFlavor"));
        // Three seconds after the unlock, the scene changes to ChooseFlavor.
        EngineHost.RunSeconds(3);
        Assert.Equal("ChooseFlavor", EngineHost.ActiveScene);
    }

    [Fact]
    public void RotateBlenderRunsOnlyOnceTurned()
    {
        // Blender 1 must be turned, not held. The press lands 0.4 units right of the button's
        // centre and stays still for 16 s, and nothing unlocks.
        Vector3 c = MixToBlender(1).position;
        Press(c + new Vector3(0.4f, 0));
        EngineHost.RunSeconds(16);
        Assert.Equal("", PlayerPrefs.GetString("willUnlockFlavor"));
        // 960 frames step 0.05 rad each around a circle of radius 0.4. That is 48 rad in all,
        // about 7.6 full turns, and it is enough to unlock the flavour.
        for (int i = 1; i <= 960; i++)
        {
            EngineHost.PointerMove(Screen(c + new Vector3(Mathf.Cos(i * 0.05f), Mathf.Sin(i * 0.05f)) * 0.4f));
            EngineHost.RunFrame();
        }
        Assert.Equal("mint", PlayerPrefs.GetString("willUnlockFlavor"));
    }

    /// <summary>
    /// Runs twice. With isGotoRetaus unset, the rate popup shows after drinking. With it set to 1,
    /// no popup appears.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Job10_DecorateAndDrink(bool rated)
    {
        // One temp folder serves as both the persistent and the streaming-assets root, so the
        // images are found whichever root the scene reads.
        string dir = Directory.CreateTempSubdirectory().FullName;
        EngineHost.PersistentDataPath = EngineHost.StreamingAssetsPath = dir;
        // The cup's first RawImage child is identified by this 64 px width.
        Png(dir, "slusy.png", 64, 48);
        // The placed decoration is expected to take this image's 30x20 size.
        Png(dir, "decorations/fruit/fruit0.png", 30, 20);
        if (rated)
        {
            PlayerPrefs.SetInt("isGotoRetaus", 1);
        }
        // Registers two fruit icons. Only the second is expected to carry a lockImg child.
        for (int i = 0; i < 2; i++)
        {
            EngineHost.AddResource("decorations/icon/fruit/fruit" + i, new Texture2D(8, 8));
        }
        GameObject icon = EngineHost.CreatePrefab("decIcon", typeof(RectTransform), typeof(Toggle), typeof(ToolIconButton));
        Make(icon.transform, "check", typeof(RawImage));
        EngineHost.AddResource("decorations/decIconPrefab", icon);
        GameObject strawAsset = EngineHost.CreatePrefab("straw", typeof(RectTransform));
        // The straw prefab sits at local y 120. Once attached, the straw must sit at lidUp's local
        // (0, 120) in world y.
        strawAsset.transform.localPosition = new Vector3(0, 120);
        EngineHost.AddResource("decorations/straw0", strawAsset);
        GameObject popup = EngineHost.CreatePrefab("reteus", typeof(RectTransform), typeof(RetausManager));
        RetausManager rate = popup.GetComponent<RetausManager>();
        rate.bg = Make(popup.transform, "box", typeof(Image)).transform;
        // Wires the yes button to RetausManager.yesClick as a persistent listener, the way the
        // inspector would.
        UI(rate.bg, "yes", 0, -100, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(rate, "yesClick");
        EngineHost.AddResource("UI/reteusPrefab", popup);
        GameObject menu = EngineHost.CreatePrefab("menuLayer", typeof(RectTransform));
        Make(Make(menu.transform, "menuLayerbg").transform, "cupContainer");
        EngineHost.AddResource("drink/menuLayer", menu);

        Make(canvas, "bg");
        GameObject cup = UI(canvas, "cup", 0, 50, typeof(Image), typeof(Button));
        ((RectTransform)cup.transform).sizeDelta = new Vector2(300, 400);
        Make(cup.transform, "cupImage", typeof(Image));
        Make(cup.transform, "flavorDecorationImage", typeof(RawImage));
        Transform drink = Make(cup.transform, "drinkContainer").transform;
        Transform lidDown = UI(canvas, "lidDown", 0, 300).transform;
        Transform lidUp = UI(canvas, "lidUp", 0, 300).transform;
        Transform content = Make(UI(canvas, "iconBg", 0, -350).transform, "iconContent", typeof(ToggleGroup)).transform;
        string[] categories = { "fruit", "sprinkle", "candy" };
        for (int i = 0; i < 3; i++)
        {
            UI(canvas, categories[i], 200 * i - 200, 350, typeof(Image), typeof(Toggle));
        }
        // The 400x600 touch area takes the presses at the world origin that drive the drinking.
        GameObject touch = Make(canvas, "drinkTouch", typeof(Image), typeof(TouchEvent));
        ((RectTransform)touch.transform).sizeDelta = new Vector2(400, 600);
        Transform next = UI(canvas, "btn_next", 250, -420, typeof(Image), typeof(Button)).transform;
        Button again = UI(canvas, "btn_drinkAgain", -250, -420, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (string hint in new[] { "finger", "waterFlyOn", "waterFlyDown" })
        {
            Make(canvas, hint, typeof(Image)).GetComponent<Image>().raycastTarget = false;
        }
        Make(null, "Canvas (1)", typeof(RectTransform));
        Transform straws = Make(null, "strawCup").transform;
        straws.position = new Vector3(2, -2);
        Make(straws, "straw0", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DragSprite));
        // The drink-again button calls drinkAgin on a DecorationLayer.
        again.onClick.AddPersistentListener(Make(null, "layer", typeof(DecorationLayer)).GetComponent<DecorationLayer>(), "drinkAgin");

        EngineHost.RunSeconds(2);
        // Two seconds in, the cup shows slusy.png, told apart by its 64 px width.
        Assert.Equal(64, cup.GetComponentInChildren<RawImage>().texture.width);
        Tap(GameObject.Find("fruit").transform.position);
        EngineHost.RunSeconds(1);
        // The icon strip's layout group spaces the icons out.
        for (int i = 0; i < 2; i++)
        {
            content.GetChild(i).localPosition = new Vector3(120 * i - 60, 0);
        }
        Assert.Null(content.GetChild(0).Find("lockImg"));
        Assert.NotNull(content.GetChild(1).Find("lockImg"));
        // Selects the first fruit icon. The tap on the cup that follows places the decoration at
        // the tap point, sized to its 30x20 image.
        Tap(content.GetChild(0).position);
        EngineHost.RunFrame();
        Vector3 at = cup.transform.position + new Vector3(0.5f, 0.3f);
        Tap(at);
        Image decoration = drink.Find("decroattion").GetComponent<Image>();
        Assert.Equal(new Vector2(30, 20), decoration.rectTransform.sizeDelta);
        Assert.Equal(at.x, decoration.transform.position.x, 3);
        Assert.Equal(at.y, decoration.transform.position.y, 3);

        Tap(next.position);
        EngineHost.RunSeconds(3);
        // Drags the straw from the straw cup onto the cup. 2.5 s later, its clone sits under
        // lidDown.
        Drag(straws.GetChild(0).position, cup.transform.position);
        EngineHost.RunSeconds(2.5f);
        Assert.Equal("straw(Clone)", lidDown.GetChild(0).name);
        Assert.Equal(lidUp.TransformPoint(new Vector3(0, 120)).y, lidDown.GetChild(0).position.y, 3);

        Tap(next.position);
        EngineHost.RunSeconds(2);
        // Drinking lowers the drink only while pressed. After a 5 s press and a release, the level
        // must not move over the next second.
        Press(Vector3.zero);
        EngineHost.RunSeconds(5);
        Release(Vector3.zero);
        float level = drink.position.y;
        EngineHost.RunSeconds(1);
        Assert.Equal(level, drink.position.y);
        Press(Vector3.zero);
        // A 14 s press lowers the drink below y -3.8 and hides the touch area.
        EngineHost.RunSeconds(14);
        Assert.True(drink.position.y < -3.8f);
        Assert.False(touch.activeSelf);
        Release(Vector3.zero);
        EngineHost.RunSeconds(1);
        // Drinking again puts the drink back at y 0 and shows the touch area again.
        Tap(again.transform.position);
        Assert.Equal(0, drink.position.y);
        Assert.True(touch.activeSelf);

        EngineHost.RunSeconds(1);
        Tap(next.position);
        // Without a rating, the popup opens after "next". Its yes button sets isGotoRetaus to 1
        // and sends one rate request.
        if (!rated)
        {
            EngineHost.RunSeconds(1);
            Tap(GameObject.Find("yes").transform.position);
            EngineHost.RunSeconds(1);
            Assert.Equal(1, PlayerPrefs.GetInt("isGotoRetaus"));
            Assert.Equal(1, NativeInternalSdk.RateUsRequests);
        }
        // In both cases no popup remains, the cup has moved into the menu's cupContainer, and the
        // drink's anchored position is back at zero.
        Assert.Null(GameObject.Find("reteus(Clone)"));
        Assert.Equal("cupContainer", cup.transform.parent.name);
        Assert.Equal(Vector2.zero, ((RectTransform)drink).anchoredPosition);
    }

    void DrinkMenu()
    {
        // The drink-menu prefab has a next button and a save button, both 400 px below its centre.
        GameObject ui = EngineHost.CreatePrefab("drinkMenu", typeof(RectTransform));
        UI(ui.transform, "btn_next", 250, -400, typeof(Image), typeof(Button));
        UI(ui.transform, "btn_save", -250, -400, typeof(Image), typeof(Button));
        EngineHost.AddResource("drink/drinkMenu", ui);
        Make(canvas, "lockLaye", typeof(Image));
        Make(null, "CupCamer", typeof(Camera));
        Make(null, "DrinkUIManager", typeof(DrinkUIManager));
        // One second lets the menu appear before any button is tapped.
        EngineHost.RunSeconds(1);
    }

    [Fact]
    public void Job11_DrinkMenu()
    {
        DrinkMenu();
        Tap(GameObject.Find("btn_save").transform.position);
        // Three frames let the save finish before the alert and the saved file are checked.
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "Photo saved in album." }, NativeInternalSdk.Alerts);
        // SkiaSharp's DecodeBounds reads only the image header. That is enough to check the saved
        // photo's 640x960 size.
        SKImageInfo photo = SKBitmap.DecodeBounds(File.ReadAllBytes(NativeShare.SavedFiles.Single()));
        Assert.Equal(new[] { 640, 960 }, new[] { photo.Width, photo.Height });
        Tap(GameObject.Find("btn_next").transform.position);
        // Next loads ChooseCup straight away, with no wait.
        Assert.Equal("ChooseCup", EngineHost.ActiveScene);
    }

    [Fact]
    public void RefusedPhotoPermissionAlertsOnlyOnAndroid()
    {
        // With photo permission denied, iPhone raises no alert and Android raises the failure
        // alert. No file is saved on either platform.
        NativePermission.Denied = true;
        EngineHost.Platform = RuntimePlatform.IPhonePlayer;
        DrinkMenu();
        Vector3 save = GameObject.Find("btn_save").transform.position;
        Tap(save);
        EngineHost.RunFrames(3);
        Assert.Empty(NativeInternalSdk.Alerts);
        EngineHost.Platform = RuntimePlatform.Android;
        Tap(save);
        EngineHost.RunFrames(3);
        Assert.Equal(new[] { "Fail to save. This app does not have the access to your photos or videos." }, NativeInternalSdk.Alerts);
        Assert.Empty(NativeShare.SavedFiles);
    }
}
