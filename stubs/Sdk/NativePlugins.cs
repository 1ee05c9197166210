// Stand-in for the maker's native internal SDK (network check, alert dialog, rate-us, quit),
// analytics, more-games and share plugins. Network is this machine's real state; alerts, rate-us,
// user properties and more-games requests are kept for the host; SaveImage writes a real file into
// an album folder under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using UnityEngine;

public class NativeInternalSdk
{
    // Every alert dialog's message, in order.
    public static readonly List<string> Alerts = new List<string>();
    public static int RateUsRequests;

    private string m_receiver;

    public NativeInternalSdk(string receiver) { m_receiver = receiver; }

    // Answers OnNetworkIsReady("true" or "false").
    public void checkNetwork()
    {
        SdkHost.Answer(m_receiver, "OnNetworkIsReady", NetworkInterface.GetIsNetworkAvailable() ? "true" : "false");
    }

    public void popAlertDialog(string message)
    {
        Debug.Log("Alert: " + message);
        Alerts.Add(message);
    }

    public void rateUs()
    {
        RateUsRequests++;
    }

    public void quit()
    {
        Application.Quit();
    }
}

public class NativeAnalytics
{
    public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

    public void SetUserProperty(string key, string value)
    {
        UserProperties[key] = value;
    }
}

public class NativeMoreGame
{
    // The more-games small button icon file (host-set; empty: no icon yet).
    public static string SmallButtonImagePath = "";
    // The object the more-games view answers to.
    public static string ReceiverName;
    public static int RefreshRequests;
    // Animation type of each show request.
    public static readonly List<int> ShowRequests = new List<int>();

    // The player closes the more-games view: it reports OnMoreGameDidDisappear.
    public static void Dismiss()
    {
        SdkHost.Answer(ReceiverName, "OnMoreGameDidDisappear", "");
    }

    public void setGameObjectNameForMGM(string name)
    {
        ReceiverName = name;
    }

    // Fetches the icons again and reports OnMoreGameDownloadImagesFinished.
    public void refresh()
    {
        RefreshRequests++;
        SdkHost.Answer(ReceiverName, "OnMoreGameDownloadImagesFinished", SmallButtonImagePath);
    }

    public string getSmallButtonImagePath()
    {
        return SmallButtonImagePath ?? "";
    }

    public void show(int animationType)
    {
        ShowRequests.Add(animationType);
        SdkHost.Answer(ReceiverName, "OnMoreGameDidAppear", "");
    }
}

public class NativeShare
{
    // Full paths of the images saved, in order.
    public static readonly List<string> SavedFiles = new List<string>();

    private string m_receiver;

    public NativeShare(string receiver) { m_receiver = receiver; }

    // Writes the first length bytes to Album/name.jpg and reports the outcome.
    public void SaveImage(string name, byte[] bytes, int length)
    {
        string path = Path.Combine(Application.persistentDataPath, "Album", name + ".jpg");
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream file = File.Create(path))
                file.Write(bytes, 0, length);
            SavedFiles.Add(path);
            SdkHost.Answer(m_receiver, "OnSaveImageSuccessed", path);
        }
        catch (Exception e)
        {
            SdkHost.Answer(m_receiver, "OnSaveImageFailed", e.Message);
        }
    }
}
