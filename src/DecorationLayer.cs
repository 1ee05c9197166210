/*
 * Runs a two-stage cup-decorating scene followed by a drinking stage, all driven by chained
 * DOTween callbacks. Once the flavor texture arrives, the cup jumps in and the category toggles
 * pop up. Picking a category builds an icon strip, picking an icon loads a sprite, and tapping the
 * cup stamps that sprite at the tap point. The next button's listener is swapped at each stage:
 * first to the straw stage, then to drinking, then to the menu. Input is locked by disabling the
 * cached EventSystem while animations play and unlocked in their completion callbacks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using DG;
using System;
using UnityEngine.EventSystems;

public class DecorationLayer : MonoBehaviour
{
	/// <summary>
	/// These names are the GameObject names looked up in Start and also the folder names under
	/// decorations/icon and decorations used to load icons and sprites.
	/// </summary>
	private string[] categoryNames = new string[] { "fruit", "sprinkle", "candy" };
	private GameObject cup;

	/// <summary>
	/// The selected category, empty until a toggle first turns on; clickCup and chooseIcon compare
	/// it with "sprinkle" to pick how the sprite is loaded and how large stamps grow.
	/// </summary>
	private string currentName = string.Empty;
	/// <summary>
	/// Category toggle objects in categoryNames order; show uses each one's index for its staggered
	/// pop-in delay.
	/// </summary>
	ArrayList btns = new ArrayList();

	private Transform lidDown;
	private Transform lidUp;

	private Transform drinkContainer;


	private GameObject iconTemp;
	private Transform iconContent;

	private EventSystem _curentEventSystem;
	/// <summary>
	/// Sprite stamped by clickCup; null means nothing can be stamped, and it is cleared on every
	/// category change and when the straw stage starts.
	/// </summary>
	private Sprite addImageTemp;
	private Transform iconBg;

	private Transform strawCup;
	private Transform btnNext;

	/// <summary>
	/// Straw DragSprites from the straw cup, enabled and disabled together so only one straw drop
	/// runs at a time.
	/// </summary>
	ArrayList allDrags = new ArrayList();

	private TouchEvent drinkTouch;
	private Transform finger;

	private Button btn_drinkAgain;

	private Image waterFlyOn;
	private Image WaterFlyDown;

	/// <summary>
	/// Three splash frames for each layer, played as frames 0, 1, 2 and then reset to 0 in
	/// dragStrawInLimit.
	/// </summary>
	Sprite[] waterOnSprite;
	Sprite[] waterDownSprite;

	/// <summary>
	/// Voice clip names under Voice/, one chosen at random each time an icon is picked.
	/// </summary>
	string[] decorationSoundPath = { "Yummy", "Well done", "Wow you are very talented", "Sweet", "Nice", "Good", "Great", "Delicious" };




	private void Start()
	{
		



		waterOnSprite = new Sprite[3];
		waterDownSprite = new Sprite[3];
		waterOnSprite[0] = Resources.Load<Sprite>("waterFly/s_on");
		waterOnSprite[1] = Resources.Load<Sprite>("waterFly/s1_on");
		waterOnSprite[2] = Resources.Load<Sprite>("waterFly/s2_on");

		waterDownSprite[0] = Resources.Load<Sprite>("waterFly/s_down");
		waterDownSprite[1] = Resources.Load<Sprite>("waterFly/s1_down");
		waterDownSprite[2] = Resources.Load<Sprite>("waterFly/s2_down");
		waterFlyOn = GameObject.Find("waterFlyOn").GetComponent<Image>();
		WaterFlyDown = GameObject.Find("waterFlyDown").GetComponent<Image>();
		waterFlyOn.enabled = false;
		WaterFlyDown.enabled = false;

		btn_drinkAgain = GameObject.Find("btn_drinkAgain").GetComponent<Button>();
		btn_drinkAgain.gameObject.SetActive(false);




		AudioManager.Instance.PlaySoundEffect("Voice/Time to decorate");

		finger = GameObject.Find("finger").transform;
		// The hint finger bobs 0.2 units up and back over 1 s forever; the tween id is the finger
		// so DOTween.Kill(finger) stops it. Its image stays hidden until an icon sprite is ready.
		Sequence s = DOTween.Sequence();
		s.Append(finger.DOMove(finger.position + new Vector3(0, 0.2f, 0), 0.5f).SetEase(Ease.Linear)).Append(finger.DOMove(finger.position, 0.5f).SetEase(Ease.Linear)).SetLoops(-1).SetId(finger);
		finger.GetComponent<Image>().enabled = false;


		// Cached so every stage can turn all UI input off and on around its animations.
		_curentEventSystem = EventSystem.current;

		drinkTouch = GameObject.Find("drinkTouch").GetComponent<TouchEvent>();
		// Pressing and releasing this area sets and clears isDrink, which Update polls; it stays
		// hidden until gotToDrink.
		drinkTouch.touchDown = touchDrink;
		drinkTouch.touchUp = cancleDrink;
		drinkTouch.enabled = false;
		drinkTouch.gameObject.SetActive(false);




		lidDown = GameObject.Find("lidDown").transform;
		lidUp = GameObject.Find("lidUp").transform;
		lidDown.gameObject.SetActive(false);
		lidUp.gameObject.SetActive(false);

		btnNext = GameObject.Find("btn_next").transform;
		btnNext.GetComponent<Button>().onClick.AddListener(btn_nextClick);
		btnNext.gameObject.SetActive(false);

		strawCup = GameObject.Find("strawCup").transform;
		strawCup.gameObject.SetActive(false);

		iconBg = GameObject.Find("iconBg").GetComponent<Transform>();


		iconContent = GameObject.Find("iconContent").transform;
		iconTemp = Resources.Load("decorations/decIconPrefab") as GameObject;
		drinkContainer = GameObject.Find("drinkContainer").transform;


		cup = GameObject.Find("cup");
		cup.GetComponent<Button>().onClick.AddListener(clickCup);




		GameObject flavor = GameObject.Find("flavorDecorationImage");

		// show is called only from this callback, so the cup and toggles appear only after the
		// flavor texture has been delivered.
		SaveFile.Instance.getSprite("slusy.png", (Texture s) =>
		{
			flavor.GetComponent<RawImage>().texture = s;
			show();
		});


		foreach (string name in categoryNames)
		{
			GameObject btn = GameObject.Find(name);
			btns.Add(btn);
			btn.transform.localScale = Vector3.zero;
			Toggle t = btn.GetComponent<Toggle>();
			// Each listener captures its own copy of the category name.
			string tempName = name;
			t.onValueChanged.AddListener((bool flag) =>
			{
				// Toggles also fire when switched off, and this check ignores that; reselecting
				// the current category does not rebuild the strip.
				if (flag && currentName != tempName)
				{
					crateIcon(tempName);
					currentName = tempName;
				}
			});


		}
		cup.SetActive(false);
		iconBg.gameObject.SetActive(false);

	}



	private void show()
	{
		cup.SetActive(true);
		GameObject cupImage = GameObject.Find("cupImage");
		Sprite sp = Resources.Load<Sprite>(GameManager.Instance.cupPath);
		cupImage.GetComponent<Image>().sprite = sp;
		Vector3 pos = cup.transform.position;
		// The cup starts 3 left and 6 below its layout spot and jumps back with height 2 in 0.8 s;
		// then toggles scale in with delays 0, 0.15 and 0.3 s.
		cup.transform.position = pos + new Vector3(-3, -6, 0);
		cup.transform.DOJump(pos, 2, 1, 0.8f).OnComplete(() =>
		{
			for (int i = 0; i < btns.Count; i++)
			{
				GameObject btn = (GameObject)btns[i];
				btn.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.15f * i);
			}
			_curentEventSystem.enabled = true;

		});


		Vector3 nextPos = btnNext.position;
		// The next button slides in from 1.1 units to the right of its layout position.
		btnNext.position = nextPos + new Vector3(1.1f, 0, 0);
		btnNext.gameObject.SetActive(true);
		btnNext.DOMove(nextPos, 0.7f).SetEase(Ease.InOutBack);


	}

	private void btn_nextClick()
	{
		AudioManager.Instance.PlaySoundEffect("Sound/Click button");

		// Input stays off through the whole transition and comes back only when the straw cup has
		// landed.
		_curentEventSystem.enabled = false;

		DOTween.Kill(finger);
		finger.gameObject.SetActive(false);
		// The next press will now start the drinking stage instead of repeating this one.
		btnNext.GetComponent<Button>().onClick.RemoveAllListeners();
		btnNext.GetComponent<Button>().onClick.AddListener(gotToDrink);
		btnNext.gameObject.SetActive(false);
		// Each category toggle drops to y = -5 and is destroyed when it lands, so btns holds
		// destroyed objects afterwards.
		foreach (UnityEngine.Object item in btns)
		{
			GameObject btn = (GameObject)item;
			btn.transform.DOMoveY(-5, 0.7f).SetEase(Ease.InBack).OnComplete(() =>
			{
				Destroy(btn);

			});

		}

		// Chain: the icon strip drops and is destroyed, the lids jump in, and lidUp's landing
		// brings in the straw cup and shifts the cup aside.
		iconBg.DOMoveY(-4, 0.7f).SetEase(Ease.InBack).OnComplete(() =>
		{
			Destroy(iconBg.gameObject);
			AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out");
			Vector3 pos2 = lidUp.position;
			lidUp.position = pos2 + new Vector3(-4, -5, 0);
			lidUp.DOJump(pos2, 3, 1, 0.8f).OnComplete(() =>
			{
				strawCup.gameObject.SetActive(true);

				RectTransform cuprec = cup.GetComponent<RectTransform>();
				// Moves the cup to anchored x = -159 and 110 units lower, making room for the
				// straw cup.
				cuprec.DOAnchorPosX(-159, 0.8f);
				cuprec.DOAnchorPosY(cuprec.anchoredPosition.y - 110, 0.8f);

				// Straws are collected now, and the handlers below are attached at once, before
				// the straw cup's jump ends; they stay disabled until the landing callback enables
				// them.
				DragSprite[] drags = strawCup.GetComponentsInChildren<DragSprite>();
				Vector3 pos = strawCup.position;
				strawCup.position = pos + new Vector3(3, -6, 0);
				AudioManager.Instance.PlaySoundEffect("Voice/Choose your favorite Straw");
				strawCup.DOJump(pos, 2, 1, 0.8f).OnComplete(() =>
				{
					AudioManager.Instance.PlaySoundEffect("Sound/Tools slide in and out");
					_curentEventSystem.enabled = true;
					foreach (DragSprite dra in drags)
					{
						dra.enabled = true;

					}

					finger.gameObject.SetActive(true);
					// Hint loop: show the finger on the straw cup, jump it to 1.5 units above the
					// cup over 2 s, hide it, wait 1 s, repeat. It is killed when any straw drag
					// begins.
					Sequence s = DOTween.Sequence();
					s.AppendCallback(() =>
					{

						finger.GetComponent<Image>().enabled = true;
						finger.position = strawCup.position;
					}).
					Append(finger.DOJump(cup.transform.position + new Vector3(0, 1.5f, 1), 2.5f, 1, 2)).
					 AppendCallback(() =>
					 {
						 finger.position = strawCup.position;
						 finger.GetComponent<Image>().enabled = false;
					 }).
					AppendInterval(1).
					SetLoops(-1).
					SetId(finger);
				});



				// Cleared so the list holds only this straw cup's drags.
				allDrags.Clear();
				foreach (DragSprite dr in drags)
				{
					dr.OnBeginDragAction += (DragSprite obj) =>
					{
						DOTween.Kill(finger);
						finger.gameObject.SetActive(false);
						AudioManager.Instance.PlaySoundEffect("Sound/Drag corn");
					};
					dr.OnEndDragAction += dragStrawInLimit;
					dr.OnCancleDragAction += backTostart;
					dr.enabled = false;
					allDrags.Add(dr);
				}
			});
			lidUp.gameObject.SetActive(true);

			Vector3 pos1 = lidDown.position;
			lidDown.position = pos1 + new Vector3(-4, -5, 0);
			lidDown.DOJump(pos1, 3, 1, 0.8f);
			lidDown.gameObject.SetActive(true);
		});
		// Clearing the chosen sprite stops cup taps from stamping decorations once the straw stage
		// begins.
		addImageTemp = null;
	}

	/// <summary>
	/// Slides the straw cup off to x = 3 and destroys it, shifts the background, jumps the cup to x
	/// = 0, and only then shows and enables the drink touch area.
	/// </summary>
	private void gotToDrink()
	{
		AudioManager.Instance.PlaySoundEffect("Voice/Tap to enjoy your food");
		btnNext.gameObject.SetActive(false);
		foreach (DragSprite dr in allDrags)
		{
			dr.enabled = false;


		}
		_curentEventSystem.enabled = false;
		strawCup.DOMoveX(3, 0.5f).SetEase(Ease.InExpo).OnComplete(() =>
		{
			Destroy(strawCup.gameObject);


			Transform bg = GameObject.Find("bg").transform;
			bg.DOMoveX(-7.68f, 1);
			cup.transform.DOJump(new Vector3(0, cup.transform.position.y, cup.transform.position.z), 2, 1, 1f).OnComplete(() =>
			{
				_curentEventSystem.enabled = true;
				drinkTouch.enabled = true;
				drinkTouch.gameObject.SetActive(true);

			});
		});

	}



	/// <summary>
	/// Runs on a straw's OnEndDragAction. It locks input and all straws, removes any straw already
	/// placed under lidDown so only one remains, and flies a copy of the chosen straw from the drop
	/// point into the lid.
	/// </summary>
	private void dragStrawInLimit(DragSprite drag)
	{
		foreach (DragSprite dr in allDrags)
		{
			dr.enabled = false;


		}
		_curentEventSystem.enabled = false;

		Transform[] trans = lidDown.GetComponentsInChildren<Transform>();
		foreach (Transform item in trans)
		{
			if (item.gameObject != lidDown.gameObject)
			{
				Destroy(item.gameObject);
			}
		}

		// The prefab path is the dragged object's name, so each straw's name must match a prefab
		// under Resources/decorations.
		GameObject straw = Instantiate(Resources.Load("decorations/" + drag.name) as GameObject);

		// Parenting without keeping world position puts the straw at its prefab layout spot under
		// lidUp; that world point is saved as the jump target before the straw is moved to the
		// drop point.
		straw.transform.SetParent(lidUp, false);
		Vector3 scalePos = straw.transform.position;

		Vector3 dragPos = drag.transform.TransformPoint(Vector3.zero);
		dragPos.z = 0;

		straw.transform.position = dragPos;
		// Starts at 0.7 scale and grows to 1 over the same 1.7 s as the jump.
		straw.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		straw.transform.DOJump(scalePos, 4, 1, 1.7f).OnComplete(() =>
		{
			AudioManager.Instance.PlaySoundEffect("Sound/Liquid hit");
			AudioManager.Instance.PlaySoundEffect("Voice/Well done");

			Vector3 pos2 = btnNext.position;
			btnNext.position = pos2 + new Vector3(1.1f, 0, 0);
			btnNext.gameObject.SetActive(true);
			btnNext.DOMove(pos2, 0.7f).SetEase(Ease.InOutBack);

			foreach (DragSprite dr in allDrags)
			{
				dr.enabled = true;
			}

			DOTween.Sequence().Append(cup.transform.DOScale(1.1f, 0.25f)).Append(cup.transform.DOScale(1f, 0.25f)).SetDelay(0.2f).OnComplete(() =>
			{
				_curentEventSystem.enabled = true;
			});

		});
		straw.transform.DOScale(Vector3.one, 1.7f);

		// After 0.8 s, mid-jump, the straw is moved under lidDown, keeping its local values; the
		// jump tween works in world space and still ends at scalePos.
		DOTween.Sequence().AppendInterval(0.8f).AppendCallback(() =>
		{
			straw.transform.SetParent(lidDown, false);

		});


		// After a 1.3 s delay each splash layer shows frames 0, 1, 2 at 0.12 s steps and hides at
		// 1.66 s, just before the 1.7 s jump ends.
		Sequence seq = DOTween.Sequence();
		seq.AppendCallback(() =>
		{
			waterFlyOn.sprite = waterOnSprite[0];
			waterFlyOn.enabled = true;

		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			waterFlyOn.sprite = waterOnSprite[1];
		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			waterFlyOn.sprite = waterOnSprite[2];
		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			waterFlyOn.sprite = waterOnSprite[0];
			waterFlyOn.enabled = false;
		}).SetDelay(1.3f);

		Sequence seq2 = DOTween.Sequence();
		seq2.AppendCallback(() =>
		{
			WaterFlyDown.sprite = waterDownSprite[0];
			WaterFlyDown.enabled = true;

		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			WaterFlyDown.sprite = waterDownSprite[1];
		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			WaterFlyDown.sprite = waterDownSprite[2];
		}).AppendInterval(0.12f).AppendCallback(() =>
		{
			WaterFlyDown.sprite = waterDownSprite[0];
			WaterFlyDown.enabled = false;
		}).SetDelay(1.3f);









		// The picked straw is shrunk to zero in the straw cup while its copy flies to the lid.
		drag.transform.localScale = Vector3.zero;
		drag.backToStart();

	}

	/// <summary>
	/// Straw drag cancelled: the straw regrows to full scale over 0.2 s.
	/// </summary>
	void backTostart(DragSprite drag)
	{
		drag.transform.DOScale(Vector3.one, 0.2f);
	}

	void clickCup()
	{
		// Without a chosen sprite a tap on the cup does nothing.
		if (addImageTemp != null)
		{
			finger.GetComponent<Image>().enabled = false;
			Vector3 mousePos = Input.mousePosition;
			//将鼠标坐标转换为世界坐标
			Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(mousePos);
			//将世界坐标转换为Image本地坐标
			Vector3 mouseImagePos = cup.transform.InverseTransformPoint(mouseWorldPos);
			mouseImagePos.z = 0;
			GameObject go = new GameObject("decroattion", typeof(Image));
			// Stamped pieces ignore raycasts, so later taps still reach the cup button.
			go.GetComponent<Image>().raycastTarget = false;
			go.GetComponent<Image>().sprite = addImageTemp;
			RectTransform imageRect = go.GetComponent<RectTransform>();
			Vector2 imageRectSize = imageRect.rect.size;
			Vector2 texSize = new Vector2(addImageTemp.texture.width, addImageTemp.texture.height);
			// The rect is resized to the texture's pixel size around its pivot. Say it is 100x100
			// with a 64x32 texture and pivot 0.5: pixSpace is (-36,-68), offsetMin grows by
			// (18,34), offsetMax shrinks by (18,34), leaving a centred 64x32 rect.
			Vector2 pixSpace = texSize - imageRectSize;
			imageRect.offsetMin = imageRect.offsetMin - new Vector2(pixSpace.x * imageRect.pivot.x, pixSpace.y * imageRect.pivot.y);
			imageRect.offsetMax = imageRect.offsetMax + new Vector2(pixSpace.x * (1 - imageRect.pivot.x), pixSpace.y * (1 - imageRect.pivot.y));

			go.transform.SetParent(drinkContainer);
			// Uses the tap point computed in the cup's local space.
			go.transform.localPosition = mouseImagePos;
			go.transform.localScale = new Vector3(0, 0, 1);
			go.transform.Rotate(new Vector3(0, 0, UnityEngine.Random.Range(0, 360)));
			// Sprinkles grow to a random scale of 0.7–1; every other category grows to 0.5–0.7.
			if (currentName == "sprinkle")
			{
				AudioManager.Instance.PlaySoundEffect("Sound/Shake sprinkles");
				go.transform.DOScale(Vector3.one * UnityEngine.Random.Range(0.7f, 1f), 0.3f).SetEase(Ease.OutBack);
			}
			else
			{
				AudioManager.Instance.PlaySoundEffect("Sound/Click button");
				go.transform.DOScale(Vector3.one * UnityEngine.Random.Range(0.5f, 0.7f), 0.3f).SetEase(Ease.OutBack);
			}
		}


	}



	/// <summary>
	/// Assigned only here; together with the saved isGotoRetaus value it decides whether drinkEnd's
	/// next button opens the popup.
	/// </summary>
	private bool isEnddShowRetaus = true;
	/// <summary>
	/// Plays a random praise voice and prepares addImageTemp. Sprinkle icons are built from the
	/// Resources texture straight away. Other categories load a png from streaming assets, with
	/// input off until the callback stores the sprite and shows the hint finger.
	/// </summary>
	void chooseIcon(string name, int index)
	{
		int r = UnityEngine.Random.Range(0, decorationSoundPath.Length);
		AudioManager.Instance.PlaySoundEffect("Voice/" + decorationSoundPath[r]);

		if (currentName == "sprinkle")
		{
			Texture2D tex = Resources.Load<Texture2D>("decorations/icon/" + name + "/" + name + index);
			tex.wrapMode = TextureWrapMode.Clamp;
			tex.filterMode = FilterMode.Bilinear;
			tex.anisoLevel = 4;
			// The sprite covers the whole texture and is pivoted at its centre.
			addImageTemp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
		}
		else
		{
			_curentEventSystem.enabled = false;
			ResourcesLoader.Instance.loadStreamingAssets<Sprite>("decorations/" + name + "/" + name + index + ".png", (UnityEngine.Object s) =>
		   {
			   addImageTemp = (Sprite)s;
			   finger.GetComponent<Image>().enabled = true;
			   _curentEventSystem.enabled = true;
		   });
		}



	}


	/// <summary>
	/// Rebuilds the icon strip for one category and slides its panel up from 5 units below. The
	/// number of assets in the icon folder sets the icon count, and icon i loads texture name+i, so
	/// files are expected as name0 to nameN-1.
	/// </summary>
	void crateIcon(string name)
	{
		AudioManager.Instance.PlaySoundEffect("Sound/Click button");
		UnityEngine.Object[] objs = Resources.LoadAll("decorations/icon/" + name + "/");
		// Cleared first so a sprite from the previous category can't be stamped.
		addImageTemp = null;
		// If the folder is empty, the old icons stay and only the panel slide runs.
		if (objs.Length > 0)
		{
			Transform[] trans = iconContent.GetComponentsInChildren<Transform>();
			foreach (Transform item in trans)
			{
				if (item.gameObject != iconContent.gameObject)
				{
					Destroy(item.gameObject);
				}
			}

			// Strip width is 20 + 101 per icon + 20; with 5 icons that gives 545.
			float offset = 20;
			for (int i = 0; i < objs.Length; i++)
			{
				GameObject icon = Instantiate(iconTemp);
				icon.transform.SetParent(iconContent);
				RawImage checkImage = icon.transform.Find("check").GetComponent<RawImage>();

				checkImage.texture = Resources.Load<Texture2D>("decorations/icon/" + name + "/" + name + i);
				icon.transform.localScale = Vector3.one;
				icon.transform.localPosition = Vector3.zero;
				icon.name = name + i;
				Toggle toggle = icon.GetComponent<Toggle>();
				toggle.group = iconContent.GetComponent<ToggleGroup>();
				offset += 101;
				int tempIndex = i;

				ToolIconButton toolBt = icon.GetComponent<ToolIconButton>();
				// Produces ids such as "fruit_item_3"; odd-indexed icons get the Video lock type,
				// and even ones get none.
				toolBt.id = name + "_item_" + i;
				if (i % 2 == 1)
				{
					toolBt.lockType = ToolIconButton.LockType.Video;
				}
				else
				{
					toolBt.lockType = ToolIconButton.LockType.None;
				}

				toolBt.onClickEvent.AddListener(() =>
				{

					chooseIcon(name, tempIndex);
				});
			}
			offset += 20;
			RectTransform rectTran = iconContent.GetComponent<RectTransform>();
			Vector2 rectSize = rectTran.rect.size;
			Vector2 tarSize = new Vector2(offset, rectSize.y);
			Vector2 pixSpace = tarSize - rectSize;
			// Same pivot-preserving resize as in clickCup, changing only the width because tarSize
			// keeps the current height.
			rectTran.offsetMin = rectTran.offsetMin - new Vector2(pixSpace.x * rectTran.pivot.x, pixSpace.y * rectTran.pivot.y);
			rectTran.offsetMax = rectTran.offsetMax + new Vector2(pixSpace.x * (1 - rectTran.pivot.x), pixSpace.y * (1 - rectTran.pivot.y));

		}
		_curentEventSystem.enabled = false;
		Vector3 pos = iconBg.position;
		iconBg.position = pos - new Vector3(0, 5, 0);
		iconBg.gameObject.SetActive(true);
		iconBg.DOMove(pos, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			_curentEventSystem.enabled = true;

		});
	}

	/// <summary>
	/// Drink press: Update starts lowering the drink, and the drinking sound plays through
	/// PlayMusic.
	/// </summary>
	void touchDrink()
	{
		isDrink = true;
		AudioManager.Instance.PlayMusic("Sound/Drink");

	}


	/// <summary>
	/// Drink release: lowering stops and the drinking sound stops.
	/// </summary>
	void cancleDrink()
	{
		isDrink = false;
		AudioManager.Instance.StopMusicByPath("Sound/Drink");
	}

	/// <summary>
	/// The drink-again button drops in from 5 units above and becomes clickable only after landing.
	/// The next button is rewired to open the menu, first through the popup when required.
	/// </summary>
	private void drinkEnd()
	{
		btn_drinkAgain.enabled = false;
		btn_drinkAgain.gameObject.SetActive(true);
		btn_drinkAgain.transform.position += new Vector3(0, 5, 0);
		btn_drinkAgain.transform.DOMove(btn_drinkAgain.transform.position - new Vector3(0, 5, 0), 0.7f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			btn_drinkAgain.enabled = true;
		});

		AudioManager.Instance.StopMusicByPath("Sound/Drink");


		btnNext.gameObject.SetActive(true);
		btnNext.GetComponent<Button>().onClick.RemoveAllListeners();
		btnNext.GetComponent<Button>().onClick.AddListener(() =>
		{
			int ret = PlayerPrefs.GetInt("isGotoRetaus", 0);
			// The popup is shown unless the saved flag is 1; the menu is then built only when the
			// popup calls showEnd.
			if (isEnddShowRetaus && ret != 1)
			{
				GameObject retausPopup = Instantiate(Resources.Load("UI/reteusPrefab") as GameObject);
				retausPopup.transform.SetParent(GameObject.FindWithTag("Canvas").transform, false);
				RetausManager retausManager = retausPopup.GetComponent<RetausManager>();

				retausManager.showEnd = () =>
				{
					btn_drinkAgain.gameObject.SetActive(false);
					AudioManager.Instance.PlaySoundEffect("Sound/Window popup");
					AudioManager.Instance.PlaySoundEffect("Sound/Click button");
		
					btnNext.gameObject.SetActive(false);
		
					GameObject menu = Resources.Load("drink/menuLayer") as GameObject;
					GameObject go = Instantiate(menu);
					go.transform.SetParent(GameObject.Find("Canvas (1)").transform, false);
					Transform cupContainer = go.transform.Find("menuLayerbg/cupContainer");
					// The drink container is reset to anchored zero before the cup moves into the
					// menu, undoing the lowering from drinking.
					drinkContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
					cup.transform.SetParent(cupContainer, false);
				};
			}
			else
			{
				btn_drinkAgain.gameObject.SetActive(false);
				AudioManager.Instance.PlaySoundEffect("Sound/Window popup");
				AudioManager.Instance.PlaySoundEffect("Sound/Click button");
				btnNext.gameObject.SetActive(false);
				GameObject menu = Resources.Load("drink/menuLayer") as GameObject;
				GameObject go = Instantiate(menu);
				go.transform.SetParent(GameObject.Find("Canvas (1)").transform, false);
		
		
				Transform cupContainer = go.transform.Find("menuLayerbg/cupContainer");
				drinkContainer.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				cup.transform.SetParent(cupContainer, false);
			}
				
		});

		Vector3 pos = btnNext.position;
		btnNext.position = pos + new Vector3(1.1f, 0, 0);
		btnNext.DOMove(pos, 0.7f).SetEase(Ease.InOutBack);
	}

	/// <summary>
	/// True while the drink area is held down.
	/// </summary>
	bool isDrink;
	// Update is called once per frame
	void Update()
	{
		if (isDrink)
		{
			Vector3 pos = drinkContainer.position;
			// Lowers the drink by 0.2 units per second; from y = 0, as drinkAgin sets it, it
			// reaches -3.8 after 19 s of holding.
			pos.y -= Time.deltaTime / 5;
			drinkContainer.position = pos;
			if (pos.y <= -3.8f)
			{
				drinkEnd();
				drinkTouch.gameObject.SetActive(false);
				drinkTouch.enabled = false;
				isDrink = false;
				// The drink ends 3 units below the threshold, and the touch area is switched off
				// so it can't restart.
				drinkContainer.position = pos - new Vector3(0, 3, 0);
			}
		}
	}

	/// <summary>
	/// Puts the drink back at the world origin and shows the touch area again; drinking resumes
	/// only on the next press.
	/// </summary>
	public void drinkAgin()
	{
		btn_drinkAgain.gameObject.SetActive(false);
		drinkContainer.position = Vector3.zero;
		drinkTouch.gameObject.SetActive(true);
		drinkTouch.enabled = true;
	}
}
