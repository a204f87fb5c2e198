/*
 * Builds a scrollable list of found Bluetooth devices. Setup clears the old entries and starts a
 * coroutine that, every 2 seconds, appends a button for each device index not yet shown and then
 * sets the content height to match. While the coroutine runs, entries are only added and never
 * removed or relabeled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleTestDeviceListScreen : MonoBehaviour
{
	public GameObject devicePrefab;
	public RectTransform contentRect;

	public BattleTestBuletoothUIManager Parent;

	List<GameObject> deviceList = new List<GameObject>();

	public void Setup()
	{
		Clear ();
		StartCoroutine ("IE_UpdateDeviceList");
	}

	IEnumerator IE_UpdateDeviceList()
	{
		while (true) {
			int deviceListNum = BluetoothInterface.GetDeviceInfoNum ();

			// Only new indices are added; for example, with 2 shown and 5 reported, buttons are
			// created for indices 2, 3 and 4.
			if (deviceList.Count < deviceListNum) {
				for (int i = deviceList.Count; i < deviceListNum; ++i) {
					GameObject devObj = (GameObject)GameObject.Instantiate (devicePrefab);
					devObj.transform.SetParent (contentRect.transform, false);

					BattleTestBluetoothDeviceButton devButton = devObj.GetComponent<BattleTestBluetoothDeviceButton> ();
					devButton.deviceName.text = BluetoothInterface.GetDeviceInfo (i);
					devButton.Index = i;
					devButton.Parent = Parent;
					deviceList.Add (devObj);
				}

				UpdateContentSize ();
			}

			yield return new WaitForSeconds (2.0f);
		}
	}

	void UpdateContentSize()
	{
		Vector2 size = contentRect.sizeDelta;
		// Each entry gets 108 units of height, so 3 devices give a content height of 324.
		size.y = 108f * deviceList.Count;
		contentRect.sizeDelta = size;
	}

	void Clear()
	{
		for (int i = 0; i < deviceList.Count; ++i) {
			Destroy (deviceList [i]);
		}

		deviceList.Clear ();

		StopCoroutine ("IE_UpdateDeviceList");
	}
}
