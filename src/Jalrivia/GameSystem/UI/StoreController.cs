/*
 * Runs the store screen, with a Featured tab and three offer tabs (Gem, Pack, Bundle) that share
 * one item grid, plus a pack inventory list. Awake builds the model and finds the view. Initialize
 * copies the player info from FightingService into the model, and Activate opens the Featured tab.
 * Each offer tab filters Model.PlayerInfo.Offers by product class and fills the grid. A purchase
 * button on an item checks whether the player can afford it, opens the purchase dialog, and sends
 * the chosen currency to RequestPurchase. Purchases are made with the Store reward origin, which
 * is the only origin that RewardsPublished reacts to.
 */
#define DEBUG_LEVEL_ERROR

using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine;


namespace Jalrivia.GameSystem.UI
{
    public class StoreController : BaseController
    {
        /// <summary>
        /// Item prefab for the Gem tab, which shows CurrencyBundle offers; BundleItemPrefab serves
        /// Bundle offers and PackBundleItemPrefab serves ContainerBundle offers.
        /// </summary>
        public StoreItem PremiumItemPrefab;
        public StoreItem BundleItemPrefab;
        public StoreItem PackBundleItemPrefab;

        [Header("Store")]
        public GameObject StorePanel;

        [Header("Feature")]
        public StoreFeatureController StoreFeatureController;
        public GameObject StoreFeatureBg;

        public StoreView View
        {
            get;
            private set;
        }
        public StoreModel Model
        {
            get;
            private set;
        }
        public ViewManager ViewManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by RegisterPreviousPanel. When it is null, the back button goes to "pMainMenu".
        /// </summary>
        private string PrevPanelName;
        /// <summary>
        /// Set just before the purchase dialog is requested, and cleared once the dialog's setup
        /// callback runs or when a dialog with that path already exists, so a second press in the
        /// meantime opens nothing.
        /// </summary>
        private bool IsPurchaseDialogActive = false;

        /// <summary>
        /// The reward listener is added here and removed only in OnDestroy, so Store-origin rewards
        /// are still handled while the panel is disabled. The other message listeners live only
        /// between OnEnable and OnDisable.
        /// </summary>
        private void Awake()
        {
            Model = new StoreModel();
            View = GetComponent<StoreView>();
            Messenger.AddListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);

            ViewManager = Singleton<ViewManager>.Instance;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Messenger.AddListener("BackPressedMsg", OnBackPressed);
            Messenger.AddListener("StorePackRefreshMsg", UpdatePackList);
            Messenger.AddListener<bool>("StorePackEnableMsg", DisplayPackInventory);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
            Messenger.RemoveListener("StorePackRefreshMsg", UpdatePackList);
            Messenger.RemoveListener<bool>("StorePackEnableMsg", DisplayPackInventory);
            // Hides the pack container on disable, so it stays hidden after the next enable until
            // a StorePackEnableMsg with true arrives.
            DisplayPackInventory(false);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<RewardInfo>("ModeRewardsPublishedMsg", RewardsPublished);
        }

