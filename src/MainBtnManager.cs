/*
 * A collapsible in-game menu. The menu button slides in when the scene starts, and each click
 * toggles a pane of reset, home, rate-us and store buttons. The buttons fly from the menu button's
 * position out to the layout positions recorded in Start, and fly back when hidden. isShowing
 * blocks toggling while a show or hide animation runs. isShoeEnd records whether the pane is open,
 * and the child buttons act only while it is.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainBtnManager : MonoBehaviour
{


	public Transform btn_pane;

	public Button btn_menu, btn_reset, btn_home, btn_rateUs, btn_store;

	public bool isShowReset;

	/// <summary>
	/// Layout positions, captured in Start, in order reset, home, rate-us, store.
	/// </summary>
	private Vector3[] endPos = new Vector3[4];

	/// <summary>
	/// True while an entrance, show or hide tween runs; menuClick ignores clicks meanwhile.
	/// </summary>
	private bool isShowing;

	/// <summary>
	/// True from the moment a show starts until a hide starts; the child handlers require it.
	/// </summary>
	private bool isShoeEnd;

	/// <summary>
	/// World position of the menu button's origin, where collapsed buttons sit.
	/// </summary>
	private Vector3 btnHidePos;
	private Vector3 panPos;

	void Start()
	{
		this.btn_reset.onClick.AddListener(resetClick);
		this.btn_home.onClick.AddListener(homeClick);
		this.btn_rateUs.onClick.AddListener(reteUsClick);
        this.btn_store.onClick.AddListener(btnStoreClick);
        this.btn_menu.onClick.AddListener(menuClick);
        // Layout positions must be recorded before the buttons are moved to the hidden position
        // below.
        this.endPos[0] = this.btn_reset.transform.position;
		this.endPos[1] = this.btn_home.transform.position;
		this.endPos[2] = this.btn_rateUs.transform.position;
        this.endPos[3] = this.btn_store.transform.position;
		this.btn_reset.gameObject.SetActive(false);
		this.btn_home.gameObject.SetActive(false);
		this.btn_rateUs.gameObject.SetActive(false);
        this.btn_store.gameObject.SetActive(false);
		this.btn_pane.gameObject.SetActive(false);
		this.panPos = this.btn_pane.position;
		this.btnHidePos = this.btn_menu.transform.TransformPoint(Vector3.zero);
		this.btn_reset.transform.position = this.btnHidePos;
		this.btn_home.transform.position = this.btnHidePos;
		this.btn_rateUs.transform.position = this.btnHidePos;
        this.btn_store.transform.position = this.btnHidePos;

        isShowing = true;
		Vector3 pos = this.btn_menu.transform.position;
		// The menu button starts 1.1 world units to the left and slides back over 0.4 s, locking
		// toggles until it arrives.
		this.btn_menu.transform.position -= new Vector3(1.1f, 0, 0);
		this.btn_menu.transform.DOMove(pos, 0.4f).SetEase(Ease.OutExpo).OnComplete(()=>{
			isShowing = false;	
		});
	
		

	}

	// Update is called once per frame
	void Update()
	{

	}

	private void menuClick()
	{
		if(isShowing) return;
		isShowing = true;
		if(this.isShoeEnd)
		{
			this.hide();
		}
		else
		{
			this.show();
        }
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
        // Flipped right after the animation starts, so child buttons respond during the opening
        // animation.
        this.isShoeEnd = !this.isShoeEnd;
	}

	private void show()
	{
        // The pane starts 3.5 units above its rest position and slides down.
        this.btn_pane.position = panPos + new Vector3(0,3.5f,0);
		Ease ease = Ease.OutExpo;
		int n = 0;
        Vector3 toPosition;
		// Without reset, every later button takes the next slot down. Example: home goes to
		// endPos[0], rate-us to [1], store to [2], and the pane stops 0.85 units higher to match
		// the shorter column.
		if (this.isShowReset )
		{
            toPosition = panPos;
            this.btn_reset.gameObject.SetActive (true);
			this.btn_reset.transform.DOMove (this.endPos [n], 0.4f).SetEase (ease);
			n++;
		}
        else
        {
            toPosition = panPos + new Vector3(0, 0.85f, 0);
        }
		this.btn_home.gameObject.SetActive (true);
		this.btn_home.transform.DOMove (this.endPos [n], 0.4f).SetEase (ease);
		n++;
		this.btn_rateUs.gameObject.SetActive (true);
		this.btn_rateUs.transform.DOMove (this.endPos [n], 0.4f).SetEase (ease);
        n++;
        this.btn_store.gameObject.SetActive(true);
        this.btn_store.transform.DOMove(this.endPos[n], 0.4f).SetEase(ease);
        this.btn_pane.gameObject.SetActive(true);
		// Only the pane's tween releases the lock; the button tweens share its 0.4 s duration.
		this.btn_pane.DOMove(toPosition, 0.4f).SetEase(ease).OnComplete(()=>{
			isShowing = false;
		});
	}

	private void hide()
	{
		// Every button returns to btnHidePos and deactivates. The pane slides back up 3.5 units,
		// and its completion releases the lock.
		Ease ease = Ease.InExpo;
		float time = 0.4f;
        if (this.isShowReset )
		{
			this.btn_reset.transform.DOMove(this.btnHidePos, time).SetEase(ease).OnComplete(()=>{
				this.btn_reset.gameObject.SetActive (false); 
			});
		}
		this.btn_home.transform.DOMove(this.btnHidePos, time).SetEase(ease).OnComplete(()=>{
			this.btn_home.gameObject.SetActive (false);
		});
		this.btn_rateUs.transform.DOMove(this.btnHidePos, time).SetEase(ease).OnComplete(()=>{
			this.btn_rateUs.gameObject.SetActive (false);
		});
        this.btn_store.transform.DOMove(this.btnHidePos, time).SetEase(ease).OnComplete(() => {
            this.btn_store.gameObject.SetActive(false);
        });
		this.btn_pane.DOMove(panPos + new Vector3(0,3.5f,0), time).SetEase(ease).OnComplete(()=>{
			this.btn_pane.gameObject.SetActive (false);
			isShowing = false;
		});
	}

	private void resetClick()
	{
		if(!this.isShoeEnd) return;
		if (isShowReset)
		{
			// Stops every running tween without completing it before the scene is replaced.
			DOTween.KillAll(false);
			SceneManager.LoadScene("DecorationLayer");
            PluginManager.Instance.analyticsPlugin.SetUserProperty("level", "decorationlayer");
            AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
        }
	}

	private void homeClick()
	{
		if(!this.isShoeEnd) return;
		GameManager.Instance.resetSlushy ();
		DOTween.KillAll (false);
		// Unused assets are released before the home scene loads.
		Resources.UnloadUnusedAssets ();
		SceneManager.LoadScene ("HomeScene");
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
    }



	private void reteUsClick()
	{
		if(!this.isShoeEnd) return;
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
        GameObject popup = Instantiate (Resources.Load ("UI/reteusPrefab") as GameObject);
		// Passing false keeps the prefab's own local layout under this object instead of its world
		// position.
		popup.transform.SetParent (this.transform, false);
    }

    private void btnStoreClick()
    {
        if (!this.isShoeEnd) return;
        AudioManager.Instance.PlaySoundEffect("Sound/Click button", 1f, 0f);
        GameObject popup = Instantiate(Resources.Load("UI/storePrefab") as GameObject);
        popup.transform.SetParent(this.transform, false);
    }
}
