/*
 * Fills a set of empty shapes with water one at a time. Each time a drag of the bowl ends, the
 * bowl tips over the next shape, plays a pouring animation and grows that shape to full size.
 * DragSprite callbacks swap between the resting, carried and pouring bowl sprites. After the last
 * shape is filled the bowl leaves to the right, pourWaterEnd is invoked and the bowl object is
 * destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;



public class PourWater:MonoBehaviour
{
    public SpriteRenderer FallWater;
    public SpriteRenderer MoveWaterBowl;
    public SpriteRenderer ProuWaterBowl;
    public DragSprite moveSprite;
    public Action pourWaterEnd;

    private GameObject modle;
    private ArrayList waterInModles = new ArrayList();

    private void Start()
    {
        modle = GameObject.Find("modle");
        moveSprite.OnEndDragAction += OnEndDragAction;
        moveSprite.OnBeginDragAction += OnBeginDragAction;
        moveSprite.OnCancleDragAction += OnCancleDragAction;
       
        // GetComponentsInChildren includes modle itself, so it is skipped. Every descendant starts
        // at scale zero and is filled in the order found.
        Transform[] children=modle.GetComponentsInChildren<Transform>();
        foreach(Transform child in children)
        {
            if(child.gameObject!=modle)
            {
                child.localScale = Vector3.zero;
                waterInModles.Add(child);
            }

        }
    }
    private void Update()
    {


    }
    protected void OnBeginDragAction(DragSprite drag)
    {
        MoveWaterBowl.enabled = true;
        GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Restores the resting sprite and hides every pouring-related sprite.
    /// </summary>
    protected void OnCancleDragAction(DragSprite drag)
    {
        GetComponent<SpriteRenderer>().enabled = true;
        MoveWaterBowl.enabled = false;
        ProuWaterBowl.enabled = false;
        FallWater.enabled = false;
    }

    protected void OnEndDragAction(DragSprite drag)
    {
        var finger = GameObject.Find("finger");

        if (finger != null)
        {
            finger.transform.DOKill();
            finger.SetActive(false);
        }

        // Dragging stays off during the pour. The list must not be empty here, since indexing an
        // empty ArrayList throws.
        drag.enabled = false;
        Transform  currentWater=(Transform)waterInModles[0];
        waterInModles.RemoveAt(0);

        transform.DOKill();
        // The bowl is placed at an offset of (1.15, 3.03) from the shape and tilted to 97.6° in
        // 0.3s before pouring starts.
        transform.DOMove(currentWater.TransformPoint(Vector3.zero) + new Vector3(1.15f, 3.03f, 0f), 0.3f);
        transform.DORotate(new Vector3(0f, 0f, 97.6f), 0.3f).OnComplete(() =>
        {
            var currentY = this.transform.position.y;
            var move = DOTween.Sequence();
            // Endless bob of 0.15 units down and back, 0.8s each way, until the fill finishes.
            move.SetLoops(-1);
            move.Append(this.transform.DOMoveY(currentY - 0.15f, 0.8f));
                move.Append(this.transform.DOMoveY(currentY, 0.8f));
            GetComponent<SpriteRenderer>().enabled = false;
            MoveWaterBowl.DOFade(0f, 0.2f);
            ProuWaterBowl.enabled = true;
            ProuWaterBowl.color = new Color(ProuWaterBowl.color.r, ProuWaterBowl.color.g, ProuWaterBowl.color.b, 0f);
            ProuWaterBowl.DOFade(1f, 0.2f);
            // The stream starts with zero width and widens to 0.7 in 0.7s.
            FallWater.gameObject.transform.localScale = new Vector3(0f, 0.7f, 1f);
            //出水的声音
            AudioManager.Instance.PlayMusic("Sound/Pouring juice");
            FallWater.transform.DOScale(new Vector3(0.7f, 0.7f, 1f), 0.7f);
            // Each shape grows from zero to full size over 3s after a 0.2s delay; its completion
            // decides whether another pour follows.
            currentWater.DOScale(1f, 3f).SetDelay(0.2f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByPath("Sound/Pouring juice");
                //kill循环倒水比缩小
                move.Kill(true);
                //倒完后可以移动新的瓶子
                drag.enabled = true;
                FallWater.enabled = false;
                MoveWaterBowl.DOFade(1f, 0.2f);
                ProuWaterBowl.DOFade(0f, 0.2f);
                // With no shapes left, the bowl moves to the x of the screen's right edge, then
                // calls pourWaterEnd and destroys itself.
                if (waterInModles.Count == 0)
                {
                    drag.enabled = false;
                    //倒水完毕，播音乐 成功倒水的声音
                    //播音效 Well done
                    AudioManager.Instance.PlaySoundEffect("Voice/Well done");
                    //获取屏幕又坐标
                    Vector3 veiw = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
                    //往右边移动
                    this.GetComponent<Transform>().DOMoveX(veiw.x, 0.4f).SetEase(Ease.InExpo).OnComplete(() =>
                    {
                        if (pourWaterEnd != null)
                            pourWaterEnd();
                        Destroy(transform.gameObject);
                      
                    });
                }
                else
                {
                    //回到初始倒水位置，继续下一个瓶子
                    drag.enabled = true;
                    // Otherwise the bowl goes back to its drag start for the next shape.
                    drag.backToStart();
                }
                this.transform.DORotate(Vector3.zero, 0.3f);
            });
            // Runs when the tilt ends, before the fill completes, so the stream is visible during
            // the pour.
            FallWater.enabled = true;
        });
    }
}