        public override void Initialize()
        {
            base.Initialize();

            View.Initialize(Model);

            var fightingservice = FightingService.Instance;

            // The tab filters read offers from Model.PlayerInfo, so this must run before any
            // Display call.
            Model.PlayerInfo = fightingservice.PlayerInfo;
        }
        /// <summary>
        /// Sets a grey background, shows the account info panel, and opens on the Featured tab with
        /// its highlight and text. The feature controller's own guard means repeated activations
        /// connect its featured-list listener only once.
        /// </summary>
        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);
            Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);

            Singleton<ViewManager>.Instance.ShowPanel("pAccountInfo", obj => { });

            StoreFeatureController.Initialize();

            DisplayFeatured();
            View.ToggleHightlight(StoreView.ItemCategory.Feature);
            View.ToggleText(StoreView.ItemCategory.Feature);

            UpdatePackList();

            AudioService.Instance.PlayMusic("menu");
        }

        public void RegisterPreviousPanel(string prevPanelName)
        {
            PrevPanelName = prevPanelName;
        }

        /// <summary>
        /// Passes each controller update on to the item grid.
        /// </summary>
        public override void UpdateController()
        {
            base.UpdateController();
            View.ItemGrid.UpdateGrid();
        }

        #region Tab Screens
        /// <summary>
        /// Does the opposite of SwitchStore: it shows the featured content and background and hides
        /// the offer panel and its loading icon. Reset then scrolls the feature list back to page
        /// 0.
        /// </summary>
        public void DisplayFeatured()
        {
            StoreFeatureController.gameObject.SetActive(true);
            StoreFeatureBg.SetActive(true);
            StorePanel.SetActive(false);
            View.ItemGrid.LoadingIcon.SetActive(false);

            View.ToggleText(StoreView.ItemCategory.Feature);

            StoreFeatureController.Reset();
        }
        public void DisplayPremium()
        {
            SwitchStore(StoreView.ItemCategory.Gem);

            // For example, if Offers holds three CurrencyBundle offers and two Bundle offers, this
            // tab lists only the three. RefreshPurchaseButtonActions is passed as the callback
            // that RefreshList receives.
            View.ItemGrid.RefreshList(Model.PlayerInfo.Offers.Where(o => o.Product.ProductClass == Product.Class.CurrencyBundle).ToList(), RefreshPurchaseButtonActions, PremiumItemPrefab, 0);
        }
        public void DisplayPacks()
        {
            SwitchStore(StoreView.ItemCategory.Pack);

            View.ItemGrid.RefreshList(Model.PlayerInfo.Offers.Where(o => o.Product.ProductClass == Product.Class.Bundle).ToList(), RefreshPurchaseButtonActions, BundleItemPrefab, 0);
        }
        public void DisplayContainerBundles()
        {
            SwitchStore(StoreView.ItemCategory.Bundle);

            View.ItemGrid.RefreshList(Model.PlayerInfo.Offers.Where(o => o.Product.ProductClass == Product.Class.ContainerBundle).ToList(), RefreshPurchaseButtonActions, PackBundleItemPrefab, 0);
        }
        /// <summary>
        /// Reloads the pack list before showing it, so the shown packs match the current inventory.
        /// Passing false only hides the container.
        /// </summary>
        public void DisplayPackInventory(bool enable)
        {
            if (enable)
                UpdatePackList();
            View.PacksContainer.SetActive(enable);
        }
        /// <summary>
        /// Hides the featured content, shows the offer panel and disables the view's toggles. It
        /// sets only the tab text, so callers that also want the tab highlighted call
        /// ToggleHightlight themselves.
        /// </summary>
        private void SwitchStore(StoreView.ItemCategory category)
        {
            StoreFeatureController.gameObject.SetActive(false);
            StoreFeatureBg.SetActive(false);
            StorePanel.SetActive(true);
            View.EnableToggles(false);
            View.ToggleText(category);
        }
        #endregion

        #region Purchasing/Requesting Helpers
        /// <summary>
        /// Hooks the three purchase buttons of every item now in the grid to this controller's
        /// handlers, all of which lead to InstantiatePurchaseItemDialog.
        /// </summary>
        private void RefreshPurchaseButtonActions()
        {
            for (int i = 0; i < View.ItemGrid.GridItems.Count; ++i)
            {
                View.ItemGrid.GridItems[i].HardCurrencyButtonAction += HardCurrencyButtonPressed;
                View.ItemGrid.GridItems[i].SoftCurrencyButtonAction += SoftCurrencyButtonPressed;
                View.ItemGrid.GridItems[i].IAPButtonAction += IAPButtonPressed;
            }
        }
        /// <summary>
        /// "RM" goes through the in-app purchase API. On success the account is refreshed, and only
        /// after that do OnSuccess and the analytics event run; a failure at either step goes to
        /// OnFail. Any other code is passed to FightingService.PurchaseOffer with the Store origin,
        /// and the grant list it returns is ignored.
        /// </summary>
        private void RequestPurchase(Offer offer, string currencyType, System.Action OnSuccess, System.Action<string> OnFail)
        {
            if (currencyType == "RM")
            {
                // Perform Buy IAP request
                var iapService = Jalrivia.Shared.Base.ServiceLocator.Get<IInAppPurchaseAPI>();
                iapService.PurchaseProductID(offer.Product.ProductId, (prod) =>
                {
                    System.Action successCallback = () =>
                    {
                        OnSuccess();
                        Analytics.ClydeEventBuilder.CurrencyInSendEventCLYDE(offer.Product, "IAP");
                    };

                    UserAccountService.Instance.UpdateAccount(successCallback, OnFail);
                },
                OnFail);
            }
            else
            {
                FightingService.Instance.PurchaseOffer(offer, currencyType, RewardInfo.RewardOrigin.Store, true, (List<GrantResponse> result) =>
                {
                    OnSuccess();
                },
                OnFail, "purchase",
                null);
            }
        }
        private void InstantiatePurchaseItemDialog(StoreItem storeItem, string currencyString, System.Action OnSuccess, System.Action<string> OnFail)
        {
            // "RM" skips the wallet check. For other codes the wallet balance is compared with the
            // offer's price in that same currency. For example, a wallet holding 50 "HC" against a
            // price of 40 opens the dialog, while 30 goes to the "need more gems" branch.
            if (currencyString == "RM" || UserAccountService.Instance.Wallet.Currencies[currencyString] >= storeItem.Offer.Pricepoints[currencyString])
            {
                if (!IsPurchaseDialogActive)
                {
                    IsPurchaseDialogActive = true;
                    // If a purchase dialog is already open, the flag is cleared and nothing new is
                    // shown.
                    var purchaseDialog = ViewManager.GetDialog("Dialogs/pPurchaseItemDialog");

                    if (purchaseDialog != null)
                    {
                        IsPurchaseDialogActive = false;
                        return;
                    }

                    Singleton<ViewManager>.Instance.ShowDialogImmediate("Dialogs/pPurchaseItemDialog", dialog =>
                    {
                        var storeCurrencySelector = dialog.GetComponent<StoreHardSoftCurrencySelector>();

                        storeCurrencySelector.Offer = storeItem.Offer;
                        storeCurrencySelector.CurrencyType = currencyString;

                        storeCurrencySelector.gameObject.SetActiveSafe(true);

                        // The three callbacks map the selector's choices to "HC", "SC" and "RM".
                        // The currency actually charged is the one confirmed in the dialog, not
                        // necessarily the one whose button was pressed.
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

                        IsPurchaseDialogActive = false;
                    });
                }
            }
            else
            {
                // This branch only reads the flag. It never sets it, so the flag cannot stay stuck
                // from here.
                if (!IsPurchaseDialogActive)
                {
                    DialogModel.ShowGenericYesNoDialog("YOU NEED MORE GEMS", "You cannot afford this item at the moment!", "BUY GEMS", "CANCEL",
                        toStore =>
                        {
                            if (toStore)
                            {
                                // Opens the store panel and switches its controller, which may be
                                // this one, to the Gem tab with highlight and text.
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
        }
        #endregion

        #region UI Layout Updates
        /// <summary>
        /// Wraps each PackContainerInventoryItem in the player's inventory as a VaultPackItemInfo.
        /// It reads FightingService.Instance.PlayerInfo directly rather than Model.PlayerInfo. An
        /// empty inventory refreshes the grid with an empty list.
        /// </summary>
        private void UpdatePackList()
        {
            var vaultPacksItems = new List<VaultPackItemInfo>();
            var packs = FightingService.Instance.PlayerInfo.Inventory.Value.FindByType<PackContainerInventoryItem>().ToList();
            for(int i = 0; i < packs.Count; ++i)
            {
                vaultPacksItems.Add(new VaultPackItemInfo(packs[i]));
            }

            View.VaultPackItemGrid.RefreshList(vaultPacksItems, () => { });
        }

        #endregion

        #region Callbacks
        /// <summary>
        /// Success needs nothing more here. Failures, whether from the IAP service, the account
        /// update or PurchaseOffer, show the error text in a try-again dialog.
        /// </summary>
        private void HardCurrencyButtonPressed(StoreItem item)
        {
            InstantiatePurchaseItemDialog(item, "HC",
                () =>
                {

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
                },
                (error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }
        private void IAPButtonPressed(StoreItem item)
        {
            // Uses the offer's first listed currency code, so an offer priced first in "RM" opens
            // the dialog without a wallet check.
            InstantiatePurchaseItemDialog(item, item.Offer.Pricepoints.CurrencyCodes[0],
                () =>
                {
                    
                },
                (error) =>
                {
                    DialogModel.ShowTryAgainLaterDialog(error);
                });
        }

        private void OnBackPressed()
        {
            if (PrevPanelName != null)
            {
                Singleton<ViewManager>.Instance.ShowPanel(PrevPanelName);
            }
            else
            {
                Singleton<ViewManager>.Instance.ShowPanel("pMainMenu");
            }
        }

        /// <summary>
        /// Rewards with any other origin are ignored. A Store reward containing container bundles
        /// opens the vault confirm dialog; any other Store reward goes to the pack opening
        /// sequence.
        /// </summary>
        private void RewardsPublished(RewardInfo rewardInfo)
        {
            if (rewardInfo.Origin != RewardInfo.RewardOrigin.Store)
                return;

            if (rewardInfo.ContainerBundles.Count > 0)
            {
                Singleton<ViewManager>.Instance.ShowDialog("Dialogs/VaultConfirmDialog", (dialog) =>
                {
                    dialog.gameObject.SetActive(true);
                });
            }
            else
            {
                PackOpeningController.ShowPackOpening(rewardInfo, () =>
                {
                });
            }
        }
        #endregion
    }
}
