/*
 * Pours the chosen flavor into the cup. While a pour is held, a stream sprite scales in and swaps
 * between two frames, and a shader fill layer rises in Update. addFlavor starts the stream and,
 * when the flavor differs from the last one, stacks a new fill layer under the cup. stopAddFlavor
 * hides the stream and pauses filling. The shared currentHeight carries over between layers. When
 * it reaches 1, pouring ends for good: isEnd blocks later calls and endAddFlavor is raised.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class AddFlavor : MonoBehaviour
{
    /// <summary>
    /// Raised only from Update when the fill height first reaches 1; ChooseFlavor assigns it in its
    /// Start.
    /// </summary>
    public System.Action endAddFlavor;

    /// <summary>
    /// Keeps loaded sprites by path, so the frame swaps every 0.15 seconds reuse one asset instead
    /// of loading it again.
    /// </summary>
    private Hashtable fallSpriteCache = new Hashtable();
    private int currentChooseIndex = 0;
    private Material currenMaterail;
    private int preAddIndex = -1;
    private bool isAdd = false;
    /// <summary>
    /// Fill level in shader units, 0 empty to 1 full; shared by every spawned layer and never reset
    /// here.
    /// </summary>
    private float currentHeight;
    public SpriteRenderer cupFallAniation;
    public GameObject cup;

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

    // Use this for initialization
    void Start()
    {
        // Zero X scale keeps the stream invisible until addFlavor grows it to full size.
        cupFallAniation.transform.localScale = new Vector3(0, 1, 1);

    }

    public void addFlavor(int index)
    {
        if (isEnd)
        {
            return;
        }

        currentChooseIndex = index;
        AudioManager.Instance.PlayMusic("Sound/Pouring juice", 1f, true, false);
        string fallPath = "fruit juice_animation/" + GameManager.Instance.flavorNames[currentChooseIndex];
        // Frame paths are the flavor base plus a digit, so the loop alternates between frames "0"
        // and "1".
        cupFallAniation.sprite = getSprite(fallPath + 0);
        // The scale tween and the endless frame loop both use cupFallAniation as their id, so one
        // DOTween.Kill on it in stopAddFlavor or Update stops both.
        cupFallAniation.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
        {
            DOTween.Sequence().AppendCallback(() =>
            {
                cupFallAniation.sprite = getSprite(fallPath + 1);
            }).AppendInterval(0.15f).AppendCallback(() =>
            {
                cupFallAniation.sprite = getSprite(fallPath + 0);
            }).AppendInterval(0.15f).SetId(cupFallAniation).SetLoops(-1);
        }).SetId(cupFallAniation);

        // Pouring the same flavor again keeps the current material. A new flavor spawns a layer
        // whose top and bottom both start at currentHeight, so it starts with zero thickness on
        // top of the earlier layers.
        if (preAddIndex != currentChooseIndex)
        {
            GameObject inCupObjects = Resources.Load("inCupPrefab") as GameObject;
            GameObject tem = UnityEngine.Object.Instantiate(inCupObjects);
            tem.transform.SetParent(cup.transform);
            tem.transform.localScale = Vector3.one;
            SpriteRenderer render = tem.GetComponent<SpriteRenderer>();
            render.sprite = getSprite("slushy/" + GameManager.Instance.flavorNames[currentChooseIndex] + "_down");

            currenMaterail = render.material;
            currenMaterail.SetFloat("_topHeigth", currentHeight);
            currenMaterail.SetFloat("_bottomHeigth", currentHeight);
            tem.transform.localPosition = Vector3.zero;

        }

        preAddIndex = currentChooseIndex;
        isAdd = true;
    }

    bool isEnd = false;

    public void stopAddFlavor()
    {
        if (isEnd)
        {
            return;
        }

        AudioManager.Instance.StopMusicByPath("Sound/Pouring juice");

        DOTween.Kill(cupFallAniation);
        cupFallAniation.transform.localScale = new Vector3(0, 1, 1);
        isAdd = false;
    }

    void Update()
    {
        if (isAdd == true && currenMaterail != null && isEnd == false)
        {
            // Rises 1/20 per second, so pouring from empty fills in 20 seconds; holding 5 seconds
            // adds 0.25.
            currentHeight += Time.deltaTime / 20;
            currenMaterail.SetFloat("_topHeigth", currentHeight);
            if (currentHeight >= 1)
            {
                isAdd = false;
                DOTween.Kill(cupFallAniation);
                cupFallAniation.gameObject.SetActive(false);
                isEnd = true;
                if (endAddFlavor != null)
                {
                    endAddFlavor();
                }
            }
        }
    }
}
