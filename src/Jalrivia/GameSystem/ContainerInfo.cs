/*
 * Wraps a time-locked container owned by the player so store and reward screens can show it.
 * CreateFromProduct searches the player's inventory for the owned container with the store
 * product's id, wraps that item and records the product id. The view methods read the item's
 * display name and a sprite named in CatalogMetaMap, which is cached once found. Both reward views
 * hide rarity and count, and the reward panel plays a chest sound effect.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Wrapper class that contains information about a player's owned time-locked chest
    /// </summary>
    public class ContainerInfo : InventoryItemInfo, IExchangeable, IRewardSummary, IRewardDisplay
    {
        /// <summary>
        /// The item goes into the inherited InventoryItem, which ContainerInventoryItem casts back
        /// to its container type.
        /// </summary>
        public ContainerInfo(TimeLockedContainerInventoryItem inventoryItem, string rarity)
        {
            InventoryItem = inventoryItem;
        }

        /// <summary>
        /// The as cast yields null if InventoryItem holds an item of another type.
        /// </summary>
        public TimeLockedContainerInventoryItem ContainerInventoryItem
        {
            get { return this.InventoryItem as TimeLockedContainerInventoryItem; }
        }

        public IExchangeable Origin { get; set; }
        public String ProductID { get; private set; }



        #region INITIALIZATION

        Sprite containerImage;

        static public ContainerInfo CreateFromProduct(TimeLockedContainer containerProduct)
        {

            // Find the time locked container.
            var items = FightingService.Instance.PlayerInfo.Inventory.Value.FindByType<TimeLockedContainerInventoryItem>();
            // If the player owns no container with this product id, item stays null and the
            // wrapper is built around null.
            TimeLockedContainerInventoryItem item = null;
            // The linear search takes the first owned container whose ProductId matches.
            for (int i = 0; i < items.Count; ++i)
            {
                if (items[i].ProductId == containerProduct.ProductId)
                {
                    item = items[i];
                    break;
                }
            }

            CatalogMetadataDefinition def;
            // Both branches build the wrapper the same way. They differ only in the string passed
            // as rarity: the catalog rarity, or else the container size.
            if (GameDataStore.Instance.CatalogMetaMap.TryGetValue(containerProduct.ProductId, out def))
            {
                ContainerInfo info = new ContainerInfo(item, def.Rarity.ToString());
                info.ProductID = containerProduct.ProductId;
                return info;
            }
            else
            {
                ContainerInfo info = new ContainerInfo(item, containerProduct.Size.ToString());
                info.ProductID = containerProduct.ProductId;
                return info;
            }
        }

        public Sprite GetImage()
        {
            // Only a found sprite is cached, so an id missing from CatalogMetaMap is looked up
            // again on every call.
            if (containerImage != null)
                return containerImage;

            // Keyed by the inventory item's ProductId rather than the ProductID property, and there
            // is no image unless that id is in CatalogMetaMap.
            CatalogMetadataDefinition meta;
            if (!GameDataStore.Instance.CatalogMetaMap.TryGetValue(this.InventoryItem.ProductId, out meta))
                return null;
            containerImage = UIResourceService.Instance.GetItemImage(meta.SpriteName);

            return containerImage;
        }

        public void InitializeSummaryItem(RewardSummaryItem itemView)
        {
            // The summary row shows the display name as stored, while the reward panel upper-cases
            // it.
            itemView.ItemName.text = ContainerInventoryItem.DisplayName;
            itemView.ItemImage.sprite = GetImage();
            itemView.ItemCount.gameObject.SetActiveSafe(false);
            itemView.CardView.gameObject.SetActiveSafe(false);
        }


        public void InitializeRewardDisplay(RewardItemInfoSubView display)
        {
            display.NameContainer.SetActiveSafe(true);
            display.ItemName.text = ContainerInventoryItem.DisplayName.ToUpper();
            display.ItemCountContainer.SetActiveSafe(false);
            display.RarityContainer.SetActiveSafe(false);
            display.CharacterScrollView.gameObject.SetActiveSafe(false);
            display.RewardCountContainer.SetActiveSafe(true);
            AudioService.Instance.PlaySystemSE("chest_demo01");
        }

        #endregion
    }
}
