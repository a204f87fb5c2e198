/*
 * One row in the Bluetooth device list. It alternates its background by index and toggles a
 * selection highlight. Clicking a focused row only unfocuses it. Clicking an unfocused row first
 * resets the list page for the controller's current mode and then focuses this row.
 */
using Jalrivia.Analytics;
using Jalrivia.GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared;
using Jalrivia.GameSystem.DataAccess.Sql.Definitions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views;
using Jalrivia.Shared.Views.Components;

public class BluetoothDeviceButton : MonoBehaviour {

    public GameObject selectedImage;
    public GameObject BG1;
    public GameObject BG2;
    public Text deviceName;
    public int Index;
    public BluetoothController Controller;

    private bool mFocused;

    public bool IsFocused {
        get { return mFocused; }
        set {
            // Skips writes that change nothing, so the highlight is touched only on a real change.
            if (mFocused == value)
                return;
            mFocused = value;
            selectedImage.gameObject.SetActive(mFocused);
        }
    }

    public void Initialize(int index, BluetoothController controller) {
        Index = index;
        Controller = controller;
        // Even indices show BG1 and odd ones show BG2; for example, index 3 gives 3 % 2 == 1 and
        // shows BG2. A negative index gives a negative remainder, so neither background shows.
        BG1.SetActive((Index % 2) == 0);
        BG2.SetActive((Index % 2) == 1);
        // Applies the focus state directly, because the IsFocused setter ignores assignments that
        // leave the value unchanged.
        selectedImage.gameObject.SetActive(mFocused);
    }

    #region Button Events
    public void OnClicked() {
        if (IsFocused) {
            IsFocused = false;
            return;
        }
        ((BluetoothDeviceListView)Controller.View.viewList[(int)Controller.View.CurrentMode]).Reset();
        IsFocused = true;
    }

    private void OnFocusChange(bool focused) {
       
        IsFocused = focused;
    }
    #endregion
}
