using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Displays a <see cref="ContainerInfo"/> within a grid.
    /// </summary>
    public class ContainerView : InventoryItemView
    {
        /// <summary>
        /// UI object that displays the time remaining before opening is available
        /// </summary>
        public Text TimeRemainging;

        /// <summary>
        /// UI object that displays the pricing for opening the case right now
        /// </summary>
        public Text CurrencyCost;

        /// <summary>
        /// Shown in place of the countdown once the timer reaches zero. Initialize hides it so
        /// every view starts out counting down.
        /// </summary>
        public GameObject OpenNowOverlay;

        private FightingService fightingService;

        /// <summary>
        /// Gets the <see cref="ContainerInfo"/> associated with this <see cref="ContainerView"/>
        /// </summary>
        /// <value>The inventory item.</value>
        public ContainerInfo Container
        {
            get { return GridObject as ContainerInfo; }
        }

        public override void Initialize()
        {
            base.Initialize();

            fightingService = FightingService.Instance;

            // Use the display name for the container, not the item name.
            if (ItemName != null)
                ItemName.text = Container.InventoryItem.DisplayName;

            // Update the image to match the item
            ItemImage.sprite = Container.GetImage();

            // Make sure we start with the count down.
            // The time remaining and the overlay get updated next frame in UpdateItem()
            if (OpenNowOverlay != null)
                OpenNowOverlay.SetActiveSafe(false);
        }

        public override void UpdateItem()
        {
            base.UpdateItem();

            // Clamped at zero so a chest already past its unlock time reads 00h:00m:00s, not a
            // negative span.
            int secondsRemaining = Mathf.Max(0, Container.ContainerInventoryItem.GetSecondsRemaining(DateTime.UtcNow));
            if (OpenNowOverlay == null || TimeRemainging == null)
                return;

            // The overlay is switched on only once. On later frames the else branch keeps writing
            // the zeroed time and the price.
            if (secondsRemaining <= 0 && !OpenNowOverlay.activeSelf)
            {
                // Once it's done counting - show the prompt to open now and away we go.
                OpenNowOverlay.SetActiveSafe(true);
            }
            else
            {
                TimeSpan timeToDisplay = TimeSpan.FromSeconds(secondsRemaining);
                // Only hours, minutes and seconds are shown. For example, 3725 seconds reads
                // 01h:02m:05s.
                TimeRemainging.text = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", timeToDisplay.Hours, timeToDisplay.Minutes, timeToDisplay.Seconds);

                if (CurrencyCost != null)
                    UpdatePricing();
            }
        }

        /// <summary>
        /// Updates the pricing based on the PlayerInfo's Offer List
        /// </summary>
        private void UpdatePricing()
        {
            // First we need to figure out what the unlock product is right now for chest opening
            string unlockProductId = Container.ContainerInventoryItem.GetUnlockProductFromUTCTime(DateTime.UtcNow);

            // Next we look for a matching offer using the ID and then pull the HC off of that.
            PlayerInfo playerInfo = fightingService.PlayerInfo;

            // The unlock product depends on the current UTC time, so the price is looked up again
            // on every update. The first offer with a matching product ID wins, and its "HC" price
            // point is shown.
            for (int k = 0; k < playerInfo.Offers.Count; k++)
            {
                Offer offer = playerInfo.Offers[k];
                if (offer.Product.ProductId == unlockProductId)
                {
                    CurrencyCost.text = offer.Pricepoints["HC"].ToString();
                    return;
                }
            }

            D.Error("Unable to retrieve container from offers");
        }
    }
}
