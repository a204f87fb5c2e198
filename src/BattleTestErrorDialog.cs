/*
 * An error dialog button that, on its first click only, notifies BluetoothInterface and destroys
 * the dialog.
 */
using UnityEngine;

public class BattleTestErrorDialog : MonoBehaviour
{
	bool clicked = false;

	public void OnClicked()
	{
		if (clicked) {
			return;
		}

		clicked = true;

		BluetoothInterface.OnErrorDialogClicked ();
		Destroy (gameObject);
	}
}
