// Stand-in for the maker's native store, ads and permission plugins. The store answers every
// purchase unpaid (failed) and a restore with nothing, unless the host marked a product paid or
// owned; each request is bracketed by OnProductRequestBegin/OnProductRequestEnd. Ads play and
// report their reward and closing. Permission is granted unless the host denies it.
using System.Collections.Generic;

public class NativeStore
{
    // Products whose purchase the store will charge (host-set).
    public static readonly HashSet<string> PaidProducts = new HashSet<string>();
    // Products the account owns: a restore returns them (host-set, and every paid purchase).
    public static readonly List<string> OwnedProducts = new List<string>();
    // Product ids asked for, in order.
    public static readonly List<string> PurchaseRequests = new List<string>();

    public static void MarkPaid(string productId) { PaidProducts.Add(productId); }

    public static void MarkOwned(string productId)
    {
        if (!OwnedProducts.Contains(productId))
            OwnedProducts.Add(productId);
    }

    private string m_receiver;

    public NativeStore(string receiver) { m_receiver = receiver; }

    public void purchase(string productId, bool managed)
    {
        PurchaseRequests.Add(productId);
        SdkHost.Answer(m_receiver, "OnProductRequestBegin", productId, () =>
        {
            bool paid = PaidProducts.Contains(productId) || OwnedProducts.Contains(productId);
            if (paid && managed)
                MarkOwned(productId);
            SdkHost.Answer(m_receiver, paid ? "OnPurchaseSuccess" : "OnPurchaseFailed", productId);
            SdkHost.Answer(m_receiver, "OnProductRequestEnd", productId);
        });
    }

    public void restore()
    {
        SdkHost.Answer(m_receiver, "OnProductRequestBegin", "restore", () =>
        {
            if (OwnedProducts.Count > 0)
                SdkHost.Answer(m_receiver, "OnRestoreQuerySuccess", string.Join(",", OwnedProducts));
            else
                SdkHost.Answer(m_receiver, "OnNoRestore", "");
            SdkHost.Answer(m_receiver, "OnProductRequestEnd", "restore");
        });
    }
}

public class NativeAds
{
    public const int INTERSTITIAL = 2722;
    public const int REWARDED = 2724;

    // Whether a reward ad is loaded (host-set; true by default).
    public static bool RewardReady = true;
    // Ad type codes shown, in order.
    public static readonly List<int> ShownAds = new List<int>();

    private string m_receiver;

    public NativeAds(string receiver) { m_receiver = receiver; }

    // Returns false, showing nothing, when no reward ad is ready.
    public bool showRewardAd()
    {
        if (!RewardReady)
            return false;
        play(REWARDED, "video_reward,1,false");
        return true;
    }

    public void showInterstitialAd()
    {
        play(INTERSTITIAL, null);
    }

    // The ad opens on the next frame, and rewards and closes the frame after.
    private void play(int adType, string reward)
    {
        ShownAds.Add(adType);
        SdkHost.Answer(m_receiver, "OnAdsExpanded", adType.ToString(), () =>
        {
            if (reward != null)
                SdkHost.Answer(m_receiver, "OnRewarded", reward);
            SdkHost.Answer(m_receiver, "OnAdsCollapsed", adType.ToString());
        });
    }
}

public class NativePermission
{
    // Set by a test to refuse the next requests.
    public static bool Denied;

    private string m_receiver;

    public NativePermission(string receiver) { m_receiver = receiver; }

    public void request(int requestCode)
    {
        SdkHost.Answer(m_receiver, Denied ? "onPermissionDenied" : "onPermissionGranted", requestCode.ToString());
    }
}
