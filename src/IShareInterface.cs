/*
 * Callbacks for share and image-save outcomes, each with a string message.
 */
using UnityEngine;

public interface IShareInterface
{
	void OnShareSuccessed(string message);
	void OnShareFailed(string message);

	void OnSaveImageSuccessed(string message);
	void OnSaveImageFailed(string message);
}
