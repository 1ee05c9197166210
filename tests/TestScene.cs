using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base of every job test: resets the engine stand-in and lays out what every scene has, a main
/// camera (1 world unit = 100 screen pixels on the 640 x 960 screen), an EventSystem and a Canvas
/// whose pixels are world hundredths. Helpers press, drag and tap at world points as a player would.
/// </summary>
public abstract class TestScene
{
    protected Camera camera;
    protected EventSystem eventSystem;
    protected RectTransform canvas;

    protected TestScene()
    {
        EngineHost.Reset();
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        camera = cam.GetComponent<Camera>();
        camera.orthographicSize = 4.8f;
        eventSystem = new GameObject("EventSystem", typeof(EventSystem)).GetComponent<EventSystem>();
        GameObject c = new GameObject("Canvas", typeof(RectTransform), typeof(GraphicRaycaster));
        c.tag = "Canvas";
        canvas = (RectTransform)c.transform;
        canvas.sizeDelta = new Vector2(640, 960);
        canvas.localScale = new Vector3(0.01f, 0.01f, 1);
    }

    /// <summary>Makes a named object under parent (a prefab part when parent is one).</summary>
    protected static GameObject Make(Transform parent, string name, params Type[] components)
    {
        return EngineHost.CreateChild(parent, name, components);
    }

    /// <summary>A button at a point in its parent's pixels, wired in the inspector to
    /// target.method(arg) when a target is given.</summary>
    protected static Button Btn(Transform parent, string name, Vector2 at, UnityEngine.Object target = null, string method = null, object arg = null)
    {
        GameObject go = Make(parent, name, typeof(Image), typeof(Button));
        ((RectTransform)go.transform).anchoredPosition = at;
        Button button = go.GetComponent<Button>();
        if (target != null) button.onClick.AddPersistentListener(target, method, arg);
        return button;
    }

    protected static Vector2 Screen(Vector3 world)
    {
        return Camera.main.WorldToScreenPoint(world);
    }

    protected static void Press(Vector3 world)
    {
        EngineHost.PointerDown(Screen(world));
        EngineHost.RunFrame();
    }

    protected static void Release(Vector3 world)
    {
        EngineHost.PointerUp(Screen(world));
        EngineHost.RunFrame();
    }

    protected static void Tap(Vector3 world)
    {
        Press(world);
        Release(world);
    }

    protected static void Tap(Component target)
    {
        Tap(target.transform.position);
    }

    /// <summary>Presses at from, moves in steps to to, and releases there.</summary>
    protected static void Drag(Vector3 from, Vector3 to, int steps = 20)
    {
        Press(from);
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.PointerMove(Screen(Vector3.Lerp(from, to, (float)i / steps)));
            EngineHost.RunFrame();
        }
        Release(to);
    }
}
