/*
 * Runs the fruit-cutting scene. The board slides in first, the knife follows, and a fruit prefab
 * chosen by the current flavor jumps onto the board and is handed to the knife's CutOption. When
 * CutOption raises cutEnd, the fruit slides off. On the second fruit the board and knife exit and
 * the MixJuice scene loads; before that, the knife resets and a new fruit arrives. Each step is
 * chained through Invoke delays and DOTween OnComplete callbacks, and the fruit field holds only
 * the fruit currently on the board.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CutFruit : MonoBehaviour {

	GameObject board;
	CutOption knife;
	GameObject fruit;

	int cutFruitNum;

	// Use this for initialization
	void Start () {

		AudioManager.Instance.PlaySoundEffect("Voice/Be careful. Don't cut your fingers",1,0);

		board = GameObject.Find("board");
		board.SetActive(false);
		knife = GameObject.Find("knife").GetComponent<CutOption>(); 
		knife.gameObject.SetActive(false);

		cutFruitNum = 0;
		enterShow();
	}

	public void cutFruitEnd(){
		// Counts finished fruits; endHide compares this with 2, so the first call goes to the
		// reset branch and the second ends the scene.
		cutFruitNum++;
		knife.CutAnimator.SetFloat("cutSpeed",0);
		knife.CutAnimator.enabled = false;
		// Waits 0.25 seconds before endHide starts moving things off screen.
		Invoke("endHide",0.25f);
	}

	//上移消失 盒子消失 水果消失 
	void endHide()
	{
		Vector3 pos = knife.gameObject.transform.position;
		pos.z = -7;
		knife.gameObject.transform.position = pos;

		fruit.transform.DOMoveX(4,0.7f).SetEase(Ease.InBack).OnComplete(delegate
		{
			Destroy(fruit);

			// With cutFruitNum at 1, this goes to the else branch and another fruit is shown 0.4
			// seconds later; with 2, everything leaves instead.
			if(cutFruitNum == 2){
				AudioManager.Instance.PlaySoundEffect("Voice/Well done",1,0);
				//退出盒子
				board.transform.DOMoveX(-4,0.7f).SetEase(Ease.InBack).OnComplete(delegate
				{
					Destroy(board);
				});
				//退出刀具
				knife.transform.DOMoveX(4,0.7f).SetEase(Ease.InBack).SetDelay(0.3f).OnComplete(delegate
				{
					Destroy(knife.gameObject);
					SceneManager.LoadScene("MixJuice");
				}); 
			}else
			{
				knife.CutAnimator.enabled = true;
				knife.reset();
				Invoke("showFruit",0.4f);
			}
		});
	}

	//进入盒子@刀
	void enterShow()
	{
		knife.GetComponent<DragSprite>().enabled = false;

		Vector3 endPos = board.transform.position;
		// The board starts 4.5 units left of where it was placed in the scene and tweens back over
		// 0.5 seconds; showFruit at 0.7 seconds fires after it has landed.
		board.transform.position = endPos - new Vector3(4.5f,0);
		board.transform.DOMove(endPos,0.5f).SetEase(Ease.OutBack);
		board.SetActive(true);
		Invoke("showFruit",0.7f);

		createKnifeController();
		knife.gameObject.SetActive(true);
		// The knife is active but invisible until showKnife runs at 0.3 seconds.
		knife.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		Invoke("showKnife",0.3f);
	}

	void showKnife()
	{
		AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out",1,0);

		knife.CutAnimator.enabled = false;
		knife.GetComponent<DragSprite>().enabled = false;
		knife.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		Vector3 endPos = knife.transform.position;
		// Starts 4.1 units to the right; dragging is only re-enabled once the 1.2 second slide
		// finishes.
		knife.transform.position = endPos + new Vector3(4.1f,0);
		knife.transform.DOMove(endPos,1.2f).SetEase(Ease.OutExpo).OnComplete(delegate{
			knife.CutAnimator.enabled = true;
			knife.GetComponent<DragSprite>().enabled = true;
		});
	}

	void createKnifeController()
	{
		string fruitName = GameManager.Instance.currentFlavor;
		Object knifeObj = Resources.Load(fruitName + "/knife");
		// The cast requires the asset at flavor/knife to be a RuntimeAnimatorController.
		knife.CutAnimatorController = (RuntimeAnimatorController)knifeObj;
		knife.CutAnimator.enabled = true;
	}

	void showFruit()
	{
		AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out",1,0);

		string fruitName = GameManager.Instance.currentFlavor;
		GameObject titleFruit = ResourcesLoader.loadResources(fruitName + "/" + fruitName) as GameObject;
		fruit = GameObject.Instantiate(titleFruit);
		fruit.transform.SetParent(board.transform.parent.transform,true);

		// The z offset is applied during the jump and undone in OnComplete by the same loop, in
		// the same order, so the positions return to their original depth.
		Transform[] childs = fruit.GetComponentsInChildren<Transform>();
		foreach(Transform child in childs)
		{
			Vector3 pos = child.position;
			pos.z =pos.z + 1;
			child.position = pos;
		}

		knife.Fruit = fruit;
		// Wires the knife's finish callback back to cutFruitEnd for this fruit.
		knife.cutEnd = cutFruitEnd;

		Vector3 endPos = fruit.transform.position;
		// Starts 4.5 left and 5.3 below its prefab position and makes one jump of height 3 over
		// 0.5 seconds.
		fruit.transform.position = endPos - new Vector3(4.5f,5.3f);
		fruit.transform.DOJump(endPos,3,1,0.5f).OnComplete(delegate
		{
			// The first cut line only appears after the fruit has landed.
			knife.showFirtLine();
			foreach(Transform child in childs)
			{
				Vector3 pos = child.position;
				pos.z =pos.z - 1;
				child.position = pos;
			}
		});
	}

	// Update is called once per frame
	void Update () {
	}
}
