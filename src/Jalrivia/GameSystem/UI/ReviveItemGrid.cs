/*
 * Lists the revival consumables the player already owns and wires each item view to the dialog's
 * callbacks. PopulateGrid keeps only Ressurection entries from the player's consumables, stores
 * the callbacks and rebuilds the list sorted by ascending item value. OnListRefreshed passes the
 * callbacks to each item and updates it, and RefreshGrid reruns that pass on the existing items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.DataAccess;
using System;
using Jalrivia.GameSystem.Base;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.GameAPIService.StoreAPI;


namespace Jalrivia.GameSystem.UI
{
    public class ReviveItemGrid : FillableGrid<ConsumableView>
    {
        private System.Action<ConsumableView> OnItemConsumed;
        private System.Action<ConsumableView> OnPurchaseRequested;
        private System.Action<int, int> OnHealItemCountChanged;

        public void PopulateGrid(PlayerInfo playerInfo, System.Action<ConsumableView> onItemConsumed, System.Action<ConsumableView> onPurchaseRequested, System.Action<int, int> onHealItemCountChanged)
        {
            var consumables = new List<ConsumableInfo>();
            GameDataStore dataStore = GameDataStore.Instance;
            for (int index = 0; index < playerInfo.Consumables.Count; index++)
            { 
                // Unlike the health grid, items here come from owned consumables rather than store
                // offers, so each keeps its own ConsumableInfo and no offer is attached.
                var consumable = playerInfo.Consumables[index];
                if (consumable.ConsumableDefinition.ConsumableType == ConsumableDefinition.eConsumableType.Ressurection)
                {
                    consumables.Add(consumable);
                }
            }
            OnHealItemCountChanged = onHealItemCountChanged;
            OnItemConsumed = onItemConsumed;
            OnPurchaseRequested = onPurchaseRequested;
            RefreshList<ConsumableInfo>(consumables.OrderBy(c => c.ConsumableDefinition.ConsumableValue).ToList(), () => { }, GridItemPrefab);
        }

        /// <summary>
        /// Leaves the count-change callback from the last PopulateGrid in place; before any
        /// PopulateGrid call, that field is null.
        /// </summary>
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
