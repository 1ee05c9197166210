/*
 * A RawImage button that shows a cross-promotion icon supplied by PluginManager's moreGame. Start
 * hides the image, renames the object and registers that name with moreGame; the public On*
 * methods take string messages. Only on iOS and Android does it refresh the data and load the icon
 * file through WWW, showing the image once a texture arrives. A click plays an optional sound,
 * fires onClick and calls moreGame.show(2).
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent (typeof (UnityEngine.UI.RawImage))]
public class SmallClick : MonoBehaviour, IPointerClickHandler, IMoreGameInterface
{
	[Tooltip("是否自动加载，如果为false，需要调用RequestButtonInfo请求加载")]
	public bool AutoLoad = true;

	[Tooltip("点击音效")]
	public AudioClip clickSound;

	[HideInInspector]
	public bool isMoreGameShowing = false;
	/// <summary>
	/// Set only after a texture has loaded successfully.
	/// </summary>
	private bool isLoad = false;
    UnityEngine.UI.RawImage image;

    public UnityEvent moreGameDidAppear= new UnityEvent();

    public UnityEvent moreGameDidDisappear = new UnityEvent();

    public UnityEvent onClick = new UnityEvent();

    IEnumerator Start ()
	{
        this.image = this.GetComponent<UnityEngine.UI.RawImage>();
        // The image stays hidden until a texture is loaded.
        this.image.enabled = false;
        // The name registered on the next line is this fixed string.
        this.gameObject.name = "MoreGameButton";
        PluginManager.Instance.moreGame.setGameObjectNameForMGM(this.gameObject.name);
		if (AutoLoad)
			RequestButtonInfo ();
		yield return new WaitForSeconds (0.01f);
	}

    void RequestButtonInfo ()
	{
		// Other platforms load nothing, so the image stays hidden.
		if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
			return;
        PluginManager.Instance.moreGame.refresh();
        UpdateButtonTexture ();	
	}

	void Update(){
	}


    public void OnMoreGameDownloadImagesFinished (string message)
	{
   
        Debug.Log ("OnMoreGameDownloadImagesFinished:" + message);
		
		UpdateButtonTexture ();

   
	}

	public  void OnMoreGameDidAppear (string message)
	{
		isMoreGameShowing = true;
		// Stops any scheduled ChangeIcons call while the more-game view is showing.
		CancelInvoke ("ChangeIcons");

	
        if (moreGameDidAppear != null)
            moreGameDidAppear.Invoke();
      
	}
     
	public void OnMoreGameDidDisappear (string message)
	{
		isMoreGameShowing = false;
       
        if (moreGameDidDisappear != null)
            moreGameDidDisappear.Invoke();
	}



    void UpdateButtonTexture ()
	{
        string path = PluginManager.Instance.moreGame.getSmallButtonImagePath();

		// An empty path means no image yet; the download-finished message calls this again.
		if (path.Length == 0)
			return;

        Debug.Log("small path" + path);
        path = "file://" + path.Replace("//", "/");

        StartCoroutine(LoadTextureForSpriteRender(path, this.image,()=> {
            this.isLoad = true;
            this.image.enabled = true;
        }));


		// Cancelling first keeps a single schedule: the first call comes at 7 s, then one every 7
		// s.
		CancelInvoke ("ShowParticleNoSound");
		InvokeRepeating ("ShowParticleNoSound", 7f, 7f);
	}

	public void OnPointerClick (PointerEventData eventData)
	{    
		// The click is ignored only when the view is showing and no icon has loaded.
		if (isMoreGameShowing && !isLoad)
			return;

		if (clickSound)
			AudioSource.PlayClipAtPoint (clickSound, Camera.main.transform.position);

        if (this.onClick != null)
            this.onClick.Invoke();

        PluginManager.Instance.moreGame.show(2);	
	}

	IEnumerator LoadTextureForSpriteRender (string url, UnityEngine.UI.RawImage sr, System.Action callBack = null)
	{
		WWW www = new WWW (url);
		yield return www;
		// The texture and callback apply only when the load finished without an error. The WWW
		// object is disposed in either case.
		if(www.isDone && string.IsNullOrEmpty(www.error))
		{
			sr.texture = www.textureNonReadable;

			if (callBack != null)
				callBack.Invoke();
		}
        www.Dispose ();
	}
}
