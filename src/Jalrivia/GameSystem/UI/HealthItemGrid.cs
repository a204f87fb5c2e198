/*
 * Builds the grid of refill items from the player's store offers and wires each item view to the
 * dialog's callbacks. PopulateGrid turns each offer for a RefillBundle into a ConsumableInfo by
 * matching the bundle's first content product against the game's consumable definitions. It then
 * stores the callbacks and rebuilds the list sorted by ascending item value. OnListRefreshed hands
 * the callbacks to every item and updates its display, and RefreshGrid repeats that pass on the
 * existing items with new consume and purchase callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem.Containers;

namespace Jalrivia.GameSystem.UI
{
    public class HealthItemGrid : FillableGrid<ConsumableView>
    {
        /// <summary>
        /// These fields are read by OnListRefreshed. The count callback is set only by
        /// PopulateGrid, so RefreshGrid keeps whichever one was stored last.
        /// </summary>
        private System.Action<ConsumableView> OnItemConsumed;
        private System.Action<ConsumableView> OnPurchaseRequested;
        private System.Action<int, int> OnHealItemCountChanged;

        public void PopulateGrid(PlayerInfo playerInfo, System.Action<ConsumableView> onItemConsumed, System.Action<ConsumableView> onPurchaseRequested, System.Action<int, int> onHealItemCountChanged)
        {
            GameDataStore dataStore = GameDataStore.Instance;
            List<ConsumableDefinition> definitions = dataStore.ConsumableMap.Values.ToList();
            var offers = playerInfo.Offers.Where(o => { return o.Product as RefillBundle != null; });
            List<ConsumableInfo> consumables = new List<ConsumableInfo>();

            foreach (var offer in offers)
            {
                RefillBundle refill = (RefillBundle)offer.Product;
                // First() expects each refill bundle to have at least one content entry; if the
                // first entry is of another type, the offer is skipped.
                Bundle.ContentProduct product = refill.Contents.First() as Bundle.ContentProduct;
                if (product != null)
                {
                    ConsumableInfo consumable = null;
                    if (consumable == null)
                    {
                        for (int index = 0; index < definitions.Count; index++)
                        {
                            if (product.ProductId == definitions[index].ProductId)
                            {
                                consumable = new ConsumableInfo(definitions[index]);
                                break;
                            }
                        }
                    }
                    // Offers whose product matches no definition are left out of the grid.
                    if (consumable == null)
                        continue;
                    consumable.ConsumableOffer = offer;
                    consumables.Add(consumable);
                }
            }


            OnHealItemCountChanged = onHealItemCountChanged;
            OnItemConsumed = onItemConsumed;
            OnPurchaseRequested = onPurchaseRequested;


            // Sorted ascending by ConsumableValue, so values 50, 20 and 100 appear as 20, 50, 100.
            RefreshList(consumables.OrderBy(c => c.ConsumableDefinition.ConsumableValue).ToList(), () => { }, GridItemPrefab);
        }

        public void RefreshGrid(System.Action<ConsumableView> onItemConsumed, System.Action<ConsumableView> onPurchaseRequested)
        {
            OnItemConsumed = onItemConsumed;
            OnPurchaseRequested = onPurchaseRequested;
            OnListRefreshed();
        }

        protected override void OnListRefreshed()
        {
            base.OnListRefreshed();
            for (int index = 0; index < GridItems.Count; index++)
            {
                var item = GridItems[index];

                item.OnConsumed = OnItemConsumed;
                item.OnPurchaseRequested = OnPurchaseRequested;
                item.OnUseCountChanged = OnHealItemCountChanged;
                item.UpdateItemInfo();
            }
        }
    }
}
