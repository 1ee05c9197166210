/*
 * Scales the background in with a bounce, then accepts one yes or close tap; either shrinks it,
 * runs showEnd and destroys the popup, and yes also saves a PlayerPrefs flag and calls the SDK
 * rating.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RetausManager : MonoBehaviour
{
    public Transform bg;
    /// <summary>
    /// Starts true so taps are ignored until the opening tween completes, and is set back to true
    /// on the first tap so later taps are dropped.
    /// </summary>
    bool isClick = true;
    public Action showEnd;

    // Start is called before the first frame update
    void Start()
    {
        bg.localScale = Vector3.zero;
        bg.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(gameObject).OnComplete(() =>
        {
            isClick = false;
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void yesClick()
    {
        if (isClick)
        {
            return;
        }

        isClick = true;

        PlayerPrefs.SetInt("isGotoRetaus", 1);
        PlayerPrefs.Save();
        
        bg.DOScale(0, 0.7f).SetEase(Ease.InBack).SetId(gameObject).OnComplete(() =>
        {
            // Every tween here carries this GameObject as its id, so this clears them before
            // destruction.
            DOTween.Kill(gameObject);
            showEnd?.Invoke();
            Destroy(gameObject);
        });
        // Runs at once, not after the closing animation.
        PluginManager.Instance.internalSDk.rateUs();
    }
    
    public void closeClick()
    {
        if (isClick)
        {
            return;
        }

        isClick = true;

        bg.DOScale(0, 0.7f).SetEase(Ease.InBack).SetId(gameObject).OnComplete(() =>
        {
            DOTween.Kill(gameObject);
            showEnd?.Invoke();
            Destroy(gameObject);
        });
    }
}
