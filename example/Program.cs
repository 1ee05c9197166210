// The start: does the engine's part for the first scene and no more. LoadingScene goes on a new
// object with its inspector values (made-up store ids and links for the iOS, Google Play and
// Amazon sets, a few food icons), frames run until the scene asks for HomeScene, and what
// happened is printed.
using System;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        GameObject loading = new GameObject("LoadingScene");
        LoadingScene scene = loading.AddComponent<LoadingScene>();
        scene.shakeIts = new Transform[0];
        scene.kidsfoods = new[] { new GameObject("food_slushy").transform, new GameObject("food_cone").transform, new GameObject("food_cup").transform };
        foreach (string set in new[] { "ios", "gp", "amazon" })
        {
            foreach (string key in new[] { "full_version", "all_content", "all_level", "no_ads" })
            {
                typeof(LoadingScene).GetField(set + "_" + key).SetValue(scene, "com.example.slushy." + set + "." + key);
            }
            typeof(LoadingScene).GetField(set + "_link").SetValue(scene, "https://example.com/slushy/" + set);
        }
        EngineHost.RunFrame();
        Console.WriteLine("platform: " + Application.platform);
        Console.WriteLine("store ids: full_version='" + UnlockManager.full_version + "' all_content='" + UnlockManager.all_content
            + "' all_level='" + UnlockManager.all_level + "' no_ads='" + UnlockManager.no_ads + "' link='" + UnlockManager.downloadLink + "'");
        bool opened = EngineHost.RunUntil(() => EngineHost.ActiveScene == "HomeScene", 30);
        Console.WriteLine("network answer: " + (PluginManager.netAvailable ? "available" : "not available"));
        Console.WriteLine(opened ? "scene opened: HomeScene after " + Time.time.ToString("F2") + " s" : "HomeScene did not open");
        return opened ? 0 : 1;
    }
}
