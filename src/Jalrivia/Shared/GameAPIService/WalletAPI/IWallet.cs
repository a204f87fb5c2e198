/*
 * Contract that fetches a wallet's balances as a map from string keys to unsigned amounts, through
 * callbacks.
 */
using System;
using System.Collections.Generic;

namespace Jalrivia.Shared.GameAPIService.WalletAPI
{
	public interface IWallet
	{
		void GetCurrencyBalance(string walletId, Action<Dictionary<string, uint>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
	}
}
