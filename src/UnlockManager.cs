/*
 * Keeps purchase and unlock flags in PlayerPrefs behind a singleton created on first access. The
 * full_version flag counts as both all-content and all-level. The full-version check also passes
 * when all_content, all_level and the plugin's ad removal all hold. Map scenes and video-locked
 * icons unlock for 24 hours: saving stores the current time in whole minutes under the id, and
 * readers compare that with the current minute.
 */
using UnityEngine;

public class UnlockManager
{ 
    static UnlockManager m_instance;
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }

    public static int currentLv = 1;

    public static string full_version = "full_version";
    public static string all_content = "all_content";
    public static string all_level = "all_level";
    public static string no_ads = "no_ads";
    public static string downloadLink = "http://";

    public const string Level1 = "DecoraParty";
    public const string Level2 = "FanDiy";
    public const string Level3 = "Makeup";
    public const string Level4 = "Facepaint";
    public const string Level5 = "Dressup";
    public const string Level6 = "PartyPage";

    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockMapLevel", 1);
    }

    public void SetMapLevel(int value)
    {
        // Only raises the stored level: SetMapLevel(3) after 5 keeps 5.
        if (GetUnlockMapLevel() < value)
        {
            PlayerPrefs.SetInt("UnlockMapLevel", value);
            PlayerPrefs.Save();
        }
    }

    public void ResetMapLevel()
    {
        PlayerPrefs.SetInt("MapInited", 0);
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        PlayerPrefs.Save();
        currentLv = 1;
    }

    public bool GetUnlockFullVersion()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }
        else if (PlayerPrefs.GetInt(UnlockManager.all_content, 0) == 1 && PlayerPrefs.GetInt(UnlockManager.all_level, 0) == 1 && PluginManager.Instance.IsAdRemovedByIAP)
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockFullVersion()
    {
        PlayerPrefs.SetInt(UnlockManager.full_version, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllContent()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }else if (PlayerPrefs.GetInt(UnlockManager.all_content, 0) == 1)
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockAllContent()
    {
        PlayerPrefs.SetInt(UnlockManager.all_content, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllLevel()
    {
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }
        else if (PlayerPrefs.GetInt(UnlockManager.all_level, 0) == 1)
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(UnlockManager.all_level, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取是否解锁这个场景的状态，24小时有效
    /// </summary>
    public bool GetMapSceneUnlockStatus(string id)
    {
        if (GetUnlockAllLevel() == true)
            return true;
        // Ticks are 100 ns units, so multiplying by 1e-7 gives seconds and dividing by 60 gives
        // minutes. A missing key defaults to 2880 minutes ago, which fails the 1440-minute window.
        // Saved at minute 1000, a read at 2439 passes (1439) and a read at 2440 fails.
        var nowT = (int)((System.DateTime.Now.Ticks * (0.0000001f)) / 60);
        int lastT = PlayerPrefs.GetInt(id, nowT - 60 * 24 * 2);
        if (nowT - lastT < 60 * 24)
            return true;
        return false;
    }

    public void SaveMapSceneUnlocked(string id)
    {
        // Saved under id in whole minutes, the key and formula GetMapSceneUnlockStatus reads.
        PlayerPrefs.SetInt(id, (int)((System.DateTime.Now.Ticks * (0.0000001f)) / 60));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 获取是否解锁这个图标的状态，视频解锁是个24小时的状态
    /// </summary>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        // Checks run in order: full version, then the shop-type purchase, then the Video 24-hour
        // stamp. An Iap-type icon can pass only through the first two checks.
        if (PlayerPrefs.GetInt(UnlockManager.full_version, 0) == 1)
        {
            return true;
        }else{
            if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora
                && PlayerPrefs.GetInt(UnlockManager.all_content, 0) == 1
            )
            {
                return true;
            }
            else if (icon.iapShopType == IapPopUp.IapShopType.Full_Level
                && PlayerPrefs.GetInt(UnlockManager.all_level, 0) == 1
            )
            {
                return true;
            }
            else if (icon.lockType == ToolIconButton.LockType.Video && string.IsNullOrEmpty(icon.id) == false)
            {
                var nowT = (int)((System.DateTime.Now.Ticks * (0.0000001f)) / 60);
                int lastT = PlayerPrefs.GetInt(icon.id, nowT - 60 * 24 * 2);
                if (nowT - lastT < 60 * 24)
                    return true;
            }
        }
        
        return false;
    }

    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        // With an empty id nothing is written, so that icon's unlock lasts only as long as the
        // button that removed its lock.
        if (string.IsNullOrEmpty(icon.id) == false)
        {
            var nowT = (int)((System.DateTime.Now.Ticks * (0.0000001f)) / 60);
            PlayerPrefs.SetInt(icon.id, nowT);
            PlayerPrefs.Save();
        }
    }

    public void SaveRateused()
    {
        PlayerPrefs.SetInt("rate_us", 1);
        PlayerPrefs.Save();
    }

    public bool GetRateused()
    {
        return (PlayerPrefs.GetInt("rate_us", 0) == 1);
    }
}
