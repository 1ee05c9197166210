/*
 * Callbacks around showing and dismissing a store product view controller.
 */
using UnityEngine;

public interface IRateToolInterface
{
	void willShowStoreProductViewController(string message);

	void dismissedStoreProductViewController(string message);
}
