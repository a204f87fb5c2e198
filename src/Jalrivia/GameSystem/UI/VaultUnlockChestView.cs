/*
 * Shows a locked chest's countdown, progress bar, unlock price, tier, title and key count.
 * Initialize stores the container, looks up the offer for the current time's product key and sets
 * the image and the fixed texts. Update then refreshes the countdown, the bar and the price each
 * frame. UpdateKeyQuantity receives key counts from the controller and turns the key button on or
 * off.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Services;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System.Linq;
using Jalrivia.Shared.GameAPIService.InventoryAPI;

namespace Jalrivia.GameSystem.UI
{
    public class VaultUnlockChestView : BaseUIView
    {
        public ContainerInfo Container;

        public Text LockChestCountDownTimerText;
        public Image LockChestProgressBarImage;
        public Image LockChestImage;
        public Text LockChestPriceText;
        public Text LockChestTierText;
        public Text LockChestTitleText;

        [Header("Key")]
        public Button TierKeyButton;
        public Text TierKeyAmountText;
        public Text TierKeyText;

        private PlayerInfo PlayerInfo;
        private Offer ContainerOffer;

        #region Public Methods

        /// <summary>
        /// Both steps do nothing until Initialize has supplied a container and an offer was found.
        /// </summary>
        void Update()
        {
            UpdateChestLockTimeRemain();
            UpdateChestUnlockPrice();
        }

        public void Initialize(ContainerInfo container)
        {
            Container = container;

            if (Container != null)
            {
                this.PlayerInfo = FightingService.Instance.PlayerInfo;
                string productKey = Container.ContainerInventoryItem.GetUnlockProductFromUTCTime(System.DateTime.UtcNow);
                // The offer is fixed at Initialize time, so the shown price does not follow later
                // changes of the product key.
                ContainerOffer = this.PlayerInfo.Offers.FirstOrDefault(o => o.Product.ProductId == productKey);

                LockChestImage.sprite = container.GetImage();
                LockChestTierText.text = "LEVEL " + container.ContainerInventoryItem.GetContainerTier();
                LockChestTitleText.text = container.ContainerInventoryItem.DisplayName;
                // The key label repeats the tier text, for example "LEVEL 2".
                TierKeyText.text = LockChestTierText.text;
            }
        }

        public void UpdateKeyQuantity(List<KeyContainerInventoryItem> keyContainers, int tier)
        {
            this.TierKeyAmountText.text = "0";

            uint amount = 0;
            foreach (KeyContainerInventoryItem key in keyContainers)
            {
                if (key.Tier == tier)
                {
                    // If several entries share the tier, the count of the last one is shown; for
                    // example, a tier-2 entry with a count of 3 shows "3" and enables the button.
                    amount = key.Count;
                }
            }

            TierKeyAmountText.text = amount.ToString();
            // The button can be pressed only while at least one key of the tier is held.
            EnableKeyButton(amount > 0 ? true : false);
        }

        public void EnableKeyButton(bool enable)
        {
            this.TierKeyButton.interactable = enable;
        }
        #endregion

        #region Utility Methods

        private void UpdateChestLockTimeRemain()
        {
            if (Container != null)
            {
                // Clamped to 0 so an expired timer shows "00h:00m:00s".
                int secondsRemaining = Mathf.Max(0, Container.ContainerInventoryItem.GetSecondsRemaining(System.DateTime.UtcNow));

                System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(secondsRemaining);
                string timeString = string.Format("{0:D2}h:{1:D2}m:{2:D2}s",
                timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

                LockChestCountDownTimerText.text = timeString;

                float minutesRemaining = Mathf.Max(0, Container.ContainerInventoryItem.GetMinutesRemaining(System.DateTime.UtcNow));
                float durationInMinutes = Container.ContainerInventoryItem.GetTotalDuration();

                // The bar drains as time passes; for example, 30 of 120 minutes left fills it to
                // 0.25.
                float normalizedTime = Mathf.Clamp01(minutesRemaining / (float)durationInMinutes);

                LockChestProgressBarImage.fillAmount = normalizedTime;
            }
        }

        private void UpdateChestUnlockPrice()
        {
            if (ContainerOffer != null)
            {
                // Shows the offer's HC pricepoint.
                float priceAmount = ContainerOffer.Pricepoints["HC"];
                LockChestPriceText.text = priceAmount.ToString();
            }
        }
        #endregion
    }
}
