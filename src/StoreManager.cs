/*
 * Animates a store panel: Start grows the bg transform from zero to full size over 0.7 seconds
 * with an overshooting ease, and closeClick shrinks it back over 0.7 seconds before destroying the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoreManager : MonoBehaviour {

    public Transform bg;

    // Use this for initialization
    void Start () {

        bg.localScale = Vector3.zero;

        // Tweens use this game object as their id, so they can be killed together.
        bg.DOScale (1f, 0.7f).SetEase (Ease.OutBack).SetId (gameObject);

	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void allClick()
    {
    }
    public void foodClick()
    {
    }

    public void decoreationClick()
    {
    }

    public void noadsClick()
    {
    }
    public void restoreClick()
    {
    }

    public void closeClick()
    {
        bg.DOScale (0f, 0.7f).SetEase (Ease.InBack).SetId (gameObject).OnComplete (()=>{

            // Kills every tween carrying this object's id before the object is destroyed.
            DOTween.Kill (gameObject);
            Destroy (gameObject);

        });
    }
}
