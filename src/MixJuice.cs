/*
 * Runs the step where fruit and ice are added to a blender cup and a blender is then picked. Start
 * hides the pieces and chains timed entrances: the cup jumps in, then the fruit and ice bowls
 * slide in already filled. Dropping a dragged bowl runs moveEnd, which starts its Animator;
 * hideBowl then moves the contents into the cup and sends the bowl off. addCount counts finished
 * bowls, and at two a popup offers two blenders, whose Blend component is hooked to the end of the
 * cup's drag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class MixJuice : MonoBehaviour
{
    public Transform fruitBowl;
    public Transform iceBowl;
    public Transform blenderCup;
    public Transform finger;

    /// <summary>
    /// Blender instance created in chooseTools once a choice is made.
    /// </summary>
    GameObject m_blener;

    /// <summary>
    /// Bowl whose drop is being handled; set in moveEnd and read by hideBowl 1.4 s later.
    /// </summary>
    Transform hideNode;

    /// <summary>
    /// Blender choice popup; null once a choice has been made.
    /// </summary>
    GameObject chooseTool;
    /// <summary>
    /// Number of bowls fully emptied and destroyed; reaching 2 opens the blender popup.
    /// </summary>
    int addCount = 0;
    /// <summary>
    /// Set by the first chooseTools call so later clicks return early.
    /// </summary>
    bool isChoose;
    void Start()
    {
        // The cup only becomes draggable after a blender has been chosen.
        blenderCup.GetComponent<DragSprite>().enabled = false;
        fruitBowl.gameObject.SetActive(false);
        iceBowl.gameObject.SetActive(false);

        // Both bowls share one handler, which tells them apart by the dragged object's name.
        fruitBowl.GetComponent<DragSprite>().OnEndDragAction += moveEnd;
        iceBowl.GetComponent<DragSprite>().OnEndDragAction += moveEnd;

        fruitBowl.GetComponent<Animator>().enabled = false;
        iceBowl.GetComponent<Animator>().enabled = false;
        blenderCup.gameObject.SetActive(false);
        onEnterShow();

    }

    void onEnterShow ()
    {
        // The cup starts 4.4 left and 5.5 below its placed position and jumps back there over 0.7
        // s.
        var endPos = blenderCup.position;
        var overPos = blenderCup.position;
        overPos -= new Vector3(4.4f, 5.5f, 0);
        blenderCup.position = overPos;
        blenderCup.gameObject.SetActive(true);
        blenderCup.DOJump(endPos, 1.5f, 1, 0.7f);

        blenderCup.gameObject.SetActive(true);
        Invoke("showFruit", 0.3f);
        Invoke("showIce", 0.7f);
    }

    void showFruit()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out");
        // Two prefabs named after the current flavor, the second with "1" appended; either one may
        // be missing and is then skipped.
        var fruitPrefab = Resources.Load(GameManager.Instance.currentFlavor) as GameObject;
        var fruitPrefab1 = Resources.Load(GameManager.Instance.currentFlavor+"1") as GameObject;

        if (fruitPrefab != null) {
            for (var i = 0; i < 10; i++) {
                GameObject obj = Instantiate<GameObject>(fruitPrefab);
                // The name "fruit" is what moveEnd and hideBowl match to tell the contents apart
                // from the bowl's own sprites.
                obj.name = "fruit";
                obj.GetComponent<SpriteRenderer>().sortingLayerName = "UILayer";
                obj.transform.SetParent(fruitBowl, true);
                // Local offsets fall in x from -0.5 to 0.5 and in y from 0.7 to 1.0, piling the
                // pieces above the bowl's origin.
                obj.transform.localPosition = Vector3.zero + new Vector3(Random.value - 0.5f, 0.7f + Random.value * 0.3f,0);
            }
        }
        if (fruitPrefab1 != null) {
            for (var i = 0; i < 6; i++) {
                GameObject fruit = Instantiate<GameObject>(fruitPrefab1);
                fruit.transform.SetParent(fruitBowl,true);
                fruit.name = "fruit";
                fruit.GetComponent<SpriteRenderer>().sortingLayerName = "UILayer";
                fruit.transform.localPosition = Vector3.zero + new Vector3(Random.value - 0.5f, 0.7f + Random.value * 0.3f,0);
            }
        }

        var endPos1 = fruitBowl.position;
        var overpos1 = fruitBowl.position;
        // The bowl slides in from 4 units left; once it settles, the finger hint runs from the
        // bowl to the cup.
        overpos1.x = endPos1.x - 4;
        fruitBowl.position = overpos1;
        fruitBowl.gameObject.SetActive(true);
        fruitBowl.DOMove(endPos1, 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
            {

                GameManager.doJumpFinger(finger, fruitBowl.position, blenderCup.position, 1.4f);
            });

    }
    void showIce()
    {
        AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out");

        // The prefab name is the model index as text, e.g. index 2 loads "2".
        var ice = Resources.Load(string.Empty + GameManager.Instance.modle_index) as GameObject;
        if (ice != null) {
            for (var i = 0; i < 8; i++) {
                GameObject obj = Instantiate<GameObject>(ice);
                obj.name = "ice";
                obj.transform.SetParent(iceBowl,true);
                obj.transform.localPosition = Vector3.zero + new Vector3(Random.value - 0.5f, 0.7f + Random.value * 0.3f,0);
            }
        }
        var endPos = iceBowl.position;
        var overpos = iceBowl.position;
        // The ice bowl enters from 4 units right and gets no finger hint.
        overpos.x = endPos.x + 4;
        iceBowl.position = overpos;
        iceBowl.gameObject.SetActive(true);
        iceBowl.DOMove(endPos, 0.7f).SetEase(Ease.OutBack);
    }


    protected void moveEnd(DragSprite drag)
    {
        // Stops the finger hint tweens before the finger image is hidden.
        DOTween.Kill(finger);
        drag.enabled = false;
        finger.GetComponent<Image>().enabled = false;
        if (drag.name == "iceBowl")
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Ice cubes fall");
        } else
        {
            AudioManager.Instance.PlaySoundEffect("Sound/Spill corn kernal");
        }
        // On the first drop both bowls are locked, so the second cannot be dropped while hideNode
        // is in use; hideBowl later unlocks the one that remains.
        if (addCount == 0)
        {
            iceBowl.GetComponent<DragSprite>().enabled = false;
            fruitBowl.GetComponent<DragSprite>().enabled = false;
        }

        var renderers = drag.GetComponentsInChildren<SpriteRenderer>();
        foreach (var s in renderers)
        {
            // Lifts the bowl and its contents 4 sorting orders, and gives contents and bowl
            // sprites different layers.
            s.sortingOrder += 4;
            if (s.name == "fruit" || s.name == "ice")
            {
                s.gameObject.layer = 15;
            } else
            {
                s.gameObject.layer = 16;
            }
        }

        var animator = drag.GetComponent<Animator>();
        animator.enabled = true;
        hideNode = drag.transform;
        Invoke("hideBowl", 1.4f);
    }

    void hideBowl()
    {
        // Stopping the Animator freezes the bowl in its current pose before the contents are
        // moved.
        var animator = hideNode.GetComponent<Animator>();
        animator.enabled = false;
        var renderers = hideNode.GetComponentsInChildren<SpriteRenderer>();
        int i = 0;
        foreach (var s in renderers)
        {
            if (s.name == "fruit" || s.name == "ice")
            {
                // Reparenting keeps world position, so the pieces stay where they are but now
                // belong to the cup.
                s.transform.SetParent(blenderCup, true);
            }
            // Each non-shadow sprite gets a growing offset, e.g. orders 5, 5, 5 become 5, 6, 7, so
            // overlapping pieces draw in a fixed order.
            if (s.name != "shadow") {
                s.sortingOrder += i;
                i++;
            }
        }

        // After one second the bowl levels out and eases to world x 4, off to the right.
        hideNode.DOLocalRotate(Vector3.zero, 0.7f).SetDelay(1);
        hideNode.DOMoveX(4, 0.7f).SetEase(Ease.InBack).SetDelay(1).OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("Voice/Good");
                addCount += 1;
                if (addCount == 2)
                {
                    AudioManager.Instance.PlaySoundEffect("Sound/Window pop up");
                    AudioManager.Instance.PlaySoundEffect("Voice/Try automatic food mixer to mix your food even quicker");
                    var obj = Resources.Load("chooseBlender") as GameObject;
                    chooseTool = Instantiate(obj);
                    chooseTool.transform.SetParent(GameObject.Find("Canvas").transform, false);
                    // i is copied into index because otherwise every listener would share the loop
                    // variable and see 2 by the time of the click.
                    for (var i = 0; i <= 1; i++)
                    {
                        var index = i;
                        var btn = chooseTool.transform.Find("btn" + i).GetComponent<ToolIconButton>();
                        btn.onClickEvent.AddListener(() =>
                        {
                            chooseTools(index);
                        });
                    }

                } else
                {
                    // After the first bowl, the bowl still present is unlocked again.
                    if (hideNode.gameObject != fruitBowl.gameObject)
                        fruitBowl.GetComponent<DragSprite>().enabled = true;
                    if (hideNode.gameObject != iceBowl.gameObject)
                        iceBowl.GetComponent<DragSprite>().enabled = true;
                    
                }

                // The bowl is destroyed only once its exit move has completed.
                Destroy(hideNode.gameObject);

                    
                
                
            }); 
        
    }

    public void chooseTools(int index)
    {
        if (isChoose)
        {
            return;
        }
        isChoose = true;
        AudioManager.Instance.PlaySoundEffect("Sound/Click button");
        AudioManager.Instance.PlaySoundEffect("Voice/Great choice");
        if (chooseTool != null)
        {
            Destroy(chooseTool);
            chooseTool = null;

            AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out");

            // The cup moves to world x -1.6 first; only when it arrives is its drag enabled and
            // the chosen blender created and hooked up.
            blenderCup.DOMoveX(-1.6f, 0.5f).OnComplete(() =>
            {
                var drag = blenderCup.GetComponent<DragSprite>();
                drag.enabled = true;
                var objName = "mixThings/blender" + index;
                Debug.Log(objName);
                var obj = Resources.Load(objName) as GameObject;
                m_blener = Instantiate(obj);
                m_blener.name = "blener";
                m_blener.transform.SetParent(GameObject.Find("Canvas").transform, false);
                var blend = m_blener.GetComponentInChildren<Blend>();
                // From here on, every end of a cup drag also calls the blender's cupDragEnd.
                drag.OnEndDragAction += blend.cupDragEnd;
            });
           
        }
    }


	// Update is called once per frame
	void Update () {
	    	
	}
}
