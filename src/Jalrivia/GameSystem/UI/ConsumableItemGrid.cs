/*
 * Builds a grid of consumable views from a player's consumables, keeping only the requested types
 * and attaching to each one the power-up offer with a matching product ID. The callbacks passed in
 * are stored in fields. In OnListRefreshed they are handed to every grid item, and then each item
 * re-reads its info. PopulateGrid builds the list, while RefreshGrid swaps the use and purchase
 * callbacks on the existing items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.UI
{
    public class ConsumableItemGrid : FillableGrid<ConsumableView>
    {
        Action<ConsumableView> OnItemConsumed;
        Action<ConsumableView> OnPurchaseRequested;

        /// <summary>
        /// Only PopulateGrid sets this, so RefreshGrid keeps the heal-count callback from the last
        /// populate.
        /// </summary>
        private Action<int, int> OnHealItemCountChanged;

        /**
         * Match the player's owned consumables of the requested types with the power-up offers they have access to
         * and display them as a list ordered by consumable value.
         */
        public void PopulateGrid(PlayerInfo playerInfo, Action<ConsumableView> onItemConsumed, Action<ConsumableView> onPurchaseRequested, Action<int, int> onHealItemCountChanged, List<ConsumableDefinition.eConsumableType> typesToUse )
        {
            var consumables = new List<ConsumableInfo>();

            var dataStore = GameDataStore.Instance;

            // Only offers whose product class is Powerup are candidates for matching.
            var consumablesOffers = playerInfo.Offers.Where(o => o.Product.ProductClass == Product.Class.Powerup).ToList();

            foreach (var consumable in playerInfo.Consumables)
            {
                if (typesToUse.Any( type => type == consumable.ConsumableDefinition.ConsumableType))
                {
                    // This writes onto the player's ConsumableInfo itself, and FirstOrDefault
                    // leaves the offer null when no power-up offer has the consumable's product
                    // ID.
                    consumable.ConsumableOffer = consumablesOffers.FirstOrDefault( offer => offer.Product.ProductId == consumable.ConsumableDefinition.ProductId);
                    consumables.Add(consumable);
                }
            }

            OnHealItemCountChanged = onHealItemCountChanged;
            OnItemConsumed = onItemConsumed;
            OnPurchaseRequested = onPurchaseRequested;
            // Items are ordered by ConsumableValue, lowest first, with an empty action passed as
            // the second argument.
            RefreshList(
                consumables.OrderBy(c => c.ConsumableDefinition.ConsumableValue).ToList(),
                () =>
                {

                },
                GridItemPrefab);
        }

        public void RefreshGrid(Action<ConsumableView> onItemConsumed, Action<ConsumableView> onPurchaseRequested)
        {
            OnItemConsumed = onItemConsumed;
            OnPurchaseRequested = onPurchaseRequested;
            // Runs the refresh pass directly, so the existing items get the new callbacks and
            // updated info without the list being rebuilt.
            OnListRefreshed();
        }

        protected override void OnListRefreshed()
        {
            base.OnListRefreshed();

            foreach (var item in GridItems)
            {
                item.OnConsumed = OnItemConsumed;
                item.OnPurchaseRequested = OnPurchaseRequested;
                item.OnUseCountChanged = OnHealItemCountChanged;
                item.UpdateItemInfo();
            }
        }
    }
}
