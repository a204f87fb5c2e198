/*
 * Lists the nearby devices found by the Bluetooth search as buttons and lets the player pick one.
 * Each focus destroys the old buttons and builds one per device the link reports, each given its
 * device index and the controller. Update enables the Decide button only while some device button
 * is focused. Decide reports the focused device's index to the controller.
 */
using UnityEngine;
using UnityEngine.UI;
using static ZalviDor.Common.BattleContext;
using System.Collections.Generic;
using Jalrivia.GameSystem.UI;

public class BluetoothDeviceListView : BluetoothViewBase
{
    public GameObject devicePrefab;
    public RectTransform contentRect;

    List<BluetoothDeviceButton> deviceList = new List<BluetoothDeviceButton>();

    public override void Initialize(BluetoothController controller)
    {
        base.Initialize(controller);
        CreateBluetoothFrame("Matching Menu", "Select Target");
        CreateBluetoothBottomButton("Decide", OnSelectButtonClicked, false);
    }

    public override void OnFocused(int index)
    {
        base.OnFocused(index);
        // Clear empties the list first, so the loop below starts at index 0 and builds a button
        // for every reported device; with no devices the list stays empty.
        Clear();
        int deviceCount = BluetoothInterface.GetDeviceInfoNum();
        if (deviceList.Count < deviceCount)
        {
            for (int i = deviceList.Count; i < deviceCount; i++)
            {
                GameObject prefab = GameObject.Instantiate(devicePrefab);
                prefab.transform.SetParent(contentRect.transform, false);
                BluetoothDeviceButton device = prefab.GetComponent<BluetoothDeviceButton>();
                device.deviceName.text = BluetoothInterface.GetDeviceInfo(i);
                device.Initialize(i, Controller);
                deviceList.Add(device);
            }

            UpdateContentSize();
        }
        // Every button starts unfocused, so Decide stays inactive until the player picks a device.
        Reset();
    }

    void UpdateContentSize()
    {
        Vector2 tmp = contentRect.sizeDelta;
        // Each row is 108 units tall, so three devices give the scroll content a height of 324.
        tmp.y = 108f * deviceList.Count;
        contentRect.sizeDelta = tmp;
    }


    void Update()
    {
        bool isFocused = false;
        for (int i = 0; i < deviceList.Count; i++)
        {
            if (deviceList[i].IsFocused)
            {
                isFocused = true;
                break;
            }
        }

        // The shared button is switched only when this page has registered a bottom button
        // description.
        if (bottomButtonCreateDesc != null)
        {
            if (isFocused == true)
            {
                Controller.View.bottomButton.ActiveButton();
            }
            else
            {
                Controller.View.bottomButton.NonSelectButton();
            }
        }
    }

    void Clear()
    {
        for (int i = 0; i < deviceList.Count; i++)
        {
            Destroy(deviceList[i].gameObject);
        }
        deviceList.Clear();
    }

    public void Reset()
    {
        for (int i = 0; i < deviceList.Count; i++)
        {
            deviceList[i].IsFocused = false;
        }
    }

    public void OnSelectButtonClicked()
    {
        for (int i = 0; i < deviceList.Count; i++)
        {
            if (deviceList[i].IsFocused == true)
            {
                Controller.OnDeviceSelected(deviceList[i].Index);
            }
        }
    }
}
