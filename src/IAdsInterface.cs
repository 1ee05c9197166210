/*
 * Callbacks invoked on ad lifecycle events, each receiving a single string message.
 */
using UnityEngine;

public interface IAdsInterface
{
	void OnAdsLoaded(string message);
	void OnAdsFailed(string message);
	void OnAdsWillCollapse(string message);
	void OnAdsCollapsed(string message);
	void OnAdsExpanded(string message);
	void OnAdsClicked(string message);
	void OnRewarded(string message);
}
