/*
 * Runs the title screen. On start it plays music and a voice line and slides the car in. It then
 * flies and spins the logo in and finally reveals the play and shop buttons, each stage starting
 * when the previous tween completes. The click handlers play a click sound and then load the next
 * scene, add the shop or restore prefab under the Canvas, or open the download link. Escape opens
 * a quit dialog, guarded by DialogManager's static flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class HomeScene : MonoBehaviour
{
    public Transform car;
    public Transform logo;
    public Transform btn_shop, btn_play;

    public AudioClip bgMusic;

    // Use this for initialization
    void Start()
    {
        Invoke("showAds", 0.2f);
        ModuleManager.Instance.EnterModule("food1.0_home", false);
        if (bgMusic != null)
        {
            AudioManager.Instance.PlayBgMusic(bgMusic, true);
        }
        AudioManager.Instance.PlaySoundEffect("Voice/Frozen Slushy", 1, 0);
        // The logo and buttons stay hidden until their turn in the chained intro.
        logo.gameObject.SetActive(false);
        btn_shop.gameObject.SetActive(false);
        btn_play.gameObject.SetActive(false);

        Vector3 tPos = car.position;
        // The car starts 4 units to the right and tweens back over 0.8 s with an overshoot.
        car.position += new Vector3(4, 0, 0);
        car.DOMove(tPos, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            logo.gameObject.SetActive(true);
            Vector3 tLogoPos = logo.position;
            Vector3 offLogo = new Vector3(4, 1.5f, 0 );
            // The logo starts offset by (4, 1.5) at 40% scale, then eases to its saved place and
            // full size in 1 s.
            logo.position = logo.position + offLogo;
            logo.localScale = new Vector3( 0.4f, 0.4f, 1);
            logo.DOMove( tLogoPos, 1).SetEase( Ease.OutExpo);
            logo.DOScale(Vector3.one, 1).SetEase(Ease.Linear).OnComplete(()=>
            {
                // Only x and y grow from 0; z scale stays 1.
                btn_play.localScale = new Vector3(0, 0, 1);
                btn_play.gameObject.SetActive(true);
                btn_play.DOScale(Vector3.one, 0.5f);

                Vector3 btnShopOffset = new Vector3(0, 4, 0);
                // The shop button is moved 4 units down, then jumps back to its original position
                // with a 3.5 jump height over 1 s.
                btn_shop.position = btn_shop.position - btnShopOffset;
                btn_shop.gameObject.SetActive(true);
                btn_shop.DOJump(btn_shop.position + btnShopOffset, 3.5f, 1, 1f);
            });

            // This runs alongside the move and scale: four 0.25 s half-turns about z give two full
            // spins in 1 s, and the whole sequence is eased by OutExpo.
            Sequence s = DOTween.Sequence();
            s.Append(logo.DORotate(new Vector3(0, 0, 180), 0.25f).SetEase(Ease.Linear))
                .Append(logo.DORotate(new Vector3(0, 0, 360), 0.25f).SetEase(Ease.Linear))
                .Append(logo.DORotate(new Vector3(0, 0, 180), 0.25f).SetEase(Ease.Linear))
                .Append(logo.DORotate(new Vector3(0, 0, 360), 0.25f).SetEase(Ease.Linear))
                .SetEase(Ease.OutExpo);
        });
    }

    public void showAds()
    {
    }

    public void playClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1, 0);
        // Input is off for the 0.5 s before the scene loads, so the button can't be pressed again.
        EventSystem.current.enabled = false;
        Invoke("gotoPHone", 0.5f);
    }

    public void gotoPHone()
    {
        SceneManager.LoadScene("PhonePage");
        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "phonepage");
    }

    public void shopClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1, 0);
        GameObject shopUI = Object.Instantiate(Resources.Load("UI/storePrefab") as GameObject);
        shopUI.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    public void privacyClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1, 0);
        // Opens the per-store download link that LoadingScene stored.
        Application.OpenURL(UnlockManager.downloadLink);
    }


    public void retausClicl()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1, 0);
        GameObject reteusUI = Instantiate(Resources.Load("UI/reteusPrefab") as GameObject);
        reteusUI.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // The static flag stops repeated Escape presses from stacking dialogs.
            if (!DialogManager.isDialogShow)
            {
                DialogManager.isDialogShow = true;
                DialogManager dialog = (GameObject.Instantiate(Resources.Load("UI/DailogPrefab")) as GameObject).GetComponent<DialogManager>();
                dialog.transform.SetParent(GameObject.Find("Canvas").transform, false);
                dialog.transform.position = Vector3.zero;
                dialog.transform.localScale = Vector3.one;
                // Confirming quits through the plugin layer.
                dialog.yesAction = () =>
                {
                    PluginManager.Instance.QuitGame();
                };
            }
        }
    }
}
