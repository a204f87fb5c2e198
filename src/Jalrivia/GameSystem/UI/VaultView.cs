/*
 * Holds the vault screen's slot grid, key grid and key total, and switches between the slot area
 * and the unlock-chest area. SwitchScreen records the chosen screen in currentScreen and toggles
 * the two containers.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class VaultView : BaseUIView
    {
        public enum VaultScreen
        {
            VaultScreen,
            UnlockChestScreen,
            OpenChestScreen
        }

        public VaultSlotItemGrid VaultSlotItemGrid;
        public Text TotalKeyQuantity;

        public GameObject SlotContainer;
        public GameObject UnlockChestContainer;

        public VaultKeyItemGrid VaultKeyItemGrid;

        public VaultScreen currentScreen;

        #region Public Methods

        /// <summary>
        /// VaultScreen shows the slots and hides the unlock area. UnlockChestScreen only activates
        /// the unlock area and leaves the slot container as it was. OpenChestScreen only records
        /// the screen.
        /// </summary>
        public void SwitchScreen(VaultScreen screen)
        {
            currentScreen = screen;

            switch (screen)
            {
                case VaultScreen.VaultScreen:
                    this.SlotContainer.SetActive(true);
                    this.UnlockChestContainer.SetActive(false);
                    break;
                case VaultScreen.UnlockChestScreen:
                    this.UnlockChestContainer.SetActive(true);
                    break;
                case VaultScreen.OpenChestScreen:
                    break;
            }
        }

        public void UpdateTotalKeyQuantity(int amount)
        {
            TotalKeyQuantity.text = amount.ToString();
        }
        #endregion
    }
}
