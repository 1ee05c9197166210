/*
 * Callbacks for a more-games view's image downloads and appearance, plus three animation type
 * values.
 */
using UnityEngine;

public interface IMoreGameInterface
{
	void OnMoreGameDownloadImagesFinished(string message);
	void OnMoreGameDidAppear(string message);
	void OnMoreGameDidDisappear(string message);
}

public enum MoreGameAnimationType
{
	MGAT_NORMAL = 0,
	MGAT_BOUNCE = 1,
	MGAT_EXPAND = 2,
}
