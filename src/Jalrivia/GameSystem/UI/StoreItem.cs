/*
 * Displays one store offer in a fillable grid and forwards purchase button presses. The grid
 * assigns the Offer through GridObject. Initialize then picks a fill routine from ItemType, which
 * reads the offer's product, its HC and SC price points and the catalog metadata from the game
 * data store. These set the name, cost, value, image and bonus stars. Three optional actions
 * receive this item when the soft currency, hard currency or in-app purchase button is pressed.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Views.Components;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class StoreItem : FillableGridItem
    {
        public enum StoreItemType
        {
            PremiumCurrency = 0,
            Bundle,
            BundlePack,     // if there is more than one products in the same "pack"
            Consumable,
            /// <summary>
            /// Count marker only; Initialize does nothing for it.
            /// </summary>
            NumTypes
        }

        public Image ItemImage;
        public Text ItemName;
        public Text CostText;
        public Text ValueText;
        public StoreItemType ItemType;

        /// <summary>
        /// Currency icons shown next to a paid price and hidden when the item is free.
        /// </summary>
        public GameObject[] ItemCurrencyObjects;

        [Header("Store Item Bonus")]
        public GameObject storeItemBonus;
        public GameObject[] storeItemBonusStars;
        public Text storeItemBonusText;
        public Text storeItemBonusCount;

        public Action<StoreItem> SoftCurrencyButtonAction;
        public Action<StoreItem> HardCurrencyButtonAction;
        public Action<StoreItem> IAPButtonAction;

        public Offer Offer
        {
            // GridObject is read through an as-cast, so this returns null when the grid object is
            // not an Offer.
            get { return this.GridObject as Offer; }
            set { this.GridObject = value; }
        }

        public override void Initialize()
        {
            base.Initialize();

            switch (ItemType)
            {
                // Bundle and BundlePack share one fill routine.
                case StoreItemType.Bundle:
                    InitializeBundle();
                    break;
                case StoreItemType.BundlePack:
                    InitializeBundle();
                    break;
                case StoreItemType.Consumable:
                    InitializeConsumable();
                    break;
                case StoreItemType.PremiumCurrency:
                    InitializePremiumCurrency();
                    break;
            }
        }

        public void OnSoftCurrencyButtonPressed()
        {
            // Each button handler passes this item to its action and does nothing if no action is
            // set.
            if (this.SoftCurrencyButtonAction != null)
            {
                this.SoftCurrencyButtonAction(this);
            }
        }

        public void OnHardCurrencyButtonPressed()
        {
            if (this.HardCurrencyButtonAction != null)
            {
                this.HardCurrencyButtonAction(this);
            }
        }

        public void OnIAPButtonPressed()
        {
            if (this.IAPButtonAction != null)
            {
                this.IAPButtonAction(this);
            }
        }

        private void InitializeConsumable()
        {
            // Assumes the product is a PowerupProduct; the value text shows its ProductClass.
            PowerupProduct powerUpBundle = Offer.Product as PowerupProduct;
            this.ItemName.text = powerUpBundle.DisplayName;

            // cost
            uint hardCurrencyPrice = Offer.Pricepoints["HC"];
            // The price is unsigned, so this check only catches 0, which shows FREE with the
            // currency icons hidden.
            if (hardCurrencyPrice <= 0)
            {
                // no cost, show free instead
                foreach (GameObject item in this.ItemCurrencyObjects)
                {
                    item.SetActive(false);
                }

                this.CostText.text = "FREE";
            }
            else
            {
                foreach (GameObject item in this.ItemCurrencyObjects)
                {
                    item.SetActive(true);
                }

                this.CostText.text = hardCurrencyPrice.ToString();
            }

            this.ValueText.text = powerUpBundle.ProductClass.ToString();           
        }

        private void InitializePremiumCurrency()
        {
            IInAppPurchaseAPI storeAPI = ServiceLocator.Get<IInAppPurchaseAPI>();
            CurrencyBundle currencyBundle = Offer.Product as CurrencyBundle;

            // Quantity is cast to int, which drops any fraction: 500 shows as x500 and 2.9 as x2.
            this.ValueText.text = "x" + (int)currencyBundle.Quantity;
            var catalog = GameDataStore.Instance.CatalogMetaMap;

            this.ItemName.text = currencyBundle.DisplayName;          
            // The cost text is the store API's localized price for the product id rather than a
            // price point.
            this.CostText.text = storeAPI.GetProductLocalizedPrice(currencyBundle.ProductId);          

            // The image is set only when the catalog has an entry for the product; otherwise the
            // prefab's sprite stays.
            if (catalog != null && catalog.ContainsKey(this.Offer.Product.ProductId))
            {
                this.ItemImage.sprite = UIResourceService.Instance.GetItemImage(catalog[this.Offer.Product.ProductId].SpriteName);
            }
        }

        private void InitializeBundle()
        {
            Bundle bundle = Offer.Product as Bundle;
            this.ItemName.text = bundle.DisplayName;

            uint hardCurrencyPrice = Offer.Pricepoints["HC"];
            // The SC price point is shown in the value text as the bundle's extra, when a value
            // text is assigned.
            uint extra = Offer.Pricepoints["SC"];

            var catalog = GameDataStore.Instance.CatalogMetaMap;

            if (hardCurrencyPrice <= 0)
            {
                // no cost, show free instead
                foreach (GameObject item in this.ItemCurrencyObjects)
                {
                    item.SetActive(false);
                }

                this.CostText.text = "FREE";
            }
            else
            {
                foreach (GameObject item in this.ItemCurrencyObjects)
                {
                    item.SetActive(true);
                }

                this.CostText.text = hardCurrencyPrice.ToString();
            }


            if (ValueText != null)
            {
                ValueText.text = extra.ToString();
            }

            if (catalog != null)
            {
                // targeting specific catalog info
                Definitions.CatalogMetadataDefinition catalogItem = catalog[bundle.ProductId];

                if (storeItemBonus != null)
                {
                    storeItemBonusText.text = catalogItem.GuaranteedItemText;
                    storeItemBonusCount.text = string.Format("x{0}", catalogItem.GuaranteedAmount.ToString());

                    // Lights the first Rarity stars and turns the rest off: with Rarity 3 and five
                    // stars, stars 0 to 2 are on and stars 3 and 4 are off.
                    for (int i = 0; i < storeItemBonusStars.Length; ++i)
                    {
                        if (Convert.ToInt32(catalogItem.Rarity) > i)
                        {
                            storeItemBonusStars[i].SetActive(true);
                        }
                        else
                        {
                            storeItemBonusStars[i].SetActive(false);
                        }
                    }
                }

                this.ItemImage.sprite = UIResourceService.Instance.GetItemImage(catalogItem.SpriteName);
            }
        }

        /// <summary>
        /// Returns the value stored under key, or null when the key is absent.
        /// </summary>
        private string GetDictionaryValue(Dictionary<string, string> map, string key)
        {
            string val = string.Empty;

            if (map.ContainsKey(key))
            {
                val = map[key];
            }
            else
            {
                val = null;
            }

            return val;
        }

        /// <summary>
        /// Null input gives an empty map; otherwise the JSON is read as a flat object of string
        /// keys and string values.
        /// </summary>
        private Dictionary<string, string> GetCustomData(string customData)
        {
            if (customData != null)
            {
                Dictionary<string, string> customDataMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(customData);
                return customDataMap;
            }

            return new Dictionary<string, string>();
        }
    } // end class
} // end namespace
