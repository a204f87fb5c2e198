/*
 * Lets the player pick how to pay for one offer: hard currency, soft currency or real money.
 * Assigning Offer fills the price texts, CurrencyType decides which single pay button is visible,
 * and Initialize supplies one callback per currency. Pressing a button hands the offer to the
 * matching callback and then destroys the selector.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using System;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class StoreHardSoftCurrencySelector : BaseMonoBehaviour
    {
        public Text ItemDescription;
        public Text HardCurrencyAmount;
        public Text SoftCurrencyAmount;
        public Text RealCurrencyAmount;
        public Button HardCurrencyButton;
        public Button SoftCurrencyButton;
        public Button RealCurrencyButton;

        private Action<Offer> hardCurrencySelected;
        private Action<Offer> softCurrencySelected;
        private Action<Offer> realCurrencySelected;

        private Offer offer;
        public Offer Offer
        {
            get
            {
                return this.offer;
            }
            set
            {
                // All three price points are read up front. The real money text comes from the
                // store API's localized price for the product, not from a price point.
                IInAppPurchaseAPI storeAPI = ServiceLocator.Get<IInAppPurchaseAPI>();
                this.offer = value;

                uint hardCurrencyPrice = offer.Pricepoints["HC"];
                uint softCurrencyPrice = offer.Pricepoints["SC"];
                uint realCurrencyPrice = offer.Pricepoints["RM"];

                // Only offers that list "RM" among their currency codes get the product
                // description and localized price; otherwise those two texts keep their previous
                // content.
                if (Offer.Pricepoints.CurrencyCodes.Contains("RM"))
                {
                    this.ItemDescription.text = offer.Product.DisplayName;
                    this.RealCurrencyAmount.text = storeAPI.GetProductLocalizedPrice(this.offer.Product.ProductId);
                }

                this.HardCurrencyAmount.text = hardCurrencyPrice.ToString();
                this.SoftCurrencyAmount.text = softCurrencyPrice.ToString();
            }
        }        

        private string currencyType;
        public string CurrencyType
        {
            get
            {
                return this.currencyType;
            }
            set
            {
                this.currencyType = value;

                // Only an exact "HC", "SC" or "RM" shows a button; any other string hides all
                // three.
                this.HardCurrencyButton.gameObject.SetActiveSafe(this.currencyType == "HC");
                this.SoftCurrencyButton.gameObject.SetActiveSafe(this.currencyType == "SC");
                this.RealCurrencyButton.gameObject.SetActiveSafe(this.currencyType == "RM");
            }
        }

        public void Initialize(Action<Offer> hardCurrencySelectedAction, Action<Offer> softCurrencySelectedAction, Action<Offer> realCurrencySelectedAction)
        {
            this.hardCurrencySelected = hardCurrencySelectedAction;
            this.softCurrencySelected = softCurrencySelectedAction;
            this.realCurrencySelected = realCurrencySelectedAction;
        }

        /// <summary>
        /// The callbacks are invoked without a null check, so Initialize must run before any button
        /// can be pressed. The callback runs before Destroy, which Unity carries out at the end of
        /// the frame.
        /// </summary>
        public void RealCurrencySelected()
        {
            realCurrencySelected(this.Offer);
            Destroy(gameObject);
        }

        public void HardCurrencySelected()
        {
            hardCurrencySelected(this.Offer);
            Destroy(gameObject);
        }

        public void SoftCurrencySelected()
        {
            softCurrencySelected(this.Offer);
            Destroy(gameObject);
        }
    }
} // end namespace
