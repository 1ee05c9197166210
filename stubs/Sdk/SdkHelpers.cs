// Stand-in for the maker's SDK helpers the scripts name: AndroidHelper (the native store object and
// its platformCode), ModuleManager (module bookkeeping), Particle2DUGUI (UI particle effect) and
// Native2DLayerScaler (scales a 2D layer to a canvas).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class AndroidHelper
{
    public const string IAP_MANAGER_CLASS = "com.maker.sdk.IapManager";

    // The store's platform code (host-set): 32 is Google Play, any other Amazon.
    public static int PlatformCode = 32;

    public static AndroidJavaObject getIapManagerAndroidObject()
    {
        AndroidJavaObject iapManager = new AndroidJavaObject(IAP_MANAGER_CLASS);
        iapManager.SetStatic<int>("platformCode", PlatformCode);
        return iapManager;
    }
}

public class ModuleManager
{
    private static ModuleManager m_instance;

    public static ModuleManager Instance { get { return m_instance ?? (m_instance = new ModuleManager()); } }

    // Names of the modules entered, in order.
    public static readonly List<string> EnteredModules = new List<string>();

    public void EnterModule(string moduleName, bool isReEnter)
    {
        EnteredModules.Add(moduleName);
    }
}

public class Particle2DUGUI : MonoBehaviour
{
    [System.NonSerialized]
    public int playCount;

    public void Play()
    {
        playCount++;
    }
}

public class Native2DLayerScaler : MonoBehaviour
{
    public CanvasScaler referenceCanvas;
}
