/*
 * Keeps the Bluetooth debug display name and user id in PlayerPrefs under the two public keys that
 * the UI manager reads. On start it shows the saved name, or generates and saves a random
 * 5-character one. It creates a 10-character user id if none is stored, and saves every edit made
 * in the input field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class InputBluetoothDebugName : MonoBehaviour
{
	public static string BLUETOOTH_DEBUG_NAME_KEY = "BLUETOOTH_DEBUG_NAME_KEY";
	public static string BLUETOOTH_DEBUG_USER_ID_KEY = "BLUETOOTH_DEBUG_USER_ID_KEY";
	private const string PASSWORD_CHARS = "0123456789abcdefghijklmnopqrstuvwxyz";

	public InputField input;

	void Start()
	{
		if (PlayerPrefs.HasKey (BLUETOOTH_DEBUG_NAME_KEY) && PlayerPrefs.GetString (BLUETOOTH_DEBUG_NAME_KEY).Length > 0) {
			input.text = PlayerPrefs.GetString (BLUETOOTH_DEBUG_NAME_KEY);
		}
		else{
			input.text = GeneratePassword(5);
			PlayerPrefs.SetString (BLUETOOTH_DEBUG_NAME_KEY, input.text);
			PlayerPrefs.Save ();
		}

		if (!PlayerPrefs.HasKey (BLUETOOTH_DEBUG_USER_ID_KEY) || PlayerPrefs.GetString (BLUETOOTH_DEBUG_USER_ID_KEY).Length == 0)
		{
			PlayerPrefs.SetString (BLUETOOTH_DEBUG_USER_ID_KEY,GeneratePassword(10));
			PlayerPrefs.Save ();
		} 

	}

	public static string GeneratePassword(int length)
	{
		// Picks each character uniformly from the 36 lowercase letters and digits, so length 5
		// gives strings like 4k0zq; a length of 0 returns an empty string.
		var chars = new StringBuilder (length);
		var r = new System.Random();

		for (int i = 0; i < length; i++) {
			var index = r.Next (PASSWORD_CHARS.Length);
			var code = PASSWORD_CHARS [index];
			chars.Append (code);
		}

		return chars.ToString ();
	}
	
	public void OnInputChanged()
	{
		PlayerPrefs.SetString (BLUETOOTH_DEBUG_NAME_KEY, input.text);
		PlayerPrefs.Save ();
	}
}
