/*
 * Relays inventory updates from augmented API responses: each key/value pair in a response's
 * InventoryUpdate goes to the single callback registered through IInventoryUpdater.
 */
using System;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;

namespace Jalrivia.GameSystem.Store
{
    class InventoryUpdateResponseListener : IInventoryUpdater
    {
        private Action<string, string> inventoryUpdateCallback;

        public InventoryUpdateResponseListener()
        {
            // Subscribes at construction, so responses that arrive before a callback is registered
            // are dropped.
            Messenger.AddListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, OnAugmentedResponse);
        }

        private void OnAugmentedResponse(AuxiliarResponseData data)
        {
            if (inventoryUpdateCallback != null && data.InventoryUpdate != null)
            {
                foreach (var v in data.InventoryUpdate)
                {
                    inventoryUpdateCallback.Invoke(v.Key, v.Value);
                }
            }
        }

        void IInventoryUpdater.RegisterUpdateCallback(Action<string, string> callback)
        {
            // Replaces any earlier callback, so only the latest one receives updates.
            inventoryUpdateCallback = callback;
        }
    }
}
