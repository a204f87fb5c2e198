/*
 * Drives the screen for unlocking a timed chest. Create stores the container, pushes the player's
 * key counts to the view and initializes the view. While the controller is enabled, a
 * "VaultKeyRefreshMsg" message reruns the key count. The chest can be unlocked in two ways: by
 * paying the HC price of the offer for the current time, or by spending a key of the chest's tier.
 * The fighting service does the unlock; its callbacks send analytics events or show errors.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Services;
using System;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using System.Linq;
using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.GameSystem.UI
{
    public class VaultUnlockChestController : BaseController
    {
        public VaultUnlockChestView View { get; private set; }

        private ContainerInfo Container;
        private Offer ContainerOffer;
        private PlayerInfo PlayerInfo;

        #region Public Methods

        /// <summary>
        /// The view must sit on the same GameObject; PlayerInfo is cached here for the offer
        /// lookup.
        /// </summary>
        private void Awake()
        {
            View = GetComponent<VaultUnlockChestView>();
            this.PlayerInfo = FightingService.Instance.PlayerInfo;
        }

        /// <summary>
        /// Subscribes on enable and unsubscribes on disable, so a disabled controller gets no key
        /// refreshes; ValidateKey reads Container, so it relies on Create having run.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            Messenger.AddListener("VaultKeyRefreshMsg", ValidateKey);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Messenger.RemoveListener("VaultKeyRefreshMsg", ValidateKey);
        }

        public void Create(ContainerInfo container)
        {
            Container = container;
            // Key counts are pushed before View.Initialize fills in the chest details.
            ValidateKey();

            View.Initialize(Container);
        }

        public void OnVaultUnlockChestPressed()
        {
            // The offer is looked up at press time, so the price matches the current time; a
            // missing offer makes ValidateFund return false, which leads to the not-enough-funds
            // dialog.
            string productKey = Container.ContainerInventoryItem.GetUnlockProductFromUTCTime(System.DateTime.UtcNow);
            ContainerOffer = this.PlayerInfo.Offers.FirstOrDefault(o => o.Product.ProductId == productKey);

            if (ValidateFund("HC", ContainerOffer))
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
            else
            {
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

        public void OnKeyButtonPressed()
        {
            PlayerInfo player = FightingService.Instance.PlayerInfo;
            List<KeyContainerInventoryItem> keyContainers = player.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();

            bool hasKey = false;

            for(int i=0;i< keyContainers.Count;i++)
            {

                // Uses the first key entry with the chest's tier and a count above zero; the break
                // makes sure only one unlock request is sent.
                if(keyContainers[i].Tier == Container.ContainerInventoryItem.GetContainerTier()
                    && keyContainers[i].Count > 0)
                {
                    hasKey = true;

                    // Copied into a local so the success callback can report the key that was
                    // spent.
                    KeyContainerInventoryItem keyItem = keyContainers[i];

                    FightingService.Instance.UnlockTimedChestWithKey(Container.ContainerInventoryItem, keyContainers[i],
                            () =>
                            {
                                ClydeEventBuilder.ChestsOutSendEventCLYDE(Container);
                                ClydeEventBuilder.KeyOutSendEventCLYDE(keyItem);
                            },
                            (string error) =>
                            {
                                DialogModel.ShowTryAgainLaterDialog(error);
                            });
                    break;
                }
            }

            // Reached when no entry had a matching tier with a positive count.
            if(!hasKey)
            {
                DialogModel.ShowTryAgainLaterDialog("TimeChest Key Not Found!");
            }
        }

        /// <summary>
        /// Recounts the player's keys for the chest's tier and lets the view update its label and
        /// button.
        /// </summary>
        private void ValidateKey()
        {
            PlayerInfo player = FightingService.Instance.PlayerInfo;
            List<KeyContainerInventoryItem> keyContainers = player.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();
            View.UpdateKeyQuantity(keyContainers, Container.ContainerInventoryItem.GetContainerTier());
        }

        #endregion

        #region Utility Methods

        private bool ValidateFund(string currencyString, Offer offer)
        {
            // A missing offer counts as unaffordable.
            if (offer == null)
            {
                return false;
            }
            return UserAccountService.Instance.Wallet.Currencies[currencyString] >= offer.Pricepoints[currencyString];
        }
           #endregion
    }
}
