/*
 * Plays the loading screen. It hides the shakeIts objects, starts staggered, endlessly repeating
 * hops on the kidsfoods objects, and fills UnlockManager's static purchase ids and download link
 * for the running store. iOS values are written first; on Android they are replaced by Google Play
 * or Amazon values, depending on a platform code read from Java. Once the plugin layer's network
 * check calls back, the home scene loads after a five-second wait.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{

    /// <summary>
    /// shakeIts are only hidden here; kidsfoods are animated.
    /// </summary>
    public Transform[] shakeIts, kidsfoods;

    /// <summary>
    /// The per-store values are trimmed before use, so stray whitespace entered in the Inspector is
    /// dropped.
    /// </summary>
    [Header("Download link")]
    public string ios_link = string.Empty;
    public string gp_link = string.Empty;
    public string amazon_link = string.Empty;


    [Header("ios iap id")]
    public string ios_full_version = string.Empty;
    public string ios_all_content = string.Empty;
    public string ios_all_level = string.Empty;
    public string ios_no_ads = string.Empty;

    [Header("google play iap id")]
    public string gp_full_version = string.Empty;
    public string gp_all_content = string.Empty;
    public string gp_all_level = string.Empty;
    public string gp_no_ads = string.Empty;

    [Header("amazon iap id")]
    public string amazon_full_version = string.Empty;
    public string amazon_all_content = string.Empty;
    public string amazon_all_level = string.Empty;
    public string amazon_no_ads = string.Empty;


    [Header("Other")]
    [Range(0.1f, 1f)]
    public float bgVolume = 1f;

    // Use this for initialization
    void Start()
    {
        Transform[] temps = kidsfoods;
        foreach(Transform temp in shakeIts)
        {
            temp.gameObject.SetActive(false);
        }
        for (int i = 0; i < temps.Length; i++)
        {
            Transform temp = temps[i];
            Sequence s = DOTween.Sequence();
            // Each item waits 0.2 s times its index, so with 3 items the hops start at 0, 0.2 and
            // 0.4 s. Each loop is a 0.3 s hop plus 0.35 s of rest per item, here 1.05 s.
            s.AppendInterval(0.2f*i).AppendCallback( ()=>
            {
                Sequence shakeSequence = DOTween.Sequence();
                shakeSequence.Append(temp.DOJump(temp.position, 0.2f, 1, 0.3f).SetEase(Ease.Linear)).AppendInterval(0.35f * temps.Length).SetLoops(-1);
            });
        }
        

        Application.targetFrameRate = 60;
        // Limits input to one touch at a time.
        Input.multiTouchEnabled = false;
        UnlockManager.full_version = ios_full_version.Trim();
        UnlockManager.all_content = ios_all_content.Trim();
        UnlockManager.all_level = ios_all_level.Trim();
        UnlockManager.no_ads = ios_no_ads.Trim();
        UnlockManager.downloadLink = ios_link.Trim();
        if (Application.platform == RuntimePlatform.Android)
        {
            // Reads the static platformCode field: 32 selects the Google Play values, and any
            // other code selects the Amazon ones.
            int code = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            if(code == 32)
            {
                UnlockManager.full_version = gp_full_version.Trim();
                UnlockManager.all_content = gp_all_content.Trim();
                UnlockManager.all_level = gp_all_level.Trim();
                UnlockManager.no_ads = gp_no_ads.Trim();
                UnlockManager.downloadLink = gp_link.Trim();
            }
            else
            {
                UnlockManager.full_version = amazon_full_version.Trim();
                UnlockManager.all_content = amazon_all_content.Trim();
                UnlockManager.all_level = amazon_all_level.Trim();
                UnlockManager.no_ads = amazon_no_ads.Trim();
                UnlockManager.downloadLink = amazon_link.Trim();
            }
        }

        // Loading continues only when this callback runs; msg is ignored.
        PluginManager.Instance.AddNetworkCheckCallBack(msg=>
        {
            StartCoroutine(launch());
        });
    }

    IEnumerator launch()
    {
        yield return new WaitForSeconds(5);
        // The load is started without waiting for it, and the coroutine ends right after the call.
        SceneManager.LoadSceneAsync("HomeScene");
    }
}
