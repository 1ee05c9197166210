/*
 * Drives the refrigerator sequence through Animator triggers. showEnd opens the door and lets the
 * player drag the mould in. draEnd tucks the mould inside and closes the door, and btnClick starts
 * freezing. FrozenAnimationEnd swaps each water sprite for an ice sprite and reopens the door.
 * openActionEnd then carries the mould back out and raises frozenEnd. modleTemps, found in
 * showEnd, is shared by the later steps, and openActionEnd acts only once FrozenAnimationEnd has
 * set isFrouzen. A finger hint is tweened between steps and hidden when the player acts.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class Frouzen : MonoBehaviour
{
    private Animator _frozenAnimation;// 冰箱动画
    private GameObject modleTemps;
    /// <summary>
    /// Set only in FrozenAnimationEnd; it gates openActionEnd.
    /// </summary>
    private bool isFrouzen;

    /// <summary>
    /// Raised once the mould has jumped back out and scaled up; MakeIce assigns it in
    /// showRefigeratorEnd.
    /// </summary>
    public Action frozenEnd;

    public Transform finger;
    // Use this for initialization
    void Start()
    {
        _frozenAnimation = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showEnd()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Open and close door", 1, 0);
        _frozenAnimation.SetTrigger("open");
        modleTemps = GameObject.Find("modleTemps");
        DragSprite drag = modleTemps.GetComponent<DragSprite>();
        drag.enabled = true;
        // Subscribes with +=, so each call to showEnd adds another handler.
        drag.OnEndDragAction += draEnd;
        // The finger hint jumps from the mould toward the dragLimit object to show where to drag.
        GameManager.doJumpFinger(finger, drag.transform.position, GameObject.Find("dragLimit").transform.position, 1.4f);

    }

    protected void draEnd(DragSprite drag)
    {
        // Stops the finger tweens started by the hint before hiding it.
        DOTween.Kill(finger, false);
        finger.gameObject.SetActive(false);
        drag.enabled = false;
        if (modleTemps != null)
        {
            modleTemps.transform.SetParent(transform, true);
            GameObject refrigeratorDoor = GameObject.Find("refrigerator_door");
            // Raises every door sprite to sorting order 2, so they draw over sprites with a lower
            // order.
            SpriteRenderer[] srts = refrigeratorDoor.GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer srt in srts )
            {
                srt.sortingOrder = 2;
            }
            // The local x and y are fixed offsets inside the refrigerator; the target z takes the
            // mould's world y.
            modleTemps.transform.DOLocalJump(new Vector3(-0.04f, -0.24f, modleTemps.transform.position.y), 0.8f, 1, 0.7f);
            modleTemps.transform.DOScaleX(1.15f, 0.7f);
            // The close trigger fires only when the scale tween completes, so the door shuts after
            // the mould is in place.
            modleTemps.transform.DOScaleY(0.5f, 0.7f).OnComplete(() =>
            {
                _frozenAnimation.SetTrigger("close");
            });
        }
    }

    // 按下制冷按钮
    public void btnClick()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Press keyboard", 1, 0);
        AudioManager.Instance.PlayMusic("Sound/Freezer running", 1, true, false);//冰柜启动
        DOTween.Kill(finger, false);
        finger.gameObject.SetActive(false);
        _frozenAnimation.SetTrigger("frozen");
    }

    public void moveToCenterend()
    {
        // Subtracting (-0.5, 0.8, 0) puts the finger 0.5 to the right of the button and 0.8 below
        // it.
        GameManager.doUpdownFinger(finger, 
            GameObject.Find("refrigerator_btn").transform.position - new Vector3(-0.5f, 0.8f, 0));
    }

    public void closeEnd()
    {
        //移动到中间
        _frozenAnimation.SetTrigger("moveToCenter");
    }

    // 冰箱按钮动画播放完成
    public void FrozenAnimationEnd()
    {
        AudioManager.Instance.StopMusicByPath("Sound/Freezer running");
        AudioManager.Instance.PlaySoundEffect("Sound/Ding", 1, 0);//叮叮声 
        isFrouzen = true;
        GameObject modle = GameObject.Find("modle");
        // The result includes modle itself, which the check below skips; every other child needs a
        // SpriteRenderer with a sprite.
        Transform[] childs = modle.GetComponentsInChildren<Transform>();
        foreach (Transform tChild in childs)
        {
            if (tChild.gameObject != modle)
            {
                SpriteRenderer water = tChild.GetComponent<SpriteRenderer>();
                string tWaterName = water.sprite.name;
                // Example: for modle_index 0 and a sprite named water_1, the path becomes
                // MakeIce/1/ice_1.png.
                string newIceName = tWaterName.Replace("water", "ice");
                string path = string.Format("MakeIce/{0}/{1}.png", GameManager.Instance.modle_index + 1, newIceName);
                // The ice copy is built in the load callback, cloned from the water object at
                // sorting order 3, and fades in over 1.5 s while the water fades out.
                ResourcesLoader.Instance.loadStreamingAssets<Sprite>(path, (UnityEngine.Object obj) =>
                {
                    GameObject newIceObj = GameObject.Instantiate(water.gameObject);
                    newIceObj.name = newIceName;
                    newIceObj.transform.SetParent(modle.transform, true);
                    newIceObj.transform.position = water.transform.position;
                    newIceObj.transform.localScale = Vector3.one;
                    SpriteRenderer iceRenderer = newIceObj.GetComponent<SpriteRenderer>();
                    iceRenderer.sprite = (obj as Sprite);
                    Color color = iceRenderer.color;
                    color.a = 0;
                    iceRenderer.sortingOrder = 3;
                    iceRenderer.color = color;
                    iceRenderer.DOFade(1f, 1.5f);
                    water.DOFade(0f, 1.5f);
                } );
            }
        }

        // The door reopens right away, without waiting for the loads or fades.
        _frozenAnimation.SetTrigger("open");

    }

    // 冰箱动画播放完成
    public void openActionEnd()
    {
        // Both checks are needed: modleTemps is set in showEnd, and isFrouzen is set only after
        // freezing.
        if (modleTemps != null && isFrouzen)
        {
            AudioManager.Instance.PlaySoundEffect("Voice/Well done", 1, 0);
            // Reparents the mould with its world position kept, then jumps it to rootContainer's
            // origin.
            modleTemps.transform.SetParent(GameObject.Find("rootContainer").transform, true);
            modleTemps.transform.DOLocalJump(Vector3.zero, 0.8f, 1, 0.7f);
            modleTemps.transform.DOScaleX(1.3f, 0.7f);
            modleTemps.transform.DOScaleY(1.3f, 0.7f).OnComplete(() =>
            {
                if(frozenEnd != null)
                {
                    frozenEnd();
                }
            });
        }
    }
}
