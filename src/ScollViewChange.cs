/*
 * Snaps a horizontal ScrollRect so that one item sits centered in the view after a drag or a
 * showIndex call. Start measures how far the content can scroll and the last index that can be
 * reached. When a drag ends, OnEndDrag picks an index and a target x; Update then eases
 * content.anchoredPosition toward that x each frame and reports the index when it arrives.
 * changeAction fires when a drag begins and on every easing frame, and chengeEndAction fires once
 * on arrival.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;


public class ScollViewChange : MonoBehaviour, IBeginDragHandler , IEndDragHandler {

	public float itemSize;
	public float maginLeft;
	public float space;
	public float smooting = 4f;

	private ScrollRect rect;
	private RectTransform centent;
	private float cententPosX;
	private float scrollMoveLength;
	private bool neeUpdate;
	private int currentIndex;
	private int maxIndex;

	public Action changeAction;
    public Action<int> chengeEndAction;

    public RectTransform Content{
        get{
            return centent;
        }
    }

    public ScrollRect Rect{
        get{
            return rect;
        }
    }

    void Start () {
        currentIndex = 0;
        rect = transform.GetComponent<ScrollRect>();
        centent = rect.content;
        float tLenhth = rect.GetComponent<RectTransform>().rect.width;
        // Example: content 1500 wide in a 600-wide view gives a travel of 900. With itemSize 200,
        // space 20 and maginLeft 10, maxIndex = (900 + 480 - 10) / 220 = 6.2, truncated to 6.
        scrollMoveLength = centent.rect.width - tLenhth;
        maxIndex = (int)((scrollMoveLength + tLenhth * 0.8f - maginLeft) / (itemSize + space));
	}

	void Update () {
		if (neeUpdate) {
            if (changeAction != null) {
					changeAction ();
			}
			Vector2 tCententePosition = centent.anchoredPosition;
			// The step is proportional to the remaining gap, and the easing stops when the gap is
			// under 1 unit.
			tCententePosition.x = Mathf.Lerp (tCententePosition.x, cententPosX, Time.deltaTime * smooting);
            if (Mathf.Abs(cententPosX - tCententePosition.x) < 1) {
                tCententePosition.x = cententPosX;
				neeUpdate = false;
				if (chengeEndAction != null) {
						chengeEndAction (currentIndex);
				}
			}
			centent.anchoredPosition = tCententePosition;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		neeUpdate = false;
		if (changeAction != null) {
			changeAction ();
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		Vector3 endPoint = Camera.main.ScreenToWorldPoint (eventData.position);
		Vector3 beginPoint = Camera.main.ScreenToWorldPoint (eventData.pressPosition);
		// The drag distance is measured in world units along x; under 0.5 either way, currentIndex
		// stays as it was.
		float changeValue = endPoint.x - beginPoint.x;
		neeUpdate = true;
		float posX = -centent.anchoredPosition.x;
		float width = rect.GetComponent<RectTransform> ().rect.width;
		// This is the view's center point in content coordinates.
		float tIndex = posX + width * 0.5f;			//标点位置
		float tCententPosition = tIndex - maginLeft;            //处理之后的边际.
		if (changeValue > -0.5f && changeValue < 0.5f) {
		}
		else if (changeValue > 0) {
            // A rightward drag shifts the point back by half a slot before dividing, so truncation
            // favors the previous item; a leftward drag shifts it forward. Example: center at 790
            // after the margin, with a slot of 220, a leftward drag gives (790 + 110) / 220 =
            // 4.09, so index 4.
            currentIndex = (int)((tCententPosition - (itemSize + space) * 0.5f) / (itemSize + space));
		}
		else {
            currentIndex = (int)((tCententPosition + (itemSize + space) * 0.5f) / (itemSize + space));
		}
		float local = maginLeft + itemSize * 0.5f + (itemSize + space) * currentIndex;
		// Example: for index 4, the item center is at 10 + 100 + 880 = 990, so with a 600 view the
		// target x is 300 - 990 = -690. Targets outside 0 to -scrollMoveLength are clamped to the
		// nearest end, and the index is set to 0 or maxIndex.
		cententPosX = width * 0.5f - local;
        if (cententPosX < -scrollMoveLength)
        {
            currentIndex = maxIndex;
            cententPosX = -scrollMoveLength;
        }
        else if (cententPosX > 0)
        {
            currentIndex = 0;
            cententPosX = 0;
        }
    }

    /// <summary>
    /// 指定位置.
    /// </summary>
    /// <param name="index">Index.</param>
    public void showIndex(int index, bool hasAnimaition)
    {
        // Indexes outside 0 to maxIndex are ignored.
        if (index < 0 || index > maxIndex)
        {
            return;
        }
        currentIndex = index;
        float width = rect.GetComponent<RectTransform>().rect.width;
        float local = maginLeft + itemSize * 0.5f + (itemSize + space) * currentIndex;
        cententPosX = width * 0.5f - local;
        if (cententPosX < -scrollMoveLength)
        {
            currentIndex = maxIndex;
            cententPosX = -scrollMoveLength;
        }
        else if (cententPosX > 0)
        {
            currentIndex = 0;
            cententPosX = 0;
        }
        // With animation the Update easing runs, including its callbacks; without it the content
        // jumps at once and no callback fires.
        if (hasAnimaition)
        {
            neeUpdate = true;
        }
        else
        {
            Vector2 tCententePosition = centent.anchoredPosition;
            tCententePosition.x = cententPosX;
            centent.anchoredPosition = tCententePosition;
        }
    }
}
