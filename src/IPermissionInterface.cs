/*
 * Callbacks reporting a permission request as granted or denied, identified by request code.
 */
using UnityEngine;

public interface IPermissionInterface
{
	void onPermissionGranted(string requestCode);
	void onPermissionDenied(string requestCode);
}
