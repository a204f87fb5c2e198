/*
 * A grid cell that shows one vault slot in one of five states by activating a single matching
 * panel. Initialize copies the state, container and slot from the grid's info object, fills every
 * panel, then runs the countdown once. Update reruns the countdown each frame and switches the
 * cell to the chest-unlock panel when the time reaches zero. Prices come from the player's offers,
 * matched by product id. The button handlers either broadcast a message, call the fighting
 * service, or open the store or map panel through the view manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.GameSystem.UI
{
    public class VaultSlotItem : Jalrivia.Shared.Views.Components.FillableGridItem
    {
        public VaultSlotItemInfo.VaultSlotState State;
        public ContainerInfo Container;
        public SlotInventoryItem Slot;

        [Header("Slot Lock State")]
        public GameObject SlotLockPanel;

        [Header("Slot Unlock State")]
        public GameObject SlotUnlockPanel;
        public Text SlotUnlockPriceText;

        [Header("Slot Empty State")]
        public GameObject SlotEmptyPanel;

        [Header("Lock Chest State")]
        public GameObject LockChestPanel;
        public Text LockChestCountDownTimerText;
        public Image LockChestProgressBarImage;
        public Image LockChestImage;
        public Text LockChestUnlockPriceText;

        [Header("Unlock Chest State")]
        public GameObject UnlockChestPanel;
        public Image UnlockChestImage;
        public Text UnlockChestTierText;

        /// <summary>
        /// Cached in Initialize and used by UpdateLockChestPanel to find the chest offer.
        /// </summary>
        private PlayerInfo playerInfo;

        /// <summary>
        /// Offer for unlocking the chest early, found from a product key that depends on the
        /// current UTC time; the countdown reads its price every frame, so it must be set before
        /// the countdown runs.
        /// </summary>
        private Offer keyContainerOffer;
        private string keyProductKey;

        /// <summary>
        /// Set by UpdateSlotUnLockPanel and later read by the fund check in
        /// OnVaultSlotUnlockClicked.
        /// </summary>
        private Offer slotOffer;
        private Offer containerOffer;

        #region Public Methods

        /// <summary>
        /// Uses an "as" cast, so it yields null when the grid object is of another type.
        /// </summary>
        public VaultSlotItemInfo Info
        {
            get { return GridObject as VaultSlotItemInfo; }
        }

        /// <summary>
        /// Order matters: UpdateVaultItem fills Container and Slot, which the panels read, and
        /// UpdateLockChestPanel sets keyContainerOffer, which UpdateChestLockTimeRemain then reads.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            playerInfo = FightingService.Instance.PlayerInfo;

            UpdateVaultItem();
            UpdatePanels();
            UpdateChestLockTimeRemain();
        }

        public override void Update()
        {
            base.Update();
            UpdateChestLockTimeRemain();
        }

        /// <summary>
        /// Fills every panel whatever the current state, so a later state switch only has to toggle
        /// visibility.
        /// </summary>
        private void UpdatePanels()
        {
            UpdateSlotLockPanel();
            UpdateSlotUnLockPanel();
            UpdateLockChestPanel();
            UpdateUnlockChestPanel();
        }

        private void UpdateSlotLockPanel()
        {

        }

        private void UpdateSlotUnLockPanel()
        {
            PlayerInfo player = FightingService.Instance.PlayerInfo;
            // FirstOrDefault takes the first offer whose product id matches the slot's product id.
            slotOffer = player.Offers.FirstOrDefault(o => o.Product.ProductId == this.Slot.ProductId);

            float priceAmount = slotOffer.Pricepoints["HC"];
            SlotUnlockPriceText.text = priceAmount.ToString();
        }

        private void UpdateLockChestPanel()
        {
            if (Container != null)
            {
                LockChestImage.sprite = Container.GetImage();
                // The product key is picked for the current UTC time, so this price is a snapshot
                // taken at Initialize.
                string productKey = Container.ContainerInventoryItem.GetUnlockProductFromUTCTime(System.DateTime.UtcNow);
                keyContainerOffer = playerInfo.Offers.FirstOrDefault(o => o.Product.ProductId == productKey);
                LockChestUnlockPriceText.text = keyContainerOffer.Pricepoints["HC"].ToString();
            }
        }

        private void UpdateChestLockTimeRemain()
        {
            if (Container != null)
            {
                // Negative remaining times are clamped to 0, so an expired timer counts as
                // finished.
                int secondsRemaining = Mathf.Max(0, Container.ContainerInventoryItem.GetSecondsRemaining(System.DateTime.UtcNow));

                // Once the time reaches zero, every following frame calls UpdateState again, which
                // only re-applies the same panel.
                if(secondsRemaining <= 0)
                {
                    UpdateState(VaultSlotItemInfo.VaultSlotState.ChestUnlock);
                }
                else
                {
                    // For example, 3725 seconds becomes "01h:02m:05s"; TimeSpan.Hours leaves out
                    // whole days, so 90000 seconds shows "01h:00m:00s".
                    System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(secondsRemaining);
                    string timeString = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                    timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

                    LockChestCountDownTimerText.text = timeString;

                    float minutesRemaining = Mathf.Max(0, Container.ContainerInventoryItem.GetMinutesRemaining(System.DateTime.UtcNow));
                    float durationInMinutes = Container.ContainerInventoryItem.GetTotalDuration();

                    // Fraction of the duration still left, kept between 0 and 1; for example, 30
                    // of 120 minutes gives 0.25.
                    float normalizedTime = Mathf.Clamp01(minutesRemaining / (float)durationInMinutes);

                    LockChestUnlockPriceText.text = keyContainerOffer.Pricepoints["HC"].ToString();
                }
            }
        }

        private void UpdateUnlockChestPanel()
        {
            if (Container != null)
            {
                UnlockChestImage.sprite = Container.GetImage();
                // For example, tier 3 gives "Tier 3".
                UnlockChestTierText.text = "Tier " + Container.ContainerInventoryItem.GetContainerTier();
            }
        }

        /// <summary>
        /// Requires Info to be a VaultSlotItemInfo; the copied fields drive the rest of the cell.
        /// </summary>
        private void UpdateVaultItem()
        {
            this.State = Info.State;
            this.Container = Info.Container;
            this.Slot = Info.Slot;

            SwitchPanel(State);
        }

        /// <summary>
        /// Hides all five panels first so exactly one is visible for a known state; a value outside
        /// the five cases leaves them all hidden.
        /// </summary>
        private void SwitchPanel(VaultSlotItemInfo.VaultSlotState state)
        {
            SlotLockPanel.SetActive(false);
            SlotUnlockPanel.SetActive(false);
            SlotEmptyPanel.SetActive(false);
            LockChestPanel.SetActive(false);
            UnlockChestPanel.SetActive(false);

            switch (state)
            {
                case VaultSlotItemInfo.VaultSlotState.SlotLock:
                    this.SlotLockPanel.SetActive(true);
                    break;
                case VaultSlotItemInfo.VaultSlotState.SlotUnlock:
                    this.SlotUnlockPanel.SetActive(true);
                    break;
                case VaultSlotItemInfo.VaultSlotState.SlotEmpty:
                    this.SlotEmptyPanel.SetActive(true);
                    break;
                case VaultSlotItemInfo.VaultSlotState.ChestLock:
                    this.LockChestPanel.SetActive(true);
                    break;
                case VaultSlotItemInfo.VaultSlotState.ChestUnlock:
                    this.UnlockChestPanel.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Keeps State in step with the visible panel.
        /// </summary>
        private void UpdateState(VaultSlotItemInfo.VaultSlotState state)
        {
            State = state;
            SwitchPanel(state);
        }

        #region Button Methods

        /// <summary>
        /// Only sends the container through the "UnlockChestMsg" message; any subscriber to that
        /// message does the work.
        /// </summary>
        public void OnVaultChestLockClicked()
        {
            Messenger.Broadcast<ContainerInfo>("UnlockChestMsg", Container);
        }

        /// <summary>
        /// Asks the service to unlock the timed chest with no local fund check; success sends an
        /// analytics event, and failure shows the error in a retry dialog.
        /// </summary>
        public void OnVaultChestUnlockClicked()
        {
            FightingService.Instance.UnlockTimedChest(Container.ContainerInventoryItem,
                () =>
                {
                    ClydeEventBuilder.ChestsOutSendEventCLYDE(Container);
                },
                (string error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }

        public void OnVaultSlotUnlockClicked()
        {
            // Compares the wallet's HC balance against slotOffer's HC price.
            if (ValidateFund("HC", this.slotOffer))
            {
                // The success callback is empty, so this cell does no redraw of its own after the
                // unlock.
                FightingService.Instance.UnlockSlot(Slot,
                () =>
                {

                },
               (string error) =>
               {
                   DialogModel.ShowTryAgainLaterDialog(error);
               });
            }
            else
            {
                // When funds are short, a yes/no dialog is shown; answering yes opens the store
                // panel on its premium section with the Gem category highlighted.
                DialogModel.ShowGenericYesNoDialog("YOU NEED MORE GEMS", "You cannot afford this item at the moment!", "BUY GEMS", "CANCEL",
                  (bool toStore) =>
                  {
                      if (toStore)
                      {
                          ViewManager.Instance.ShowPanel("pStorePanel", true,
                              (GameObject storePanel) =>
                              {
                                  StoreController storeController = storePanel.GetComponent<StoreController>();
                                  storeController.DisplayPremium();
                                  storeController.View.ToggleHightlight(StoreView.ItemCategory.Gem);
                                  storeController.View.ToggleText(StoreView.ItemCategory.Gem);
                              });
                      }
                  });
            }
        }

        public void OnDojoChallnegeClicked()
        {
            // Opens the map panel and marks the fight that starts from it as a DojoChallenge.
            ViewManager.Instance.ShowPanel("pMap", true, (GameObject mapPanel) =>
            {
                MapController controller = mapPanel.GetComponent<MapController>();

                controller.Model.Mode = ZalviDor.Common.BattleContext.FightOrigin.DojoChallenge;
            });
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// True when the balance is at least the price, so a balance of 40 against a price of 40
        /// passes.
        /// </summary>
        private bool ValidateFund(string currencyString, Offer offer)
        {
            return UserAccountService.Instance.Wallet.Currencies[currencyString] >= offer.Pricepoints[currencyString];
        }

        #endregion

        #endregion
    }
}
