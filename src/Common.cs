/// <summary>
/// Shared enums: nine banner positions coded 160 to 168 in top, center and bottom rows of left,
/// center and right; ad kinds with fixed codes; analytics providers; and purchase item types.
/// </summary>
public enum BannerAdPosition{
	kLayoutTopLeft = 160,
	kLayoutTopCenter = 161,
	kLayoutTopRight = 162,
	kLayoutCenterLeft = 163,
	kLayoutCenter = 164,
	kLayoutCenterRight = 165,
	kLayoutBottomLeft = 166,
	kLayoutBottomCenter = 167,
	kLayoutBottomRight = 168,
}

public enum AdType{
	AdTypeNone = -1,
	AdTypeBannerAds = 2720,
	AdTypeInterstitialAds = 2722,
	AdTypeRewardedAds = 2724,
	AdTypeNativeAds = 2725,
}

public enum AnalyticsType{
    /**
     * unknow
     */
    AT_UNKNOWN = 0, 

    /**
     * flurry
     */
    AT_FLURRY = 1,

    /// <summary>
    /// The analytics values 1, 2, 4 and 8 are distinct powers of two.
    /// </summary>
    AT_NATIVE = 2,

    /**
     * google
     */
    AT_GOOGLE = 4, 

    /**
     * QUANTCAST
     */
    AT_QUANTCAST = 8 , 
}

public enum SkuType{
    Managed , 
    UnManaged ,
}
