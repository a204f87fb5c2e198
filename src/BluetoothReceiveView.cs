/*
 * Shows who sent a fight invitation. Accepting opens the connection page in its invitation-accept
 * wait, which moves to character select once the link connects.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI;
using static ZalviDor.Common.BattleContext;

public class BluetoothReceiveView : BluetoothViewBase
{
    public Text textUI;

    override public void OnFocused(int index)
    {
        textUI.text = "Invite to Fight from " + Controller.opponentName;
    }

    public void GotoBattle()
    {
        Controller.View.SwitchPage(BluetoothMode.Connection, (int)BluetoothConnectionView.eConnectionType.InvitationAccept);
    }
}
