/*
 * End-of-battle choices for a Bluetooth match. Rematch and character select both store on the
 * controller the page to open next, send a rematch request and show the rematch waiting dialog.
 * End marks the choice on the controller and shows the end dialog. Each choice then destroys this
 * dialog.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;

public class BluetoothRematchDialog : Dialog
{
    public GameObject cursor1;
    public GameObject cursor2;
    public GameObject cursor3;

    public void OnRematchClicked()
    {
        BluetoothController.Instance.reservedPage = ZalviDor.Common.BattleContext.BluetoothMode.Prefighter;
        BluetoothInterface.SendRematch();
        Singleton<ViewManager>.Instance.ShowDialog("Dialogs/BluetoothWaitRematchDialog", dialog =>
        {
            dialog.gameObject.SetActive(true);
        });

        GameObject.Destroy(gameObject);
    }

    public void OnCharaSelectClicked()
    {
        BluetoothController.Instance.reservedPage = ZalviDor.Common.BattleContext.BluetoothMode.CharaSelect;
        BluetoothInterface.SendRematch();
        Singleton<ViewManager>.Instance.ShowDialog("Dialogs/BluetoothWaitRematchDialog", dialog =>
        {
            dialog.gameObject.SetActive(true);
        });

        GameObject.Destroy(gameObject);
    }

    public void OnEndClicked()
    {
        BluetoothController.Instance.IsRematchEndClicked = true;
        Singleton<ViewManager>.Instance.ShowDialog("Dialogs/BluetoothEndDialog", dialog =>
        {
            dialog.gameObject.SetActive(true);
        });

        GameObject.Destroy(gameObject);
    }
}
