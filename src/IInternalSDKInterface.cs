/*
 * Callbacks for network and user data readiness, user data restore, share results and webview
 * opening or closing, each taking a string.
 */
using UnityEngine;

public interface IInternalSDKInterface
{
	void OnNetworkIsReady(string message);
	void OnUserDataIsReady(string message);
	void OnRestoreUserDataSuccessfully(string message);
	void OnRestoreUserDataFailed(string message);
	void OnShareSuccessed(string message);
	void OnShareFailed(string message);
	void OnWillOpenWebview(string message);
	void OnWillCloseWebview(string message);
}
