/*
 * Controls the knife. Vertical drag motion drives the animator's cutSpeed parameter, and the knife
 * tracks progress through the current fruit's pieces and guide lines. The Fruit setter sorts the
 * fruit's descendants into line objects, which it hides, and piece transforms. cutOneDone hides
 * the current line, slides one piece aside, advances cutCount and shows the next line. cutAllEnd
 * finishes the fruit and raises cutEnd. _cutAnimator is only assigned in Start, so the animator
 * members depend on Start having run.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CutOption : MonoBehaviour {

	DragSprite _drag;
	Animator _cutAnimator;
	GameObject _fruit;

	Vector3 preTouchPos;

	int cutCount;

	public System.Action cutEnd;

	ArrayList fruits = new ArrayList();
	ArrayList lines = new ArrayList();

	public GameObject Fruit{
		set{
			cutCount = 0;
			_fruit = value;
			fruits.Clear();
			lines.Clear();
			// The true argument includes inactive children, so lines that are already hidden are
			// still collected; the root itself is skipped below.
			Transform[] childs = _fruit.GetComponentsInChildren<Transform>(true);
			foreach(Transform child in childs)
			{
				if(child.gameObject != _fruit)
				{
					if(child.name.Contains("line"))
					{
						child.gameObject.SetActive(false);
						lines.Add(child);
					}else
					{
						fruits.Add(child);
					}
				}
			}
		}
	}

	public RuntimeAnimatorController CutAnimatorController{
		set{
			_cutAnimator.runtimeAnimatorController = value;
		}
	}
	public Animator CutAnimator{
		get{
			return _cutAnimator;
		}
	}

	// Use this for initialization
	void Start () {
		_drag = GetComponent<DragSprite>();
		_drag.onTouchDownAction += touchDown;
		_drag.OnDragAction += move;
		_drag.OnEndDragAction += moveEnd;
		_drag.OnCancleDragAction += moveEnd;

		_cutAnimator = GetComponent<Animator>();
	}

	public void cutAllEnd()
	{
		_drag.enabled = false;
		AudioManager.Instance.PlaySoundEffect("Sound/Cut food",1,0);

		((Transform)lines[cutCount]).gameObject.SetActive(false);
		_drag.disposeTouch();
		_cutAnimator.SetFloat("cutSpeed",0);


		// The last piece collected is the one pushed to x = -0.5 when all cuts are done.
		Transform endFruit = (Transform)fruits[fruits.Count-1];
		endFruit.DOMoveX(-0.5f,0.2f).SetEase(Ease.InExpo);

		if(cutEnd != null)
		{
			cutEnd.Invoke();
		}
	}

	//执行下一个动画
	public void cutOneDone()
	{
		_drag.enabled = false;
		//隐藏线 显示下一个水果
		((Transform)lines[cutCount]).gameObject.SetActive(false);
		AudioManager.Instance.PlaySoundEffect("Sound/Cut food",1,0);

		_drag.disposeTouch();
		// Disabling the drag and disposing the touch stops further cutSpeed input while the
		// animator moves to the next cut.
		_cutAnimator.SetTrigger("changeCut");

		if(cutCount >= 0 && cutCount < fruits.Count)
		{
			Transform cFruit = (Transform)fruits[cutCount];
			// With 4 pieces, piece 0 goes to x = 0.2 × 3 = 0.6, and piece 2 goes to 0.2.
			cFruit.DOMoveX(0.2f*(fruits.Count-1-cutCount),0.2f).SetEase(Ease.OutExpo);
		}


		_cutAnimator.SetFloat("cutSpeed",0);

		cutCount++;
		((Transform)lines[cutCount]).gameObject.SetActive(true);

	}

	//回到起始位置 恢复第一张图
	public void reset()
	{
		_drag.enabled = false;

		_cutAnimator.SetTrigger("reset");
	}


	void touchDown(DragSprite drag)
	{
		preTouchPos = _drag.rayCastCamera.ScreenToWorldPoint(Input.mousePosition);
	}

	void move(DragSprite drag)
	{
		//速度 上下位移决定
		Vector3 curPoint = _drag.rayCastCamera.ScreenToWorldPoint(Input.mousePosition);
		float offset= curPoint.y - preTouchPos.y;

		// Moves under 0.02 world units leave preTouchPos unchanged, so small movements add up
		// until they pass the threshold.
		if(Mathf.Abs(offset) < 0.02)
		{
			_cutAnimator.SetFloat("cutSpeed",0);
		}else
		{
			preTouchPos = curPoint;
			// Dragging 0.1 units upward gives cutSpeed -3, and dragging downward gives a positive
			// speed.
			_cutAnimator.SetFloat("cutSpeed",-offset*30);
		}
	}

	void moveEnd(DragSprite drag)
	{
		_cutAnimator.SetFloat("cutSpeed",0);
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Called by CutFruit once the fruit has landed, since the Fruit setter hid every line.
	/// </summary>
	public void showFirtLine()
	{
		((Transform)lines[0]).gameObject.SetActive(true);
	}
}
