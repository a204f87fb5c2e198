/*
 * Caches currency balances keyed by short code strings, refreshed from the IWallet service and
 * adjusted locally. The typed getters index Currencies without a key check, so they depend on that
 * code having been loaded by a wallet refresh. UpdateInfo merges fetched balances into Currencies
 * before calling OnSuccess.
 */
using UnityEngine;
using Jalrivia.Shared.GameAPIService.WalletAPI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using System;

namespace Jalrivia.GameSystem
{
    public class WalletInfo
    {
        public const string RealMoneyString = "RM";
        public const string HardCurrencyString = "HC";
        public const string SoftCurrencyString = "SC";
        public const string XPCurrencyString = "XC";
        public const string CraftingCurrencyString = "CC";
        public const string FireCurrencyString = "FC";
        public const string WaterCurrencyString = "WC";
        public const string EarthCurrencyString = "EC";
        public const string LightningCurrencyString = "LC";

        private IWallet walletService;

        // Dictionary of Currency Keys
        public ObservableDictionary<string, uint> Currencies { get; private set; }

        public uint HardCurrency {
            get { return Currencies[HardCurrencyString]; }
        }

        public uint SoftCurrency {
            get { return Currencies[SoftCurrencyString]; }
        }

        public uint XP {
            get { return Currencies[XPCurrencyString];}
        }

        public uint CraftingCurrency {
            get { return Currencies[CraftingCurrencyString]; }
        }
            
        public uint FireCurrency {
            get { return Currencies[FireCurrencyString]; }
        }

        public uint WaterCurrency {
            get { return Currencies[WaterCurrencyString]; }
        }

        public uint EarthCurrency {
            get { return Currencies[EarthCurrencyString]; }
        }
            
        public uint LightningCurrency {
            get { return Currencies[LightningCurrencyString]; }
        }

        public WalletInfo()
        {
            walletService = ServiceLocator.Get<IWallet>();
            Currencies = new ObservableDictionary<string, uint>();
        }

        public void UpdateInfo(Action OnSuccess, Action<string> OnFail)
        {
            RetrieveWallet(OnSuccess, OnFail);
        }

        public void UpdateWallet(string currencyCode, int amount)
        {
            if (Currencies.ContainsKey(currencyCode)) {
                // The uint balance plus the int amount is computed as long, so a negative result
                // clamps to 0. For example, 50 + (-80) = -30 stores 0. Codes not already present
                // are ignored rather than added.
                Currencies[currencyCode] = (uint)Math.Max(Currencies[currencyCode] + amount, 0);
            }
        }

        private void RetrieveWallet(Action OnSuccess, Action<string> OnFail)
        {
            // Balances are merged before OnSuccess runs, so the callback sees updated values.
            // Failures pass only the error message to OnFail. The retry path shows a try-again
            // dialog wired to the service's retry callback.
            walletService.GetCurrencyBalance(string.Empty,
                currencyData => {
                    Currencies.Update(currencyData);
                    OnSuccess();
                },
                error => OnFail(error.ErrorMessage),
                (error, retryCallback) => {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }
    }
}
