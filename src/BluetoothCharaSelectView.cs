/*
 * Character selection page of the Bluetooth flow. Initialize adds a frame with a countdown value
 * of 60 and a Decide button that starts inactive. Each focus rebuilds the fighter grid, and each
 * frame the Decide button is enabled only while a grid item is selected. Pressing Decide and
 * letting the countdown finish both run GotoWazaSelect, which stores the chosen fighter on the
 * controller and moves to move selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using PlatformPlayerPrefs;
using Jalrivia.Shared.DefinitionServices;
using Jalrivia.Shared.Models;
using Jalrivia.Shared.MVC.Events;
using ZalviDor.Common;
using static ZalviDor.Common.BattleContext;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.GameSystem.Services;
using ZalviDor.Common.UIResourceManagement;
using Jalrivia.GameSystem.Extensions;
using ZalviDor.Common.FighterDefinition;
using RTL.Extensions.Collections.Generic;
using Economy.Server.Shared.Definitions.MasterDefinitions;
using Jalrivia.GameSystem.UI;

public class BluetoothCharaSelectView : BluetoothViewBase {
    public CharacterBluetoothSelectFighterGrid fighterGrid;

    public override void Initialize(BluetoothController controller)
    {
        base.Initialize(controller);
        CreateBluetoothFrame("Character Select", string.Empty, 60);
        CreateBluetoothBottomButton("Decide", GotoWazaSelect, false);
    }

    public override void OnFocused(int index)
    {
        fighterGrid.Initialize(Controller);
        base.OnFocused(index);
    }

    void Update()
    {
        // A rematch waiting dialog still open when this page is reached is cleaned up on every
        // frame the page runs.
        if (BluetoothWaitRematchDialog.Instance != null)
        {
            BluetoothWaitRematchDialog.Instance.Cleanup();
        }

        bool isSelected = fighterGrid.IsSelectedItem();
        if (Controller.View.bottomButton != null)
        {
            if (isSelected == true)
            {
                Controller.View.bottomButton.ActiveButton();
            }
            else
            {
                Controller.View.bottomButton.NonSelectButton();
            }
        }
    }

    protected void OnDisable()
    {
        this.fighterGrid.ClearGrid();
    }

    public void GotoWazaSelect()
    {
        // The countdown is stopped first, so it cannot call GotoWazaSelect a second time after a
        // Decide press.
        Controller.View.bluetoothFrame.StopCountDown();
        Controller.selectedFighter = fighterGrid.GetSelectedItemFighter();

        // With dummy data the page goes straight to move selection. Otherwise it switches only
        // inside the success callback, after the fighter has been refreshed from the backend.
        if (Controller.Model.IsDummyUsed == true)
        {
            Controller.View.SwitchPage(BluetoothMode.WazaSelect);
        }
        else
        {
            FightingService.Instance.UpdateFighterFromBackend(Controller.selectedFighter, (callbackFighter) =>
            {
                Controller.View.SwitchPage(BluetoothMode.WazaSelect);

            }, (errorMsg) =>
            {

            }, false);
        }
    }

    protected override void OnCountDownFinished()
    {
        GotoWazaSelect();
    }
}
