/*
 * A device-list entry that, when clicked, asks Parent to invite the device at Index.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleTestBluetoothDeviceButton : MonoBehaviour
{
	public Text deviceName;		
	public int Index;		
	public BattleTestBuletoothUIManager Parent;

	public void OnClicked()
	{
		Parent.OnDeviceSelected (Index);
	}
}
