/*
 * Waiting page shown while a Bluetooth link is being set up; the index passed to OnFocused, read
 * as eConnectionType, chooses which polling coroutine runs. A device search ends on the device
 * list once at least one device is reported; if none has appeared after ten seconds, it returns to
 * the top page with a message. The invitation and battle waits poll until the link reports
 * connected, then open character select or start the battle. Meanwhile Update animates the
 * trailing dots of the window text.
 */
using System.Collections;
using UnityEngine;
using static ZalviDor.Common.BattleContext;
using Jalrivia.GameSystem.UI;

public class BluetoothConnectionView : BluetoothViewBase
{
    public enum eConnectionType
    {
        DeviceList, // 相手のデバイスをリストするのを待つ
        InvitationAccept,   // 招待が受理されるのを待つ
        Battle  // 戦闘シーンに移行するのを待つ
    };

    public GameObject loadingIconPrefab;
    public GameObject loadingIconRoot;
    /// <summary>
    /// Frames left before the next dot step; it is reset to 10 after each step, so the text changes
    /// once every 11 frames.
    /// </summary>
    int waitCount = 0;

    const int DEVICE_NUM_THRESHOLD = 1;
    
    public override void Initialize(BluetoothController controller)
    {
        base.Initialize(controller);
        CreateBluetoothFrame("Matching Menu");
        CreateBluetoothWindow("Searching");
        CreateBluetoothBottomButton("Cancel", GotoTop, true);

        //  メッセージウィンド横にローディングアイコンをつける
        var loadingIcon = GameObject.Instantiate(loadingIconPrefab);
        loadingIcon.transform.SetParent(loadingIconRoot.transform, false);
        loadingIcon.GetComponent<Animator>().enabled = true;
    }

    public override void OnFocused(int index)
    {
        base.OnFocused(index);

        switch ((eConnectionType)index)
        {
            case eConnectionType.DeviceList:
                // Both coroutines run at once, and whichever reaches its goal first switches page.
                // Switching away deactivates this page, and its OnDisable stops the other
                // coroutine.
                StartCoroutine("IE_CheckSearchTime");
                StartCoroutine("IE_CheckDeviceNum");
                break;

            case eConnectionType.InvitationAccept:
                StartCoroutine("IE_CheckInvitationAccept");
                break;

            case eConnectionType.Battle:
                StartCoroutine("IE_CheckTransitionBattle");
                break;
        }
    }

    void Update()
    {
        if (windowCreateDesc == null)
        {
            return;
        }

        if(waitCount > 0)
        {
            waitCount--;
            return;
        }

        waitCount = 10;

        var text = Controller.View.bluetoothWindow.GetText();

        // Cycles through Searching, Searching., Searching.., Searching... and back. Any other text
        // is left unchanged, so the cycle only runs while the window shows one of these four.
        switch (text)
        {
            case "Searching":
                Controller.View.bluetoothWindow.SetText("Searching.");
                break;

            case "Searching.":
                Controller.View.bluetoothWindow.SetText("Searching..");
                break;
            case "Searching..":
                Controller.View.bluetoothWindow.SetText("Searching...");
                break;

            case "Searching...":
                Controller.View.bluetoothWindow.SetText("Searching");
                break;
        }
    }

    void OnCancelClicked()
    {
        GotoTop();
    }

    void OnDisable()
    {
        // The coroutines are stopped by name because they were started with the string overload,
        // which only the string form of StopCoroutine stops.
        StopCoroutine("IE_CheckSearchTime");
        StopCoroutine("IE_CheckDeviceNum");
        StopCoroutine("IE_CheckTransitionBattle");
        StopCoroutine("IE_CheckInvitationAccept");
    }

    IEnumerator IE_CheckSearchTime()
    {
        yield return new WaitForSeconds(10);

        if (BluetoothInterface.GetDeviceInfoNum() > 0)
        {
            Controller.View.SwitchPage(BluetoothMode.DeviceList);
        }
        else
        {
            // Leaves a message for BluetoothTopView, which shows it once on its next setup and
            // then clears it.
            BluetoothTopView.displayText = "近くのデバイスが表示されませんでした。\n「Search」をタッチすると再度検索を行います。";
            Controller.View.SwitchPage(BluetoothMode.Top);
        }
    }

    IEnumerator IE_CheckDeviceNum()
    {
        while(BluetoothInterface.GetDeviceInfoNum() < DEVICE_NUM_THRESHOLD)
        {
            yield return null;
        }

        Controller.View.SwitchPage(BluetoothMode.DeviceList);
    }

    IEnumerator IE_CheckTransitionBattle()
    {
        // IsConnected returns an int; the loop checks it once per frame until it equals 1.
        while (BluetoothInterface.IsConnected() != 1)
        {
            yield return null;
        }
        Debug.Log("Connected!");
        Controller.ShiftBattle();
    }

    IEnumerator IE_CheckInvitationAccept()
    {
        while (BluetoothInterface.IsConnected() != 1)
        {
            yield return null;
        }
        Debug.Log("Connected!");
        Controller.View.SwitchPage(BluetoothMode.CharaSelect);
    }

}
