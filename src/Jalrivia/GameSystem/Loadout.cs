/*
 * Wraps inventory items for display, with the key-container case feeding reward UI views.
 * InventoryItemInfo keeps the current item; assigning it through the InventoryItem property runs
 * the OnInventoryItemSet hook for subclasses, while Initialize stores it without the hook. Count
 * and Stack read the stackable form of the item. KeyContainerInfo is built either from an owned
 * key-container item or from a store product matched by ProductId against the player's inventory.
 * It loads its sprite once from catalog metadata and fills summary and reward views with name,
 * image and a count such as "x3".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviDor.Common;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem {
	/// <summary>
	/// Base holder for one inventory item; subclasses react to replacement by overriding
	/// OnInventoryItemSet.
	/// </summary>
	public class InventoryItemInfo
	{
		public Jalrivia.Shared.GameAPIService.InventoryAPI.InventoryItem InventoryItem
		{
			get
			{
				return inventoryItem;
			}
			set
			{
				inventoryItem = value;
				// The hook runs after the field is updated, so an override already sees the new
				// item.
				OnInventoryItemSet();
			}
		}
		
		/// <summary>
		/// Non-stackable items, and a null item, report 0; a stackable with Count 5 reports 5.
		/// </summary>
		public uint Count
		{
			get
            {
                stackable = InventoryItem as Jalrivia.Shared.GameAPIService.InventoryAPI.StackableInventoryItem;
				return stackable == null ? 0 : stackable.Count;
			}
		}
        public bool Stack
        {
            get
            {
                stackable = InventoryItem as Jalrivia.Shared.GameAPIService.InventoryAPI.StackableInventoryItem;
                return stackable != null;
            }
        }
		Jalrivia.Shared.GameAPIService.InventoryAPI.InventoryItem inventoryItem;
        /// <summary>
        /// Scratch slot written by the Count and Stack getters on each read.
        /// </summary>
        Jalrivia.Shared.GameAPIService.InventoryAPI.StackableInventoryItem stackable;
		
		/// <summary>
		/// Writes the field directly, so unlike the property setter it doesn't run
		/// OnInventoryItemSet.
		/// </summary>
		public void Initialize(InventoryItem inventoryItem)
		{
			this.inventoryItem = inventoryItem;
		}
		
		/// <summary>
		/// Needs Initialize or a set item first; with none stored this does nothing. Assigning
		/// through the property runs the hook with the refreshed item.
		/// </summary>
		public void UpdateItem(Inventory inventory)
		{
			if (inventoryItem != null)
			{
				// look up item to make sure have most up to date info on it
				InventoryItem = inventory.FindByInstanceId(inventoryItem.InstanceId);
			}
		}
		
		/// <summary>
		/// Empty by default; subclasses override it to rebuild state derived from the item.
		/// </summary>
		protected virtual void OnInventoryItemSet()
		{
		}
	}

    public class KeyContainerInfo : InventoryItemInfo, IExchangeable, Jalrivia.GameSystem.UI.IRewardSummary, Jalrivia.GameSystem.UI.IRewardDisplay
	{
        public KeyContainerInfo(KeyContainerInventoryItem inventoryItem, string tier = null)
		{
			InventoryItem = inventoryItem;
		}
		
		public IExchangeable Origin { get; set; }
        public string ProductID { get; private set; }

		Sprite containerImage;

        /// <summary>
        /// Matches by ProductId in the player's owned key containers. With no match the wrapper
        /// holds a null item but still records the product's ProductId.
        /// </summary>
        public static KeyContainerInfo CreateFromProduct(Jalrivia.Shared.GameAPIService.StoreAPI.KeyContainer containerProduct)
        {
            var keyContainers = FightingService.Instance.PlayerInfo.Inventory.Value.FindByType<KeyContainerInventoryItem>();
            KeyContainerInventoryItem container = null;

            // The first container with the same ProductId wins; later matches are ignored.
            for (int i = 0; i < keyContainers.Count; i++)
            {
                if (keyContainers[i].ProductId == containerProduct.ProductId)
                {
                    container = keyContainers[i];
                    break;
                }
            }
            KeyContainerInfo info = new KeyContainerInfo(container);
            info.ProductID = containerProduct.ProductId;
            return info;
        }

		
		/// <summary>
		/// The sprite is looked up on the first call and then served from containerImage, so
		/// catalog and resource lookups happen once per instance.
		/// </summary>
		public Sprite GetImage()
		{
			if (containerImage != null)
			{
				return containerImage;
			}
			
            // Looks up the catalog entry by the held item's ProductId and loads the sprite named
            // there.
            containerImage = UIResourceService.Instance.GetItemImage(GameDataStore.Instance.CatalogMetaMap[this.InventoryItem.ProductId].SpriteName);
			return containerImage;
		}

        public void InitializeSummaryItem(Jalrivia.GameSystem.UI.RewardSummaryItem itemView)
        {
            itemView.ItemName.text = this.InventoryItem.DisplayName;
            itemView.ItemImage.sprite = this.GetImage();
            // A count of 3 shows as "x3"; non-stackable items show "x0".
            itemView.ItemCount.text = string.Format("x{0}", this.Count.ToString());
            (itemView.CardView.gameObject).SetActiveSafe(false);
        }

        /// <summary>
        /// Shows the name in upper case, the count and the reward count, and hides rarity and the
        /// character list, which don't apply to a key container.
        /// </summary>
        public void InitializeRewardDisplay(Jalrivia.GameSystem.UI.RewardItemInfoSubView display)
        {
            display.NameContainer.SetActiveSafe(true);
            display.ItemName.text = this.InventoryItem.DisplayName.ToUpper();
            display.ItemCountContainer.SetActiveSafe(true);
            display.ItemCount.text = string.Format("x{0}", this.Count.ToString());
            display.RarityContainer.SetActiveSafe(false);
            display.CharacterScrollView.gameObject.SetActiveSafe(false);
            display.RewardCountContainer.SetActiveSafe(true);
        }
	}
}
