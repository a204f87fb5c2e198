using UnityEngine;

public class BattleTestErrorDialog : MonoBehaviour
{
	bool flag = false;

	public void OnClicked()
	{
		// Keeps a double tap from reporting the click twice before the object is destroyed.
		if (flag) {
			return;
		}

		flag = true;

		BluetoothInterface.OnErrorDialogClicked ();
		Destroy (gameObject);
	}
}
