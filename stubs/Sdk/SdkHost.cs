// Stand-in for the native bridge of the maker's SDK: native code answers a call by sending a
// message, by object name, to the receiving GameObject on a later frame (never inside the call).
// SdkHost also clears everything the SDK stand-in keeps for the host (the engine calls Reset).
using System;
using UnityEngine;

internal static class SdkHost
{
    // Sends method(message) to the object named receiver on the next frame, then runs next.
    internal static void Answer(string receiver, string method, string message, Action next = null)
    {
        EngineHost.Later(() =>
        {
            GameObject go = receiver != null ? GameObject.Find(receiver) : null;
            if (go != null)
                go.SendMessage(method, message);
            else
                Debug.Log("Native SDK: no object named " + receiver + " for " + method);
            if (next != null)
                next();
        });
    }

    internal static void Reset()
    {
        NativeStore.PaidProducts.Clear();
        NativeStore.OwnedProducts.Clear();
        NativeStore.PurchaseRequests.Clear();
        NativeAds.RewardReady = true;
        NativeAds.ShownAds.Clear();
        NativeInternalSdk.Alerts.Clear();
        NativeInternalSdk.RateUsRequests = 0;
        NativeAnalytics.UserProperties.Clear();
        NativeMoreGame.SmallButtonImagePath = "";
        NativeMoreGame.ReceiverName = null;
        NativeMoreGame.RefreshRequests = 0;
        NativeMoreGame.ShowRequests.Clear();
        NativeShare.SavedFiles.Clear();
        NativePermission.Denied = false;
        AndroidHelper.PlatformCode = 32;
        ModuleManager.EnteredModules.Clear();
    }
}
