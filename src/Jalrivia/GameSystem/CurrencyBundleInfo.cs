/*
 * Wraps a store currency bundle for reward screens, copying its quantity, product id, display name
 * and currency code when it is built. The currency code doubles as the sprite name, which is
 * loaded through UIResourceService and cached once found. The summary row shows the quantity, and
 * the detail panel labels the rarity slot as currency and plays a chest sound effect.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using ZalviDor.Common;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Represents information related to a gold bundle.
    /// </summary>
    public class CurrencyBundleInfo : IExchangeable, IRewardSummary, IRewardDisplay
    {
        public CurrencyBundleInfo(CurrencyBundle currencyBundle)
        {
            this.Quantity = currencyBundle.Quantity;
            this.ProductID = currencyBundle.ProductId;

            // The currency code is reused as the image name, so each currency needs a sprite named
            // by its code.
            this.imageName = currencyBundle.CurrencyCode;
            this.DisplayName = currencyBundle.DisplayName;
            this.CurrencyCode = currencyBundle.CurrencyCode;
        }

        #region GENERICS

        public IExchangeable Origin { get; set; }
        public string ProductID { get; private set; }
        public uint Quantity { get; private set; }
        public string DisplayName { get; private set; }
        string imageName;
        Sprite image;
        public string CurrencyCode { get; private set; }

        public Sprite GetImage()
        {
            // A null result is not cached, so a missing sprite is looked up again on each call.
            if (image != null)
                return image;

            image = UIResourceService.Instance.GetItemImage(imageName);
            return image;
        }

        public void InitializeSummaryItem(RewardSummaryItem itemView)
        {
            itemView.ItemName.text = DisplayName;
            itemView.ItemImage.sprite = GetImage();
            // A Quantity of 500, for example, is shown as "x500".
            itemView.ItemCount.text = string.Format("x{0}", Quantity);
            itemView.CardView.gameObject.SetActiveSafe(false);
        }

        public void InitializeRewardDisplay(RewardItemInfoSubView display)
        {
            display.NameContainer.SetActiveSafe(true);
            display.ItemName.text = DisplayName;
            display.ItemCountContainer.SetActiveSafe(false);
            display.RarityContainer.SetActiveSafe(true);
            // Currency has no rarity table, so the rarity slot gets a fixed label.
            display.RarityText.text = "CURRENCY";

            display.RewardCountContainer.SetActiveSafe(true);

            display.CharacterScrollView.gameObject.SetActiveSafe(false);
            display.RewardCountContainer.SetActiveSafe(true);
            AudioService.Instance.PlaySystemSE("chest_demo01");
        }

        #endregion // GENERICS
    }
}
