using System;
using Jalrivia.Shared.GameAPIService.InventoryAPI;

namespace Jalrivia.GameSystem.Store
{
    /// <summary>
    /// Trades an owned item back to the backend (a card for crafting currency).
    /// </summary>
    public interface IInventoryExchange
    {
        void ExchangeInventoryItem(string ownerInstanceId, InventoryItem item, Action OnSuccess, Action<string> OnFail);
    }
}
