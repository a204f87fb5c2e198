/*
 * A grid cell for one consumable that shows its image, name, health value, price and owned count,
 * and tracks how many the player has chosen to use. Every set of UseCount updates the count label.
 * For owned items it also enables the use button when the count is above zero and reports the
 * count and heal value through OnUseCountChanged. Use and buy presses go to callbacks assigned by
 * the owning grid, and MaxUses comes from the health-slot inventory item's count.
 */
using System;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.GameSystem.UI
{
    public class ConsumableView : InventoryItemView
    {
        public Text UseCountText;
        public Text ConsumableValue;
        public Text PurchasePrice;

        public GameObject BuyObject;
        public GameObject UseObject;

        public Action<ConsumableView> OnConsumed;
        public Action<ConsumableView> OnPurchaseRequested;

        public Action<int, int> OnUseCountChanged;

        protected int useCount;
        /// <summary>
        /// Set in OnObjectSet; while false, OnUseCountSet leaves the use button alone and raises no
        /// count callback.
        /// </summary>
        protected bool inInventory;

        protected Button useButton;
        protected Button buyButton;

        public ConsumableInfo ConsumableInfo { get { return GridObject as ConsumableInfo; } }

        public int UseCount
        {
            get { return useCount; }
            set
            {
                useCount = value;
                OnUseCountSet();
            }
        }

        public int MaxUses { get; private set; }


        protected override void Awake()
        {
            base.Awake();

            if (UseObject != null)
                useButton = UseObject.GetComponent<Button>();

            if (BuyObject != null)
                buyButton = BuyObject.GetComponent<Button>();

        }

        public override void Initialize()
        {
            base.Initialize();

            // The health-slot product ID comes from the constants map, and the count of the first
            // matching slot item becomes MaxUses; First throws if the player holds no such item.
            string productId = GameDataStore.Instance.ConstantsStringMap["HEALTH_SLOT_PRODUCT_ID"].Value;

            MaxUses = (int)FightingService.Instance.PlayerInfo.Inventory.Value.FindByProductId<SlotInventoryItem>(productId).First().Count;

            OnUseCountSet();
        }
        protected override void OnObjectSet()
        {
            base.OnObjectSet();

            var consumable = GridObject as ConsumableInfo;

            ItemImage.sprite = consumable.GetImage();

            ItemName.text = consumable.ConsumableDefinition.Name;

            if(ConsumableValue != null)
            {
                ConsumableValue.text = String.Format("+ {0} Health", consumable.ConsumableDefinition.ConsumableValue);
            }
            
            // Ownership is judged by whether the consumable has an inventory item, and unowned
            // ones cannot be used.
            inInventory = ConsumableInfo.InventoryItem != null;

            if(useButton != null)
                useButton.interactable = inInventory;

            if (consumable.ConsumableOffer != null)
            {
                PurchasePrice.text = ConsumableInfo.ConsumableOffer.Pricepoints["HC"].ToString();
            }
            
            // Buying stays possible only while the owned count is below MaxUses: 2 owned with 3
            // slots allows it, 3 owned does not.
            if(buyButton != null)
                buyButton.interactable = ItemInfo.Count < MaxUses;


            if (ItemCountContainer != null && ItemCount != null)
            {
                ItemCountContainer.SetActiveSafe(true);

                // Healing items show owned against max, such as "2/3", and other types show only
                // the owned count.
                if (ConsumableInfo.ConsumableDefinition.ConsumableType == ConsumableDefinition.eConsumableType.Healing)
                {
                    ItemCount.text = String.Format("{0}/{1}", ItemInfo.Count, MaxUses);
                }
                else
                {
                    ItemCount.text = ItemInfo.Count.ToString();
                }
            }
            


            // Each new object resets the selection to zero, which also runs OnUseCountSet through
            // the setter.
            UseCount = 0;
        }

        public void UpdateItemInfo()
        {

            // The offer is kept aside and put back after the swap, so the fresh ConsumableInfo
            // from PlayerInfo keeps the offer the grid matched.
            Offer updateOffer = ConsumableInfo.ConsumableOffer;

            // The player's current copy is found by product ID, and if none is found the existing
            // object stays.
            ConsumableInfo updated = FightingService.Instance.PlayerInfo.Consumables.Find(x => x.ConsumableDefinition.ProductId == ConsumableInfo.ConsumableDefinition.ProductId);

            if(updated != null)
            {
                GridObject = updated;
            }

            ConsumableInfo.ConsumableOffer = updateOffer;
            OnObjectSet();

        }



        public void AddToUseCount()
        {
            // The count is clamped to the owned count: with 2 owned and useCount already 2, it
            // stays 2.
            var maxCount = (int)ItemInfo.Count;
            var newUseCount = (useCount + 1);

            UseCount = Mathf.Min(maxCount, newUseCount);
        }

        public void RemoveFromUseCount()
        {
            // useCount is decremented in place before clamping, so from 0 the field briefly holds
            // -1 until the setter stores 0.
            UseCount = Mathf.Max(0, useCount -= 1);
        }

        public void PurchaseConsumables()
        {
            if (OnPurchaseRequested != null)
                OnPurchaseRequested(this);
        }

        public void UseConsumable()
        {
            if (OnConsumed != null)
                OnConsumed(this);
        }

        private void OnUseCountSet()
        {
            if (UseCountText != null)
            {
                UseCountText.text = string.Format("{0}", useCount.ToString());
            }

            if (inInventory)
            {
                if (useButton != null)
                    useButton.interactable = UseCount > 0;

                if (OnUseCountChanged != null)
                    OnUseCountChanged(UseCount, ConsumableInfo.ConsumableDefinition.ConsumableValue);
            }
        }
    }
}
