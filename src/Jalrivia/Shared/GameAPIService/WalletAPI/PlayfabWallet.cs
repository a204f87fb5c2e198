/*
 * Fetches the player's virtual currency balances from PlayFab and hands them to the caller as a
 * map from currency code to amount. The request is bracketed with NotificationService start and
 * end calls, and PlayFab errors are turned into GameApiError.
 */
namespace Jalrivia.Shared.GameAPIService.WalletAPI
{
    using System;
    using System.Collections.Generic;

    using PlayFab;
    using PlayFab.ClientModels;

    public class PlayfabWallet : IWallet
    {
        /// <summary>
        /// The same dictionary instance is passed to every successful callback and refilled each
        /// time, so a caller holding it sees the newest balances replace the old ones.
        /// </summary>
        private Dictionary<string, uint> localWallet = new Dictionary<string, uint>(8);

        public PlayfabWallet()
        {
            // EMPTY
        }

        public virtual void GetCurrencyBalance(string walletId, Action<Dictionary<string, uint>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            var req = new GetPlayerCombinedInfoRequest();
            req.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
            // Only the virtual currency part of the combined player info is requested.
            req.InfoRequestParameters.GetUserVirtualCurrency = true;

            NotificationService.RequestStart("GetWalletBalance");
            PlayfabRateLimitedClientAPI.GetPlayerCombinedInfo(req,
                (PlayFab.ClientModels.GetPlayerCombinedInfoResult result) =>
                {
                    NotificationService.RequestEnd("GetWalletBalance");

                    // Cleared first so that currencies missing from the response do not remain;
                    // the int balances are cast to uint on the way in.
                    localWallet.Clear();
                    foreach (KeyValuePair<string, int> kvp in result.InfoResultPayload.UserVirtualCurrency)
                    {
                        localWallet.Add(kvp.Key, (uint)kvp.Value);
                    }

                    OnSuccess(localWallet);
                },
                (PlayFab.PlayFabError error) =>
                {
                    NotificationService.RequestEnd("GetWalletBalance - Error");
                    OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                },
                (PlayFabError playfabError, Action retryCallback) =>
                {
                    return OnRetry.Invoke(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }
    }
}
