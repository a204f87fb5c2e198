/*
 * Draws one featured store entry in a grid and handles buying it. Initialize reads its
 * StoreFeatureItemInfo from the grid object. It connects the purchase buttons of the three
 * embedded StoreItems, shows only the one matching the feature type, and fills the title,
 * description, limit label and image. Update keeps the countdown text current. Buying checks the
 * wallet, opens the purchase dialog, and sends the chosen non-"RM" currency to
 * FightingService.PurchaseFeaturedStore with the feature's id. A successful purchase asks
 * LiveEventsService to sync the featured store.
 */
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class StoreFeatureItem : FillableGridItem
    {
        [Header("Feature Texts")]
        public Text FeatureItemTitleText;
        public Text FeatureItemDescText;
        public Text FeatureItemTimeText;

        [Header("Feature Discount")]
        public Text CurrencyPurchaseLimitText;
        public Text ContainerPurchaseLimitText;
        public Text BundlePurchaseLimitText;

        [Header("Feature Items")]
        public StoreItem CurrencyBundleItem;
        public StoreItem BundleItem;
        public StoreItem ContainerBundleItem;

        [Header("Feature Image")]
        public Image FeatureImage;
        public Image FeatureOfferImage;

        /// <summary>
        /// Null when the grid object is not a StoreFeatureItemInfo.
        /// </summary>
        public StoreFeatureItemInfo Info
        {
            get { return GridObject as StoreFeatureItemInfo; }
        }

        public override void Initialize()
        {
            base.Initialize();
            UpdateFeatureItem();
            UpdateFeatureInfo();
        }

        /// <summary>
        /// Refreshes the countdown text on every Update call.
        /// </summary>
        public override void Update()
        {
            base.Update();

            UpdateFeatureEndTime();
        }

        #region Initialization
        private void UpdateFeatureItem()
        {
            // Each Initialize wires the button actions anew, one handler per press.
            RefreshPurchaseButtonActions();
            SetItemInfo();
        }

        private void UpdateFeatureInfo()
        {
            FeatureItemTitleText.text = Info.FeatureItemTitle;
            FeatureItemDescText.text = Info.FeatureItemDesc;

            // A limit of -1 gives "LIMITED TIME OFFER"; any other value, such as 1, gives "ONE
            // TIME PURCHASE". The same label goes on all three item variants.
            var featurePurchaseLimitDesc = Info.FeaturePurchaseLimit != -1 ? "ONE TIME PURCHASE" : "LIMITED TIME OFFER";
            CurrencyPurchaseLimitText.text = ContainerPurchaseLimitText.text = BundlePurchaseLimitText.text = featurePurchaseLimitDesc;

            // The image is enabled first so that an earlier Initialize that hid it does not carry
            // over. Then a fighter portrait takes priority over a named sprite. The portrait is
            // loaded through a callback, so its sprite may arrive later.
            FeatureImage.enabled = true;
            if (Info.FeatureFighter != null)
            {
                UIResourceService.Instance.GetFighterFullPortrait(Info.FeatureFighter.FighterId, x => FeatureImage.sprite = x);
            }
            else if (Info.FeaturedSpriteName != null)
            {
                FeatureImage.sprite = UIResourceService.Instance.GetItemImage(Info.FeaturedSpriteName);
            }
            else
            {
                FeatureImage.enabled = false;
            }
        }

        private void UpdateFeatureEndTime()
        {
            if(!Info.AlwaysOn)
            {
                // For example, 90061 seconds left becomes a TimeSpan of 1 day, 1 hour, 1 minute
                // and 1 second, shown as "Time Left: 01d:01h:01m:01s". The fraction of a second is
                // dropped by the int cast.
                int sec = (int)(Info.FeatureEndTime - System.DateTime.Now).TotalSeconds;
                System.TimeSpan ts = new System.TimeSpan(0, 0, 0, sec, 0);
                FeatureItemTimeText.text = string.Format("Time Left: {0:D2}d:{1:D2}h:{2:D2}m:{3:D2}s", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            }
        }

        private void SetItemInfo()
        {
            // All three variants start hidden, so only the one matching the type becomes visible.
            // Any other type value leaves all three hidden.
            CurrencyBundleItem.gameObject.SetActive(false);
            BundleItem.gameObject.SetActive(false);
            ContainerBundleItem.gameObject.SetActive(false);

            if(Info.AlwaysOn)
            {
                FeatureItemTimeText.gameObject.SetActive(false);
            }

            switch (Info.FeatureItemType)
            {
                case StoreItem.StoreItemType.PremiumCurrency:
                    {
                        CurrencyBundleItem.gameObject.SetActive(true);
                        InitializeItem(CurrencyBundleItem);
                        break;
                    }
                case StoreItem.StoreItemType.Bundle:
                    {
                        BundleItem.gameObject.SetActive(true);
                        InitializeItem(BundleItem);
                        break;
                    }
                case StoreItem.StoreItemType.BundlePack:
                    {
                        ContainerBundleItem.gameObject.SetActive(true);
                        InitializeItem(ContainerBundleItem);
                        break;
                    }
            }
        }

        private void InitializeItem(StoreItem item)
        {
            // The item gets a new Offer built from the feature's product and price points. Offer
            // and ItemType are set before item.Initialize so it builds from them.
            item.Offer = new Offer(Info.FeatureItemOffer.Product, Info.FeatureItemOffer.Pricepoints);
            item.ItemType = Info.FeatureItemType;
            item.Initialize();
        }


        /// <summary>
        /// Each handler is removed before it is added. Removing a handler that is not subscribed
        /// does nothing, so each button keeps exactly one subscription however often Initialize
        /// runs.
        /// </summary>
        private void RefreshPurchaseButtonActions()
        {
            CurrencyBundleItem.SoftCurrencyButtonAction -= SoftCurrencyButtonPressed;
            CurrencyBundleItem.HardCurrencyButtonAction -= HardCurrencyButtonPressed;
            CurrencyBundleItem.IAPButtonAction -= IAPButtonPressed;
            CurrencyBundleItem.SoftCurrencyButtonAction += SoftCurrencyButtonPressed;
            CurrencyBundleItem.HardCurrencyButtonAction += HardCurrencyButtonPressed;
            CurrencyBundleItem.IAPButtonAction += IAPButtonPressed;

            BundleItem.SoftCurrencyButtonAction -= SoftCurrencyButtonPressed;
            BundleItem.HardCurrencyButtonAction -= HardCurrencyButtonPressed;
            BundleItem.IAPButtonAction -= IAPButtonPressed;
            BundleItem.SoftCurrencyButtonAction += SoftCurrencyButtonPressed;
            BundleItem.HardCurrencyButtonAction += HardCurrencyButtonPressed;
            BundleItem.IAPButtonAction += IAPButtonPressed;

            ContainerBundleItem.SoftCurrencyButtonAction -= SoftCurrencyButtonPressed;
            ContainerBundleItem.HardCurrencyButtonAction -= HardCurrencyButtonPressed;
            ContainerBundleItem.IAPButtonAction -= IAPButtonPressed;
            ContainerBundleItem.SoftCurrencyButtonAction += SoftCurrencyButtonPressed;
            ContainerBundleItem.HardCurrencyButtonAction += HardCurrencyButtonPressed;
            ContainerBundleItem.IAPButtonAction += IAPButtonPressed;
        }

        private void InstantiatePurchaseItemDialog(StoreItem storeItem, string currencyString, System.Action OnSuccess, System.Action<string> OnFail)
        {
            // Same wallet check as the store tabs: "RM" skips it, and other codes compare the
            // balance with the price in that currency. This version uses ShowDialog and keeps no
            // flag for an open dialog.
            if (currencyString == "RM" || UserAccountService.Instance.Wallet.Currencies[currencyString] >= storeItem.Offer.Pricepoints[currencyString])
            {
                Singleton<ViewManager>.Instance.ShowDialog("Dialogs/pPurchaseItemDialog", dialog =>
                {
                    var storeCurrencySelector = dialog.GetComponent<StoreHardSoftCurrencySelector>();

                    storeCurrencySelector.Offer = storeItem.Offer;
                    storeCurrencySelector.CurrencyType = currencyString;
                    
                    storeCurrencySelector.gameObject.SetActive(true);

                    storeCurrencySelector.Initialize((Offer offer) =>
                    {
                        RequestPurchase(offer, "HC", OnSuccess, OnFail);
                    },
                    (Offer offer) =>
                    {
                        RequestPurchase(offer, "SC", OnSuccess, OnFail);
                    },
                    (Offer offer) =>
                    {
                        RequestPurchase(offer, "RM", OnSuccess, OnFail);
                    });
                });
            }
            else
            {
                DialogModel.ShowGenericYesNoDialog("YOU NEED MORE CURRENCY", "You cannot afford this item at the moment!", "BUY GEMS", "CANCEL",
                    toStore =>
                    {
                        if (toStore)
                        {
                            Singleton<ViewManager>.Instance.ShowPanel("pStorePanel", true, obj =>
                            {
                                var store = obj.GetComponent<StoreController>();
                                store.DisplayPremium();
                                store.View.ToggleHightlight(StoreView.ItemCategory.Gem);
                                store.View.ToggleText(StoreView.ItemCategory.Gem);
                            });
                        }
                    });
            }
        }

        private void RequestPurchase(Offer offer, string currencyType, System.Action OnSuccess, System.Action<string> OnFail)
        {
            // In-app purchase is refused for featured items. The "NO ACTION" text reaches the
            // caller's OnFail, which shows it in a try-again dialog.
            if (currencyType == "RM")
            {
                D.Log("IAP is not suppored in featuredStore");
                OnFail("NO ACTION");
            }
            else
            {
                // The feature id goes with the offer so the server can match the purchase to this
                // featured entry. The purchase result itself is not used.
                FightingService.Instance.PurchaseFeaturedStore(offer, Info.FeatureId, currencyType, true, RewardInfo.RewardOrigin.Store,
                    result =>
                    {
                        OnSuccess();
                    },
                    OnFail);
            }
        }
        #endregion

        #region Callbacks
        private void HardCurrencyButtonPressed(StoreItem item)
        {
            // After a successful purchase, the featured store is synced so limits and items
            // reflect the buy; every failure shows a try-again dialog.
            InstantiatePurchaseItemDialog(item, "HC",
                () =>
                {
                    LiveEventsService.Instance.SyncFeaturedStore();
                },
                (error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }
        private void SoftCurrencyButtonPressed(StoreItem item)
        {
            InstantiatePurchaseItemDialog(item, "SC",
                () =>
                {
                    LiveEventsService.Instance.SyncFeaturedStore();
                },
                (error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }
        private void IAPButtonPressed(StoreItem item)
        {
            // The first listed currency code decides the path. If it is "RM", the dialog opens
            // without a wallet check, and choosing "RM" there fails with "NO ACTION".
            InstantiatePurchaseItemDialog(item, item.Offer.Pricepoints.CurrencyCodes[0],
                () =>
                {
                    LiveEventsService.Instance.SyncFeaturedStore();
                },
                (error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }
        #endregion
    }
}
