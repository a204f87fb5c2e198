/*
 * Top page of the Bluetooth menu. It shows a message window and a Search button, which registers
 * the link callbacks, checks authorization and then moves to device search.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using static ZalviDor.Common.BattleContext;
using Jalrivia.Shared.Base;

public class BluetoothTopView : BluetoothViewBase {
    /// <summary>
    /// Holds a message for the next setup only. Another page can set it; Initialize shows it, or
    /// the default text when it is empty, and then clears it.
    /// </summary>
    static public string displayText = string.Empty;

    public override void Initialize(BluetoothController controller)
    {
        base.Initialize(controller);
        CreateBluetoothFrame("Matching Menu");

        if (displayText.Length == 0)
        {
            displayText = "You can search opponents using Bluetooth.\nWhen you touch \"search\" icon,\n you start seatching for the opponent.";
        }
        CreateBluetoothWindow(displayText);
        CreateBluetoothBottomButton("Search", OnButtonClicked, true);
        displayText = string.Empty;
    }

    public override void OnFocused(int index)
    {
        // Set up again on every focus, so a message left in displayText shows.
        Initialize(Controller);
        base.OnFocused(index);
    }

    void OnButtonClicked()
    {
        GotoDeviceList();
    }

    public void GotoDeviceList()
    {
        BluetoothInterface.Initialize(Controller.OnInvitationReceived, Controller.OnRematchDialogShown, Controller.ShowError);
        BluetoothInterface.SetDelegate_OnErrorDialogShown(Controller.ShowError);

        if (BluetoothInterface.CheckAuth() == false)
        {
            // If the authorization check fails, the page stays on top.
            return;
        }

        Controller.GotoDeviceList();
    }
}
