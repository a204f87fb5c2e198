/*
 * Wraps a consumable definition so store and reward screens can show it. CreateFromProduct
 * converts a powerup product's metadata id to an int and looks it up in
 * GameDataStore.ConsumableMap to find the definition. The instance then fills reward summary rows
 * and reward detail panels from that definition. Its sprite is loaded through UIResourceService
 * and cached after the first successful load. The detail panel also derives a rarity label from
 * the consumable id and plays a chest sound effect.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Wrapper class that contains information about a player's owned consumable.
    /// </summary>
    public class ConsumableInfo : InventoryItemInfo, IExchangeable, IRewardSummary, IRewardDisplay
    {
        /// <summary>
        /// Cache for the instance GetImage; it stays null until a sprite has been found.
        /// </summary>
        Sprite ConsumableImage;

        public ConsumableInfo(ConsumableDefinition definition)
        {
            ConsumableDefinition = definition;
            ConsumableId = definition.Id;
        }

        public int ConsumableId { get; set; }
        public ConsumableDefinition ConsumableDefinition { get; set; }
        public Offer ConsumableOffer { get; set; }
        public IExchangeable Origin { get; set; }
        public String ProductID { get; private set; }


        #region INITIALIZATION

        public static ConsumableInfo CreateFromProduct(PowerupProduct powerupProduct)
        {
            GameDataStore gameData = GameDataStore.Instance;
            ConsumableDefinition definition = null;
            // MetadataId must convert to an int, because the result is the key into ConsumableMap.
            int consumableId = Convert.ToInt32(powerupProduct.MetadataId);
            bool found = gameData.ConsumableMap.TryGetValue(consumableId, out definition);

            // Unknown ids give null rather than an empty wrapper, so callers must check the
            // result.
            if (found)
            {
                ConsumableInfo info = new ConsumableInfo(definition);
                info.ProductID = powerupProduct.ProductId;
                return info;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This static overload does not cache, so it asks UIResourceService on every call.
        /// </summary>
        public static Sprite GetImage(ConsumableDefinition definition)
        {
            return UIResourceService.Instance.GetItemImage(definition.ImageName);
        }

        public Sprite GetImage()
        {
            // Only a non-null sprite is cached, so a missing image is looked up again on each
            // call.
            if(ConsumableImage != null)
            {
                return ConsumableImage;
            }
            ConsumableImage = UIResourceService.Instance.GetItemImage(ConsumableDefinition.ImageName);
            return ConsumableImage;
        }


        public void InitializeSummaryItem(RewardSummaryItem itemView)
        {
            itemView.ItemName.text = ConsumableDefinition.Name;
            itemView.ItemImage.sprite = GetImage();
            // A consumable shows no count and no card view in summary rows, only its name and
            // image.
            itemView.ItemCount.gameObject.SetActiveSafe(false);
            itemView.CardView.gameObject.SetActiveSafe(false);
        }


        public void InitializeRewardDisplay(RewardItemInfoSubView display)
        {
            display.NameContainer.SetActiveSafe(true);
            display.ItemName.text = ConsumableDefinition.Name;
            display.ItemCountContainer.SetActiveSafe(false);
            display.CharacterScrollView.gameObject.SetActiveSafe(false);
            display.gameObject.SetActiveSafe(true);
            display.RewardCountContainer.SetActiveSafe(true);

            // update Rarity
            int rarityIndex = UnityEngine.Mathf.Clamp(ConsumableDefinition.Id / 1000, 0, display.RarityStrings.Length - 1);
            // rarityIndex is the id divided by 1000, clamped into RarityStrings. For example, id
            // 2503 gives 2, and with three strings id 5001 is clamped to 2.
            display.RarityText.text = display.RarityStrings[rarityIndex];
            display.RarityContainer.SetActiveSafe(true);

            // The view's current text is used as the format string, so it must still hold its {0}
            // placeholder when this runs.
            display.CallToActionText.text = string.Format(display.CallToActionText.text, "COINS");

            display.CallToActionContainer.SetActiveSafe(true);
            display.DuplicateText.text = "MAX CAPACITY REACHED";

           AudioService.Instance.PlaySystemSE("chest_demo01");
        }

        #endregion
    }
}
