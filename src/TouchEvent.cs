/*
 * Relays pointer press and release events received through the event system to two optional
 * callbacks, so other scripts can react to touches by assigning them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class TouchEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action touchDown = null;
    public Action touchUp = null;

	// Use this for initialization
	void Start () {
        
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void OnPointerDown(PointerEventData eventData)
    {
        // With no callback assigned, a press is simply ignored.
        if (touchDown != null)
            touchDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (touchUp != null)
            touchUp();
    }
}
