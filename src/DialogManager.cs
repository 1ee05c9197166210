/*
 * Shows a modal dialog whose panel scales up with an overshoot on start, then takes a yes click, a
 * close click or Escape. Either answer scales the panel down, clears the shared shown flag, runs
 * the matching callback and destroys the dialog.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every dialog; it is set in Start and cleared only when a closing
    /// animation finishes.
    /// </summary>
    public static bool isDialogShow = false;
    public Transform bg;
    public Text textContent;
    /// <summary>
    /// Starts true so input is ignored until the opening tween completes; each close sets it true
    /// again, so a second press during the closing animation does nothing.
    /// </summary>
    private bool isClick = true;

    public Action yesAction;
    public Action noAction;

    void Start()
    {
        isDialogShow = true;
        bg.localScale = Vector3.zero;
        bg.DOScale(1, 0.7f).SetEase(Ease.OutBack).SetId(gameObject).OnComplete(() =>
        {
            isClick = false;
        });
    }

    void Update()
    {
        if (!isClick)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeClick();
            }
        }
    }

    public void yesClick()
    {
        if (isClick)
            return;
        isClick = true;
        bg.DOScale(0, 0.7f).SetEase(Ease.InBack).OnComplete(() =>
        {
            isDialogShow = false;
            // Passing false stops the remaining tweens tagged with this object without jumping
            // them to their end, before the object is destroyed.
            DOTween.Kill(gameObject,false);
            if (yesAction != null)
            {
                yesAction();
            }
            Destroy(gameObject);
        }).SetId(gameObject);

    }

    public void closeClick()
    {
        if (isClick)
            return;

        isClick = true;
        bg.DOScale(0, 0.7f).SetEase(Ease.InBack).OnComplete(() =>
        {
            isDialogShow = false;
            DOTween.Kill(gameObject,false);
            if (noAction != null)
            {
                noAction();
            }
            Destroy(gameObject);
        }).SetId(gameObject);

    }
}
