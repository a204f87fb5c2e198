/*
 * Keeps a single persistent debug canvas whose button opens the Bluetooth panel through the view
 * manager. Duplicate canvases destroy themselves in Awake, before their Start runs.
 */
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;

public class BluetoothDebugCanvas : MonoBehaviour
{
	public static BluetoothDebugCanvas Instance;

	void Awake()
	{
		if (Instance != null)
		{
			Destroy (gameObject);
			return;
		}

		DontDestroyOnLoad (gameObject);
		Instance = this;
	}

	public void OnClick_Bluetooth()
	{
		Singleton<ViewManager>.Instance.ShowPanel ("pBluetoothPanel", true);
	}
		
}
