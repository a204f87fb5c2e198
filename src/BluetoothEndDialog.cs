/*
 * Clicking tells the Bluetooth link that rematching has ended, cleans up the link and destroys
 * this dialog.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;

public class BluetoothEndDialog : Dialog
{
    public void OnClicked()
    {
        BluetoothInterface.OnRematchEndClicked();
        BluetoothInterface.Cleanup();
        GameObject.Destroy(gameObject);
    }
}
