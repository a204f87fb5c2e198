/*
 * Keeps one persistent canvas that hosts the Bluetooth error dialog, the rematch dialog and the
 * wait-for-rematch screen, each created from a prefab as a child of this transform. The first
 * instance claims Instance and survives scene loads, and any later copy destroys itself.
 * ShowErrorDialog and OnRematchDialogShown are the callbacks that the UI manager hands to
 * BluetoothInterface.Initialize.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;

public class BattleTestBluetoothTestCanvas : MonoBehaviour
{
	public static BattleTestBluetoothTestCanvas Instance;

	public GameObject errorDialogPrefab;
	public GameObject rematchDialogPreab;
	public GameObject waitRematchScreen;

	GameObject waitRematchScreenObject;
	GameObject rematchDialog;

	void Start()
	{
		waitRematchScreenObject = null;

		if (Instance != null)
		{
			Destroy (gameObject);
			return;
		}

		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void ShowErrorDialog(BluetoothInterface.eErrorCode errorCode=BluetoothInterface.eErrorCode.ConnectFailed)
	{
        // Only ErrorByInGame opens a dialog; the default ConnectFailed, LostPeer and None all
        // return without showing anything.
        if (errorCode != BluetoothInterface.eErrorCode.ErrorByInGame)
        {
            return;
        }

		Debug.Log ("AAA_ShowError");
		GameObject d = (GameObject)GameObject.Instantiate (errorDialogPrefab);
		d.transform.SetParent (transform, false);
	}

	public void ShowRematchDialog()
	{
		// Unity's overloaded null check treats a destroyed object as null, so once the rematch
		// dialog destroys itself a new one can be shown.
		if (rematchDialog != null)
		{
			return;
		}

		GameObject d = (GameObject)GameObject.Instantiate (rematchDialogPreab);
		d.transform.SetParent (transform, false);
		rematchDialog = d;
	}

	public void ShowWaitRematchScreen()
	{
		GameObject d = (GameObject)GameObject.Instantiate (waitRematchScreen);
		d.transform.SetParent (transform, false);
		waitRematchScreenObject = d;
	}

	public void Cleanup()
	{
		if (waitRematchScreenObject != null)
		{
			Destroy (waitRematchScreenObject);
			waitRematchScreenObject = null;
		}
	}

	public void OnRematchDialogShown()
	{
		Instance.ShowRematchDialog ();
	}
}
