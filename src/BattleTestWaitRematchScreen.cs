/*
 * A wait-for-rematch screen that ends the rematch and closes itself when the user clicks End or
 * when the connection state reads 0.
 */
using UnityEngine;

public class BattleTestWaitRematchScreen : MonoBehaviour
{
	void Update()
	{
		if (BluetoothInterface.IsConnected () == 0) {
			OnEndClicked ();
		}
	}

	public void OnEndClicked()
	{
		BluetoothInterface.OnRematchEndClicked ();
		Destroy (gameObject);
	}
}
