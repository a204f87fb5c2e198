/*
 * Rematch dialog buttons: Rematch sends a request and opens the wait screen, and End tells
 * BluetoothInterface. Both then destroy the dialog.
 */
using UnityEngine;

public class BattleTestRematchDialog : MonoBehaviour
{
	public void OnRematchClicked()
	{
		Debug.Log ("OnRematchClicked");
		BluetoothInterface.SendRematch ();
		BattleTestBluetoothTestCanvas.Instance.ShowWaitRematchScreen ();

		Destroy (gameObject);
	}

	public void OnEndClicked()
	{
		BluetoothInterface.OnRematchEndClicked ();
		Destroy (gameObject);
	}
}
