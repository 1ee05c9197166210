/*
 * Plays a phone-call cutscene, then loads the car scene. The phone slides in and its call button
 * bounces until it is pressed or four seconds pass; either path runs showCall. showSlushyText and
 * showRithText then call each other in turn, each opening a speech bubble, playing a voice clip
 * and typing a line, with showSlushyCount and showRightCount choosing both the line and the next
 * step. After the third slushy line, showEndAll clears the screen, while the skip button jumps
 * straight to the cup selection scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TransitionLayer : MonoBehaviour
{
    public Transform phone;

    public Transform call;
    public Transform sms;

    public Transform endCall;

    public Transform slushy;
    public Text slushyText;
    public Transform slushyDialog;

    /// <summary>
    /// Resting position of the call button, restored after its bounce is stopped.
    /// </summary>
    Vector3 callPostion;
    public Transform right;
    public Text rightText;
    public Transform rigthDialog;


    /// <summary>
    /// Lines shown so far per speaker; each count also indexes that speaker's text, time and audio
    /// arrays.
    /// </summary>
    int showSlushyCount = 0;
    int showRightCount = 0;

    public GameObject btn_skip;

    /// <summary>
    /// Lines, typing durations in seconds (SlushyTime, rightTime) and voice clips are matched by
    /// index: three for slushy, two for right.
    /// </summary>
    string[] slushyTexts = new string[3]{
        "Pepi's Slushy Express. How can I help you?",
        "No problem. Can I have your name and address please?",
        "Okay. We'll be here just in a few minutes. Thanks for calling. Goodbye!"
    };

    string[] rithTexts = new string[2]{
        "Hi ! I`d like to order a slushy",
        "Oh,sure. This is Angle Smith. My address is number two Front Street"
    };

    float[] SlushyTime = new float[3] {3,3,5};
    float[] rightTime = new float[2] { 2, 5 };

    string[] SlushyAudio = new string[3]{
        "Voice/Pepis slushy express",
        "Voice/No problem",
        "Voice/Thanks for calling"
    };
    string[] rigthAudio = new string[2]{
        "Voice/Id like to order a slushy",
        "Voice/This is Angie Smith"
    };
    void Start()
    {
        // The skip button appears only when that preference is stored as 1.
        if (PlayerPrefs.GetInt("btn_skip", 0) == 1)
        {
            btn_skip.SetActive(true);
        }
        endCall.gameObject.SetActive(false);

        callPostion = call.position;
        var phoneEndPos = phone.position;
        // The phone starts 5.5 units to the right.
        phone.position = phoneEndPos + new Vector3(5.5f, 0, 0);
        phone.DOMove(phoneEndPos, 1.5f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            // A disabled button means the player pressed it before the slide ended, so no ringing
            // starts.
            if (!call.GetComponent<Button>().enabled) return;
            AudioManager.Instance.PlaySoundEffect("Sound/Phone waiting");
            // Both sequences use call as their id, so a single DOTween.Kill(call) in showCall
            // stops the endless bounce and the pending four-second auto answer.
            Sequence sequence = DOTween.Sequence();
            sequence.SetLoops(-1);
            sequence.Append(call.DOJump(call.position, 0.3f, 2, 1.7f))
                .AppendInterval(0.8f)
                .SetId(call);
            Sequence sequence2 = DOTween.Sequence();
            sequence2.AppendInterval(4).AppendCallback(showCall).SetId(call);
        });

        var callBtn = call.GetComponent<Button>();
        callBtn.onClick.AddListener(() =>
        {
            // Disabling the button first also tells the phone's OnComplete not to start ringing.
            callBtn.enabled = false;
            AudioManager.Instance.PlaySoundEffect("Sound/Press 1");
            showCall();
        });
        slushy.gameObject.SetActive(false);
        slushyDialog.gameObject.SetActive(false);
        right.gameObject.SetActive(false);
        rigthDialog.gameObject.SetActive(false);
    }

    void showCall()
    {
        DOTween.Kill(call);
        // The kill can interrupt a jump midway, so the stored position is put back.
        call.position = callPostion;
        call.GetComponent<Button>().enabled = false;

        sms.DOMove(sms.position + new Vector3(0, -1.5f, 0), 0.7f).SetEase(Ease.InBack);
        endCall.gameObject.SetActive(true);
        var endcallPos = endCall.position;
        endCall.position = endcallPos + new Vector3(0, -1.5f, 0);
        endCall.DOJump(endcallPos, 1.3f, 1, 0.7f).SetDelay(.25f).OnComplete(() =>
        {
            var endSlshPos = slushy.position;
            slushy.position = endSlshPos - new Vector3(2, 0, 0);
            slushy.DOMove(endSlshPos, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                showSlushyText(0);
            });

            slushy.gameObject.SetActive(true);
        });
    }

    void showEndAll()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Phone busy");

        slushy.DOMove(slushy.position - new Vector3(2, 0, 0), 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(slushy.gameObject);
        });
        right.DOMove(right.position + new Vector3(2, 0, 0), 0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(right.gameObject);
        });

        // The phone drops 6 units after 0.25 s, and the scene loads only when that move finishes.
        phone.DOMove(phone.position + new Vector3(0, -6, 0), 0.8f).SetEase(Ease.InBack).SetDelay(.25f).OnComplete(() =>
        {
            Destroy(phone.gameObject);

            SceneManager.LoadScene("CarScene");
            PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "carescene");
        });
    }

    void showSlushyText(int index)
    {
        slushyText.text = string.Empty;
        slushyDialog.localScale = Vector3.zero;
        slushyDialog.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(SlushyAudio[index]);
            // DOText types the line linearly over that line's duration.
            slushyText.DOText(slushyTexts[index], SlushyTime[index]).SetEase(Ease.Linear).OnComplete(() =>
            {
                slushyDialog.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetDelay(0.35f).OnComplete(() =>
                {
                    // showSlushyCount is read before the increment below, and showRithText calls
                    // back only after its tweens finish, by which time the count has grown. The
                    // order is: slushy 0, right enters, right 0, slushy 1, right 1, slushy 2, end.
                    if (showSlushyCount == 0)
                    {
                        var endRigthPos = right.position;
                        right.position = endRigthPos + new Vector3(2, 0, 0);
                        right.DOMove(endRigthPos, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                        {
                            showRithText(showRightCount);
                        });
                        right.gameObject.SetActive(true);
                    }
                    else if (showSlushyCount == 2)
                    {
                        showEndAll();
                    }
                    else
                    {
                        showRithText(showRightCount);
                    }
                    showSlushyCount++;
                });
            });
        });
        slushyDialog.gameObject.SetActive(true);
    }

    void showRithText(int index)
    {
        rightText.text = string.Empty;
        rigthDialog.localScale = Vector3.zero;
        rigthDialog.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(rigthAudio[index]);
            rightText.DOText(rithTexts[index], rightTime[index]).SetEase(Ease.Linear).OnComplete(() =>
            {
                rigthDialog.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).SetDelay(0.35f).OnComplete(() =>
                {
                    // Incremented before the callback, so the next right line uses the next index.
                    showRightCount++;
                    showSlushyText(showSlushyCount);
                });
            });
        });
        rigthDialog.gameObject.SetActive(true);
    }

    public void skipClick()
    {
        gotoNext();
    }

    void gotoNext()
    {
        btn_skip.SetActive(false);
        // KillAll(false) stops every tween without completing it, so no pending OnComplete, such
        // as showEndAll's scene load, fires after leaving.
        DOTween.KillAll(false);
        SceneManager.LoadScene("ChooseCup");
        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "choosecup");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
