/*
 * Runs the flavor choice scene. Start finds each flavor machine by a name from GameManager and
 * wires its press and release to AddFlavor through addFlavor and stopAddFlavor. If a newly made
 * flavor is waiting, it plays the unlock sequence; otherwise it slides the machine strip in and
 * shows the cup. The unlock goes pour, then the animator, then startFall, whose tweens fill the
 * machine and close the lid. The animator's "moveBack" leads to moveBackEnd and then showCup.
 * AnimationCotroll forwards pourStart and moveBackEnd to startFall and moveBackEnd. Input is
 * switched off through the EventSystem during each transition. When AddFlavor reports a full cup,
 * endAddFlavor captures the cup and loads DecorationLayer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;

public class ChooseFlavor : MonoBehaviour
{

    /// <summary>
    /// One FlavorItem per flavor name, in the order of GameManager.flavorNames, so any index from
    /// the scroll view or willUnlockIndex selects the matching item.
    /// </summary>
    private ArrayList allItems = new ArrayList();
    /// <summary>
    /// Index of the flavor from getWillUnlockFlavor, or -1 when none; pour and startFall animate
    /// the machine only when it is set.
    /// </summary>
    private int willUnlockIndex = -1;
    public Animator _animtionControll;
    private Hashtable fallSpriteCache = new Hashtable();
    public GameObject rootContainer;
    public CanvasScaler _canvas;
    private ScollViewChange scollChange;
    //添加点击，当滚动条在滚动的时候，禁止添加类型
    private EventSystem _currenEventSytem;

    private GameObject cup;
    private AddFlavor m_addFlavor;
    /// <summary>
    /// Machine whose button may pour; set by the scroll view's end callback, or to willUnlockIndex
    /// in moveBackEnd.
    /// </summary>
    private int currentChooseIndex = 0;
    private GameObject cupDecoration;

    Sprite getSprite(string path)
    {
        Sprite tem;
        if (fallSpriteCache.Contains(path))
        {
            tem = (Sprite)fallSpriteCache[path];
        }
        else
        {
            tem = Resources.Load<Sprite>(path);
            fallSpriteCache.Add(path, tem);
        }
        return tem;
    }

    void Start()
    {
        cupDecoration = GameObject.Find("cupDecoration");
        cupDecoration.SetActive(false);
        _animtionControll.enabled = false;
        _currenEventSytem = EventSystem.current;

        // A root kept in GameManager replaces this scene's own container, and its scaler is
        // pointed at this scene's canvas.
        GameObject selfCupObjects = GameManager.Instance.getCupFlavorRoot();
        if (selfCupObjects != null)
        {
            Destroy(rootContainer);
            rootContainer = selfCupObjects;
            rootContainer.SetActive(true);
            rootContainer.GetComponent<Native2DLayerScaler>().referenceCanvas = _canvas;
        }

        // Must run after the swap so that m_addFlavor and cup belong to the root actually in use.
        m_addFlavor = rootContainer.GetComponent<AddFlavor>();
        m_addFlavor.endAddFlavor = endAddFlavor;
        cup = m_addFlavor.cup;
        cup.SetActive(false);

        scollChange = GameObject.Find("chooseFlavorView").GetComponent<ScollViewChange>();

        string[] itmeNames = GameManager.Instance.flavorNames;
        foreach (string itemName in itmeNames)
        {
            // Each flavor name must match an object in the scene that carries a FlavorItem, or the
            // next line throws.
            GameObject temObject = GameObject.Find(itemName);

            FlavorItem temScript = temObject.GetComponent<FlavorItem>();

            TouchEvent btn = temScript.GetComponentInChildren<TouchEvent>();
            btn.touchDown = addFlavor;
            btn.touchUp = stopAddFlavor;


            // A made flavor is unlocked at once. Any other gets a click handler that turns off
            // input, pulses the button and, after 0.5 + 0.5 + 0.7 = 1.7 seconds, calls
            // chooseFlavor.
            if (GameManager.Instance.isFlavorMade(itemName) == true)
            {
                temScript.unLockItem();
            }
            else
            {
                ToolIconButton toolBtn = temScript.GetComponent<ToolIconButton>();
                // Copies the loop variable so each click handler keeps its own flavor name.
                string tempName = itemName;
                toolBtn.onClickEvent.AddListener(() =>
                {
                    _currenEventSytem.enabled = false;
                    AudioManager.Instance.PlaySoundEffect("Sound/Click button");
                    DOTween.Sequence().Append(toolBtn.transform.DOScale(1.07f, 0.5f)).Append(toolBtn.transform.DOScale(1, 0.5f)).AppendInterval(0.7f).AppendCallback(() =>
                   {
                       chooseFlavor(tempName);
                   });
                });
            }


            allItems.Add(temScript);
        }

        string willUnlock = GameManager.Instance.getWillUnlockFlavor();
        // Unlock path: jump the scroll view to the new flavor without animation and start pour.
        // Otherwise the strip starts 2000 units left, slides back over 1.5 seconds, and then
        // showCup runs.
        if (willUnlock != string.Empty)
        {
            AudioManager.Instance.PlaySoundEffect("Voice/Slowly pour the slushy into the machine");
            for (int i = 0; i < itmeNames.Length; i++)
            {
                if (itmeNames[i] == willUnlock)
                {
                    willUnlockIndex = i;
                    scollChange.showIndex(i, false);
                }
            }
            pour();
        }
        else
        {
            _currenEventSytem.enabled = false;
            AudioManager.Instance.PlaySoundEffect("Sound/Slide the sight");
            AudioManager.Instance.PlaySoundEffect("Voice/Add different flavors of slushy to your cup");
            scollChange.Content.anchoredPosition -= new Vector2(2000, 0);
            scollChange.Content.DOAnchorPosX(0, 1.5f, false).SetEase(Ease.Linear).OnComplete(showCup);
        }

        // Any scroll movement disables pouring on every machine; when it settles, the landed index
        // becomes the choice and enableFallItem re-enables only that machine.
        scollChange.changeAction = () =>
        {
            foreach (FlavorItem item in allItems)
            {
                item.setCanFall(false);
            }
        };

        scollChange.chengeEndAction = (index) =>
        {
            currentChooseIndex = index;
            enableFallItem();
        };
    }

    private void showCup()
    {

        cup.SetActive(true);

        GameObject cupImageContain = GameObject.Find("cupImage");
        Sprite sprite = Resources.Load<Sprite>(GameManager.Instance.cupPath);
        cupImageContain.GetComponent<SpriteRenderer>().sprite = sprite;

        Vector3 cupPos = cup.transform.position;
        // The cup starts offset by (-3, -4) and makes one hop of height 2 back to its place in 0.8
        // seconds; input returns only when it lands.
        cup.transform.position = cupPos + new Vector3(-3f, -4, 0);

        cup.transform.DOJump(cupPos, 2, 1, 0.8f).OnComplete(() =>
        {
            _currenEventSytem.enabled = true;
            enableFallItem();
        });

    }

    /// <summary>
    /// Clears all machines first, then enables only the current one if its flavor is made; an index
    /// of -1 leaves them all disabled.
    /// </summary>
    public void enableFallItem()
    {
        foreach (FlavorItem item in allItems)
        {
            item.setCanFall(false);
        }

        if (currentChooseIndex != -1)
        {
            FlavorItem temItem = (FlavorItem)allItems[currentChooseIndex];
            if (temItem.isUnlock() == true)
            {
                temItem.setCanFall(true);
            }

        }
    }



    public void pour()
    {
        // Input stays off from here until showCup's jump ends after the move back.
        _currenEventSytem.enabled = false;
        GameObject flavorInMachie = GameObject.Find("flavorInBlendCup");
        AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out", 0.7f);
        if (willUnlockIndex != -1)
        {
            flavorInMachie.GetComponent<Image>().sprite = Resources.Load<Sprite>(
                "mixThings/Slushy_animation/" + GameManager.Instance.flavorNames[willUnlockIndex] + 0
            );
            // Opens the lid of the machine being unlocked over 0.5 seconds; startFall later closes
            // it again.
            RectTransform jidongyonggai = ((FlavorItem)allItems[willUnlockIndex]).transform.Find("machine_lid").GetComponent<RectTransform>();
            jidongyonggai.DOLocalRotate(new Vector3(0, 0, 93.67065f), 0.5f);
            jidongyonggai.DOAnchorPos(new Vector2(-121, 336), 0.5f);

            AudioManager.Instance.PlaySoundEffect("Sound/Open lid");
        }
        // The animator is enabled only to play a triggered clip; startFall and moveBackEnd disable
        // it again when the clip hands control back.
        _animtionControll.enabled = true;
        _animtionControll.SetTrigger("pourTomachie");
    }

    public void startFall()
    {
        _animtionControll.enabled = false;

        if (willUnlockIndex != -1)
        {
            // A new object serves only as the tween id of the frame loop, so the Kill below stops
            // that loop alone.
            System.Object fallActionId = new GameObject();
            string fallPath = "fruit juice_animation/" + GameManager.Instance.flavorNames[willUnlockIndex];
            GameObject fallCup = GameObject.Find("fallCup");

            Image flalImage = fallCup.GetComponent<Image>();
            flalImage.sprite = getSprite(fallPath + 0);

            // The stream appears by growing its X scale, then swaps frames every 0.15 seconds
            // until it is killed.
            fallCup.transform.DOScaleX(1, 0.5f).OnComplete(() =>
            {
                DOTween.Sequence().AppendCallback(() =>
                {
                    flalImage.sprite = getSprite(fallPath + 1);
                }).AppendInterval(0.15f).AppendCallback(() =>
                {
                    flalImage.sprite = getSprite(fallPath + 0);
                }).AppendInterval(0.15f).SetId(fallActionId).SetLoops(-1);
            });


            FlavorItem unlockItem = (FlavorItem)allItems[willUnlockIndex];
            unlockItem.enableFlavor();

            // The juice in the machine starts 211 units low and rises to 0 over 5 seconds, the
            // same time the blend cup's contents take to move, so both finish together.
            RectTransform flavonInMechine = unlockItem.FlavorInMachie.GetComponent<RectTransform>();
            Vector2 flavorPos = flavonInMechine.anchoredPosition;
            flavorPos.y = -211;
            flavonInMechine.anchoredPosition = flavorPos;

            flavonInMechine.DOAnchorPosY(0, 5);
            AudioManager.Instance.PlayMusic("Sound/Pouring juice", 1f, true, false);
            RectTransform flavorInBlendCup = GameObject.Find("flavorInBlendCup").GetComponent<RectTransform>();
            // Once poured, the blend cup slides 150 units right after 0.3 seconds and is
            // destroyed, then saveFlavorMade runs; the stream loop is killed and both the stream
            // and the contents are destroyed at once.
            flavorInBlendCup.DOAnchorPos(new Vector2(-50, -258), 5).OnComplete(() =>
            {
                RectTransform blendCup = GameObject.Find("blendCup").GetComponent<RectTransform>();
                blendCup.DOAnchorPosX(blendCup.anchoredPosition.x + 150, 0.7f).SetEase(Ease.InExpo).SetDelay(0.3f).OnComplete(() =>
                 {
                     Destroy(blendCup.gameObject);
                     GameManager.Instance.saveFlavorMade();
                 });
                blendCup.DOLocalRotate(Vector3.zero, 0.4f).SetDelay(0.3f);
                DOTween.Kill(fallActionId, false);
                Destroy(fallCup);
                Destroy(flavorInBlendCup.gameObject);

                AudioManager.Instance.StopMusicByPath("Sound/Pouring juice");
                AudioManager.Instance.PlaySoundEffect("Sound/Open lid");

                RectTransform jidongyonggai = unlockItem.transform.Find("machine_lid").GetComponent<RectTransform>();
                // The lid closes after 0.8 seconds. Then the item unlocks, particles and sound
                // play, and 1.5 seconds later the animator's "moveBack" runs, which ends in
                // moveBackEnd.
                jidongyonggai.DOLocalRotate(Vector3.zero, 0.8f).SetEase(Ease.InExpo).SetDelay(0.8f).OnComplete(() =>
                 {
                     unlockItem.unLockItem();
                     GameObject.Find("startParticle").GetComponent<Particle2DUGUI>().Play();
                     AudioManager.Instance.PlaySoundEffect("Sound/all star");

                     Sequence seq = DOTween.Sequence();
                     seq.AppendInterval(1.5f).AppendCallback(() =>
                     {
                         _animtionControll.enabled = true;
                         _animtionControll.SetTrigger("moveBack");
                     });

                 });
                jidongyonggai.DOAnchorPos(new Vector2(0, 170), 0.8f).SetEase(Ease.InExpo).SetDelay(0.8f);
            });
        }

    }

    public void moveBackEnd()
    {
        _animtionControll.enabled = false;
        // Selects the machine just unlocked, so the enableFallItem run by showCup lets it pour.
        currentChooseIndex = willUnlockIndex;
        showCup();
    }

    public void chooseFlavor(string fruitName)
    {
        GameManager.Instance.currentFlavor = fruitName;
        // Keeps the current container in GameManager before MakeIce loads.
        GameManager.Instance.saveCupFlavor(rootContainer);
        SceneManager.LoadScene("MakeIce");

        PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "makeice");
    }

    public void addFlavor()
    {
        // Freezes the scroll rect while pouring so the chosen machine can't change mid-pour;
        // stopAddFlavor frees it again.
        scollChange.Rect.enabled = false;
        m_addFlavor.addFlavor(currentChooseIndex);
    }

    public void stopAddFlavor()
    {
        scollChange.Rect.enabled = true;
        m_addFlavor.stopAddFlavor();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void endAddFlavor()
    {
        AudioManager.Instance.StopMusicByPath("Sound/Pouring juice");

        Transform cupTransform = cup.transform;
        AudioManager.Instance.PlaySoundEffect("Voice/Good job");
        // The cup is captured through CameraIncup while still active; it is hidden a few lines
        // later, and the texture fills cupFlavorDecoration.
        Texture2D cupTexture = SaveFile.saveImage(cupTransform.TransformPoint(Vector3.zero),
              new Vector2(298, 441), GameObject.Find("CameraIncup").GetComponent<Camera>(), "slusy.png");


        _currenEventSytem.enabled = false;
        cupDecoration.SetActive(true);
        GameObject cupDecorationImage = GameObject.Find("cupDecorationImage");
        cupDecorationImage.GetComponent<Image>().sprite = GameObject.Find("cupImage").GetComponent<SpriteRenderer>().sprite;
        cup.SetActive(false);
        GameManager.Instance.resetSlushy();
        GameObject temIMageContain = GameObject.Find("cupFlavorDecoration");
        temIMageContain.GetComponent<RawImage>().texture = cupTexture;

        // The decoration hops to the world origin and grows to 1.3 over 0.7 seconds; 2.5 seconds
        // after that, DecorationLayer loads.
        cupDecoration.transform.DOJump(Vector3.zero, 2, 1, 0.7f);
        cupDecoration.transform.DOScale(new Vector3(1.3f, 1.3f, 1), 0.7f).OnComplete(() =>
        {
            GameObject.Find("startParticle2").GetComponent<Particle2DUGUI>().Play();
            AudioManager.Instance.PlaySoundEffect("Sound/all star");
            DOTween.Sequence().AppendInterval(2.5f).AppendCallback(() =>
            {
                SceneManager.LoadScene("DecorationLayer");
                PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "decorationlayer");
            });

        });

    }

    private void initChooseView()
    {

    }
}
