/*
 * Turns inventory items into currency through a remote code executor. Initialize must supply the
 * executor before ExchangeInventoryItem is called. For card items, ExchangeInventoryItem runs the
 * sellWaza call and, on success, reports the crafting currency gained to analytics before calling
 * the caller's success action.
 */
using System;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using static Jalrivia.Shared.GameAPIService.RemoteCodeAPI.PlayfabCloudScript;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Analytics;

namespace Jalrivia.GameSystem.Store
{
    public class InventoryExchange : IInventoryExchange
    {
        public int FighterService { get; private set; }

        private IRemoteCode executor;

        public void Initialize(IRemoteCode cloudScriptService)
        {
            executor = cloudScriptService;
        }

        /// <summary>
        /// Only Card items are handled; for any other class, neither callback is invoked.
        /// </summary>
        public virtual void ExchangeInventoryItem(string ownerInstanceId, InventoryItem item, Action OnSuccess, Action<string> OnFail)
        {
            switch (item.ProductClass)
            {
                case Product.Class.Card:
                    // Wallet balance snapshot taken before the call and compared with the balance
                    // when the call succeeds.
                    uint cc = UserAccountService.Instance.Wallet.CraftingCurrency;

                    SellWazaCall(ownerInstanceId, item.InstanceId,

                        delegate ()
                        {
                            // send clyde event
                            int CCValue = (int)Math.Max(UserAccountService.Instance.Wallet.CraftingCurrency - cc, 0u);

                            ClydeEventBuilder.CurrencyInSendEventCLYDE(item.Product.ProductId, item.Product.DisplayName, "CC", CCValue, "sellWaza");

                            OnSuccess();
                        },
                        OnFail);
                    break;

                default:
                    break;
            }
        }

        private void SellWazaCall(string ownerInstanceId, string itemInstanceId, Action OnSuccess, Action<string> OnFail)
        {
            // Sends the owner and item instance ids as the call's arguments; a result leads to
            // OnSuccess, and an error leads to OnFail with its message.
            executor.Execute(
                new ExecuteParams(
                    "sellWaza",
                    new
                    {
                        ownerInstanceId = ownerInstanceId,
                        itemInstanceId = itemInstanceId
                    }
                ),
                (result) =>
                {
                    OnSuccess();
                },
                (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                 (GameApiError error, Action retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                });
        }
    }
}
