/*
 * Runs the cup-choosing screen. Start finds scene objects by name, hides the cup and next button,
 * turns input off, and calls show, which slides the scroll list in and turns input back on when it
 * lands. Each chooseCUp call turns input off again, plays a random voice line, slides the next
 * button in on the first pick, and brings the chosen cup sprite in with a jump from off screen.
 * Input returns only when that jump ends. The chosen resource path is written to
 * GameManager.Instance.cupPath, and nextbtnClick loads ChooseFlavor.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChooseCup : MonoBehaviour
{
    public Transform finger;

    GameObject cup;
    GameObject cupImage;
    GameObject btn_next;
    public AudioClip bgMusic;
    Vector3 cupPos;
    Vector3 posLeft;
    /// <summary>
    /// Holds the same EventSystem as _current; show re-enables input through this field, and
    /// chooseCUp uses the other one.
    /// </summary>
    EventSystem _currenEventSytem;
    ScrollRect rect;

    string[] chooseSounds = new string[] { "Great choice", "Wow you are very talented", "Good", "Sweet","Nice", "Fabulous", "Good" };

    EventSystem _current;
    // Use this for initialization
    void Start()
    {
        ModuleManager.Instance.EnterModule("food1.0_core_rainbowslushy", false);
		GameManager.Instance.resetSlushy ();
        this._current = EventSystem.current;
        AudioManager.Instance.PlaySoundEffect("Sound/See all those fancy cups");
        AudioManager.Instance.PlaySoundEffect("Sound/Slide the sight");

        rect = GameObject.Find("chooseCupView").GetComponent<ScrollRect>();

        _currenEventSytem = EventSystem.current;
        cupImage = GameObject.Find("cupImage");

        cup = GameObject.Find("cup");
        if (cup != null)
        {
            cupPos = cup.GetComponent<Transform>().position;
            cup.SetActive(false);

            //init cup pos
            var botLeftPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
            var imageSize = cup.GetComponent<SpriteRenderer>().bounds.size;

            // Half the sprite's size beyond the bottom-left screen corner on each axis puts the
            // cup fully off screen. For example, corner (-5, -3) and size 2×4 give (-6, -5),
            // keeping the cup's original z.
            posLeft = new Vector3(botLeftPos.x - imageSize.x * 0.5f, botLeftPos.y - imageSize.y * 0.5f, cupPos.z);
        }

        btn_next = GameObject.Find("btn_next");
        if (btn_next != null)
        {
            btn_next.SetActive(false);
        }
        // Input stays off until show's slide-in finishes, so no cup can be picked while the list
        // moves.
        _currenEventSytem.enabled = false;

        rect.gameObject.SetActive(false);
        show();
    }

    //show
    void show()
    {
        rect.gameObject.SetActive(true);
        // The content is shifted 2000 units left and then tweened to x = 0 over 1.5 s, so the
        // tween ends at 0 whatever x it started from.
        rect.content.anchoredPosition = rect.content.anchoredPosition + new Vector2(-2000, 0);
        rect.content.DOAnchorPosX(0, 1.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            GameManager.doUpdownFinger(finger, finger.position);
            _currenEventSytem.enabled = true;
            if(bgMusic!=null)
                AudioManager.Instance.PlayBgMusic(bgMusic, true);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void chooseCUp(int index)
    {
        DOTween.Kill(finger);
        finger.gameObject.SetActive(false);
        _current.enabled = false;
        AudioManager.Instance.PlaySoundEffect("Sound/Slushy cup");
        int ind = Random.Range(0, chooseSounds.Length-1);
        AudioManager.Instance.PlaySoundEffect("Voice/"+chooseSounds[ind]);

        //move next button in
        if (btn_next != null && !btn_next.activeSelf)
        {
            var targPos = btn_next.transform.position;
            btn_next.transform.position = targPos + new Vector3(1.1f, 0, 0);
            btn_next.SetActive(true);
            btn_next.transform.DOMove(targPos, 0.7f).SetEase(Ease.InOutBack);
        }

        if (cup != null)
        {
            string path = "decorative pattern/" + index;
            // A cup already on screen is first thrown 5 units right with a back ease, and only its
            // callback swaps the sprite and jumps it in. Otherwise the swap and jump happen at
            // once.
            if (cup.activeSelf)
            {
                cup.transform.DOMove(cup.transform.position + new Vector3(5, 0, 0), 0.8f).SetEase(Ease.InBack).
                    OnComplete(() =>
                    {
                        Sprite cupSprite = Resources.Load<Sprite>("decorative pattern/" + index);
                        cupImage.GetComponent<SpriteRenderer>().sprite = cupSprite;
                        // cup pos init
                        cup.transform.position = posLeft;
                        cup.SetActive(true);
                        // Jumps to the saved position with power 5 and one hop over 0.7 s. Input
                        // is re-enabled only here, so a new pick cannot start mid-animation.
                        cup.transform.DOJump(cupPos, 5, 1, 0.7f).OnComplete(() =>
                        {
                            _current.enabled = true;
                        });
                    });
            }
            else
            {
                Sprite cupSprite = Resources.Load<Sprite>("decorative pattern/" + index);
                cupImage.GetComponent<SpriteRenderer>().sprite = cupSprite;
                // cup pos init
                cup.transform.position = posLeft;
                cup.SetActive(true);
                cup.transform.DOJump(cupPos, 5, 1, 0.7f).OnComplete(() =>
                {
                    _current.enabled = true;
                });
            }


            // Stored as soon as a cup is picked, before any animation ends; index 3, for example,
            // gives "decorative pattern/3".
            GameManager.Instance.cupPath = path;
        }
    }


    public void nextbtnClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Click button");

        SceneManager.LoadScene("ChooseFlavor");
    }

    void initChooseView()
    {

    }

}
