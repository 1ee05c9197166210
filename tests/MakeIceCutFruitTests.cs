/*
 * Drives the ice-making and fruit-cutting scenes end to end through the test host. Each test
 * builds the scene's objects by hand and wires the scripts' fields as an inspector would. It then
 * advances time, drags, taps and calls the animation-clip events in the order the clips would fire
 * them. The tests share the GameManager instance, which carries the chosen mould index and flavour
 * into the scene scripts. The ice test writes its images to a temporary folder, and the cut test
 * registers the flavour's knife controller and fruit prefab as resources.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 7 (MakeIce, PourWater, Frouzen) and 8 (CutFruit, CutOption) with DragSprite.</summary>
public class MakeIceCutFruitTests : TestScene
{
    /// <summary>
    /// Builds the object with Make and then sets its world position rather than its local one, so
    /// the given point holds whatever the parent is.
    /// </summary>
    static GameObject Obj(Transform parent, string name, Vector3 at, params Type[] types)
    {
        GameObject go = Make(parent, name, types);
        go.transform.position = at;
        return go;
    }

    /// <summary>
    /// Returns the SpriteRenderer rather than the object, so callers can set the sprite, sorting or
    /// position directly.
    /// </summary>
    static SpriteRenderer Sr(Transform parent, string name)
    {
        return Make(parent, name, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
    }

    [Fact]
    public void MakeIce()
    {
        // Ice images of mould 2 (index 1), told apart by their widths.
        string dir = Path.Combine(Path.GetTempPath(), "ice-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "MakeIce", "2"));
        for (int n = 1; n <= 2; n++)
        {
            // Writes ice_1 at 11 px wide and ice_2 at 12 px. The final loop asserts a width of 10
            // + n, which proves each ice sprite was loaded from its own file.
            File.WriteAllBytes(Path.Combine(dir, "MakeIce", "2", "ice_" + n + ".png"), new Texture2D(10 + n, 10).EncodeToPNG());
        }
        // Set before any frame runs, so the path is in place whenever the scene reads the ice
        // images.
        EngineHost.StreamingAssetsPath = dir;
        // The mould prefab holds two water cups at local x -0.5 and 0.5 (n - 1.5 for n = 1 and 2).
        // After the mould is picked, the test finds them as the first two children of the
        // instantiated "modle".
        GameObject mould = EngineHost.CreatePrefab("modle1");
        for (int n = 1; n <= 2; n++)
        {
            SpriteRenderer water = Sr(mould.transform, "cup" + n);
            water.transform.localPosition = new Vector3(n - 1.5f, 0, 0);
            water.sprite = Resources.Load<Sprite>("water_" + n);
        }
        EngineHost.AddResource("modle1", mould);

        Transform root = Make(null, "rootContainer").transform;
        // The mould holder has two roles. Its 3x2 collider is the only drop zone the bowl accepts,
        // and the picked mould appears under it as the child "modle".
        GameObject temps = Make(root, "modleTemps", typeof(BoxCollider2D), typeof(DragSprite));
        temps.GetComponent<BoxCollider2D>().size = new Vector2(3, 2);
        // dragLimit sits at the fridge's position (0, 2.5), and it is the mould's only limit
        // collider. Dropping the mould there is what moves it into the fridge.
        GameObject limit = Obj(null, "dragLimit", new Vector3(0, 2.5f, 0), typeof(BoxCollider2D));
        limit.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
        DragSprite tempsDrag = temps.GetComponent<DragSprite>();
        tempsDrag.enabled = false;
        // With BackToStart, a drop outside the limit colliders sends the object back to where the
        // drag began.
        tempsDrag._dragType = DragSprite.DragType.BackToStart;
        tempsDrag.limitColliders = new Collider2D[] { limit.GetComponent<BoxCollider2D>() };

        // The bowl starts inactive at (2, -2.5). That is the exact position the off-mould drop
        // must restore.
        GameObject bowl = Obj(null, "waterBowl", new Vector3(2, -2.5f, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DragSprite), typeof(PourWater));
        PourWater pour = bowl.GetComponent<PourWater>();
        pour.FallWater = Sr(bowl.transform, "fall");
        pour.MoveWaterBowl = Sr(bowl.transform, "move");
        pour.ProuWaterBowl = Sr(bowl.transform, "pour");
        pour.moveSprite = bowl.GetComponent<DragSprite>();
        pour.moveSprite._dragType = DragSprite.DragType.BackToStart;
        // Only the mould holder's collider counts as a valid drop, so a drop anywhere else pours
        // nothing.
        pour.moveSprite.limitColliders = new Collider2D[] { temps.GetComponent<BoxCollider2D>() };
        bowl.SetActive(false);

        // The fridge's Animator records the triggers the test reads. The door child is the
        // renderer whose sortingOrder is checked after the mould goes in.
        GameObject fridge = Obj(null, "refrigerator", new Vector3(0, 2.5f, 0), typeof(Animator), typeof(Frouzen));
        SpriteRenderer door = Sr(Make(fridge.transform, "refrigerator_door").transform, "door");
        Frouzen frouzen = fridge.GetComponent<Frouzen>();
        fridge.SetActive(false);
        // raycastTarget is off so the hint image cannot intercept taps aimed at the buttons under
        // it.
        Transform finger = Make(canvas, "finger", typeof(Image)).transform;
        finger.GetComponent<Image>().raycastTarget = false;
        frouzen.finger = finger;

        MakeIce makeIce = Make(null, "MakeIce", typeof(MakeIce)).GetComponent<MakeIce>();
        makeIce.waterBowl = bowl;
        makeIce.refrigerator = fridge;
        makeIce.finger = finger;
        makeIce.stepChange = Make(null, "stepChange", typeof(Animator)).GetComponent<Animator>();
        ScrollRect view = Make(canvas, "modleView", typeof(ScrollRect)).GetComponent<ScrollRect>();
        view.content = (RectTransform)Make(view.transform, "content").transform;
        // Btn is given makeIce, "chooseModle" and the argument 1. The assert below expects that
        // same index in GameManager.
        Button item = Btn(view.content, "itme_2", new Vector2(100, 0), makeIce, "chooseModle", 1);
        Button freeze = Btn(canvas, "refrigerator_btn", new Vector2(0, -300), frouzen, "btnClick");
        Particle2DUGUI stars = Make(null, "startParticle", typeof(Particle2DUGUI)).GetComponent<Particle2DUGUI>();

        // The mould list slides in, then mould 2 is picked.
        EngineHost.RunSeconds(1.6f);
        Tap(item);
        Assert.Equal(1, GameManager.Instance.modle_index);
        Transform modle = temps.transform.Find("modle");
        EngineHost.RunSeconds(0.6f);
        Transform[] cups = { modle.GetChild(0), modle.GetChild(1) };
        // The cups start at zero scale, so they are empty. The second cup is still empty 0.6 s
        // after the pick.
        Assert.Equal(Vector3.zero, cups[1].localScale);

        // Dropped off the mould, the bowl goes back and pours nothing.
        Drag(bowl.transform.position, new Vector3(2, 1, 0));
        EngineHost.RunSeconds(0.5f);
        // BackToStart restores the exact start point. The first cup staying at zero scale shows
        // that the failed drop poured nothing.
        Assert.Equal(new Vector3(2, -2.5f, 0), bowl.transform.position);
        Assert.Equal(Vector3.zero, cups[0].localScale);

        // One drag onto the mould per cup fills the cups in turn; after the last the bowl leaves.
        foreach (Transform cup in cups)
        {
            // Each drag starts from wherever the bowl is now. The 4 s wait lets one pour finish
            // before the cup's full scale of one is checked.
            Drag(bowl.transform.position, Vector3.zero);
            EngineHost.RunSeconds(4f);
            Assert.Equal(Vector3.one, cup.localScale);
        }
        // Unity's overloaded == is true for a destroyed object, so this checks that the bowl was
        // destroyed. The local reference itself is not cleared.
        Assert.True(bowl == null);
        // The host records each trigger in order, and ^1 is the last one set.
        Assert.Equal("showRefigerator", makeIce.stepChange.Triggers[^1]);

        // The fridge shows (clip events showRefigeratorEnd, showEnd) and the mould is dragged in.
        makeIce.showRefigeratorEnd();
        // A frame runs between the two clip events, as it would between two clips.
        EngineHost.RunFrame();
        frouzen.showEnd();
        // Drags the mould from its own position to dragLimit's centre, which is its one allowed
        // drop zone.
        Drag(temps.transform.position, limit.transform.position);
        EngineHost.RunSeconds(0.8f);
        Animator fridgeAnim = fridge.GetComponent<Animator>();
        // The drop reparents the mould under the fridge. It also sets the door to sortingOrder 2
        // and fires "close".
        Assert.Same(fridge.transform, temps.transform.parent);
        Assert.Equal(2, door.sortingOrder);
        Assert.Equal("close", fridgeAnim.Triggers[^1]);
        // Clip events are called in the order their clips would play: the door closing ends, then
        // the move to centre ends. Only after that is the freeze button tapped.
        frouzen.closeEnd();
        frouzen.moveToCenterend();
        Tap(freeze);
        Assert.Equal("frozen", fridgeAnim.Triggers[^1]);

        // The freeze clip ends: each water sprite fades into its ice image.
        frouzen.FrozenAnimationEnd();
        // The 1.6 s wait covers the fade. Each ice sprite ends fully opaque at sortingOrder 3,
        // above the door's 2, and its water sprite ends fully transparent.
        EngineHost.RunSeconds(1.6f);
        for (int n = 1; n <= 2; n++)
        {
            // The ice_n objects are created under the mould by the scene and named after their
            // files.
            SpriteRenderer ice = modle.Find("ice_" + n).GetComponent<SpriteRenderer>();
            Assert.Equal(10 + n, ice.sprite.texture.width);
            Assert.Equal(3, ice.sortingOrder);
            Assert.Equal(1f, ice.color.a);
            Assert.Equal(0f, cups[n - 1].GetComponent<SpriteRenderer>().color.a);
        }

        // The door opens again: the mould comes out, stars play, CutFruit opens.
        frouzen.openActionEnd();
        // The 3.3 s wait covers the mould coming out and the stars playing once. ActiveScene holds
        // the name of the last scene the host was asked to load.
        EngineHost.RunSeconds(3.3f);
        Assert.Equal(1, stars.playCount);
        Assert.Equal("CutFruit", EngineHost.ActiveScene);
        // The folder is removed only when every assert above has passed.
        Directory.Delete(dir, true);
    }

    [Fact]
    public void CutFruit()
    {
        // The flavour selects the resource paths "kiwi/knife" and "kiwi/kiwi". The registrations
        // below match only because they use the same flavour name.
        GameManager.Instance.currentFlavor = "kiwi";
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        // A fresh controller instance is registered so that the later Assert.Same can prove the
        // knife's animator received this exact object.
        EngineHost.AddResource("kiwi/knife", controller);
        GameObject prefab = EngineHost.CreatePrefab("kiwi");
        // Two slices, and a guide line for each cut, the lines made hidden.
        foreach (string part in new[] { "slice0", "slice1", "line0", "line1" })
        {
            // The slices start active and the lines hidden. The line0 check at the start of each
            // round therefore shows that the scene itself turns line0 on.
            Sr(prefab.transform, part).gameObject.SetActive(!part.StartsWith("line"));
        }
        EngineHost.AddResource("kiwi/kiwi", prefab);
        // The knife starts at (1.5, 0), and each cut presses at wherever the knife currently is.
        GameObject knife = Obj(null, "knife", new Vector3(1.5f, 0, 0), typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DragSprite), typeof(Animator), typeof(CutOption));
        Transform root = Make(null, "root").transform;
        // The board is placed at (0, -1), and it must be back at that point once the 1.6 s
        // slide-in is over.
        GameObject board = Obj(root, "board", new Vector3(0, -1, 0), typeof(SpriteRenderer));
        Make(null, "CutFruit", typeof(CutFruit));
        CutOption cut = knife.GetComponent<CutOption>();
        DragSprite drag = knife.GetComponent<DragSprite>();
        Animator anim = knife.GetComponent<Animator>();

        // Dragging the knife down drives the blade; the test calls the clip's event where the cut ends.
        void Cut(Action clipEvent)
        {
            // Press on the knife, move the pointer 0.3 world units down and run one frame. The
            // animator then has to hold the blade speed the assert names.
            Vector3 at = knife.transform.position;
            Press(at);
            EngineHost.PointerMove(Screen(at - new Vector3(0, 0.3f, 0)));
            EngineHost.RunFrame();
            // cutSpeed must read 9, to three decimal places, after that single 0.3-unit move.
            Assert.Equal(9f, anim.GetFloat("cutSpeed"), 3);
            // The clip event fires while the pointer is still down, as the cut clip would fire it
            // mid-drag.
            clipEvent();
            Release(at);
            // After release the speed must return to exactly zero, so the blade stops.
            Assert.Equal(0f, anim.GetFloat("cutSpeed"));
        }

        // Board, knife and fruit slide in.
        EngineHost.RunSeconds(1.6f);
        Assert.Equal(new Vector3(0, -1, 0), board.transform.position);
        Assert.Same(controller, anim.runtimeAnimatorController);
        // Runs two rounds. The first must end with no scene change, and the second must load
        // MixJuice.
        for (int round = 0; round < 2; round++)
        {
            // The fruit is looked up by its clone name in each round, so the second round checks
            // whichever fruit is then in the scene.
            Transform fruit = GameObject.Find("kiwi(Clone)").transform;
            Assert.Same(root, fruit.parent);
            GameObject line0 = fruit.Find("line0").gameObject, line1 = fruit.Find("line1").gameObject;
            Assert.True(line0.activeSelf && !line1.activeSelf);
            if (round > 0)
            {
                // The knife's reset clip gives the drag back (CutOption.reset took it).
                drag.enabled = true;
            }
            Cut(cut.cutOneDone);
            // After the first cut, line0 hides and line1 shows, which marks the second cut.
            Assert.True(!line0.activeSelf && line1.activeSelf);
            // The next cut's clip gives the drag back (cutOneDone took it).
            drag.enabled = true;
            Cut(cut.cutAllEnd);
            EngineHost.RunSeconds(0.2f);
            Assert.False(line1.activeSelf);
            // 0.2 s after the last cut, the slices have moved apart: slice0 to x 0.2 and slice1 to
            // x -0.5, to two decimal places.
            Assert.Equal(0.2f, fruit.Find("slice0").position.x, 2);
            Assert.Equal(-0.5f, fruit.Find("slice1").position.x, 2);
            EngineHost.RunSeconds(2f);
            // After 2 s more, the first round has loaded no scene, so ActiveScene is still empty.
            // The second round has loaded MixJuice.
            Assert.Equal(round == 1 ? "MixJuice" : "", EngineHost.ActiveScene);
        }
        // Across both rounds, changeCut fires after each round's first cut, and reset fires once
        // between the rounds.
        Assert.Equal(new[] { "changeCut", "reset", "changeCut" }, anim.Triggers);
    }
}
