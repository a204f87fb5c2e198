/*
 * Wraps PlayFab's client store calls behind IStoreAPI: loading the product catalog, listing store
 * offers and buying an item. Initialize must run first, because it stores the catalog version,
 * store id and product factory and creates the Catalog instance that is registered with the
 * ServiceLocator and filled later. GetCatalog downloads the catalog items once, turns each into a
 * Product through the factory and caches them. GetOffers builds on GetCatalog by pairing store
 * items with those cached products and their prices. Each remote call is bracketed by
 * NotificationService.RequestStart and RequestEnd under a per-operation key, and PlayFab errors
 * are turned into GameApiError for the caller's fail and retry callbacks.
 */
namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
    using System;
    using System.Collections.Generic;

    using Jalrivia.Shared.Base;

    using PlayFab;
    using PlayFab.ClientModels;

    public class PlayfabStore : IStoreAPI
    {
        /// <summary>
        /// The request objects are fields reused across calls, so each call overwrites their
        /// properties before sending.
        /// </summary>
        private PlayFab.ClientModels.GetStoreItemsRequest storeReq = new PlayFab.ClientModels.GetStoreItemsRequest();
        public const string REAL_MONEY = "RM";
        /// <summary>
        /// Shared by GetCatalog and GetOffers and registered as ICatalog in Initialize. Code that
        /// reads it through the ServiceLocator sees the products once GetCatalog has loaded them.
        /// </summary>
        private Jalrivia.Shared.GameAPIService.StoreAPI.Catalog cachedCatalog;
        private PlayFab.ClientModels.GetCatalogItemsRequest catalogReq = new PlayFab.ClientModels.GetCatalogItemsRequest();
        private PlayFab.ClientModels.PurchaseItemRequest purchaseReq = new PlayFab.ClientModels.PurchaseItemRequest();
        private Jalrivia.Shared.GameAPIService.StoreAPI.IProductFactory productFactory;

        private string catalogVersion;
        private string storeId;

        public PlayfabStore()
        {
            // EMPTY;
        }

        public void Initialize(IProductFactory factory, string catalogVer, string store)
        {
            // A missing value only logs an error; the method goes on and stores it anyway.
            if (catalogVer == null || catalogVer == string.Empty)
            {
                D.Error("Catalog version not specified, cannot initialize store");
            }

            if (store == null || store == string.Empty)
            {
                D.Error("Store ID not specified, cannot initialize store");
            }

            catalogVersion = catalogVer;
            storeId = store;
            D.Log(string.Format("Playfab Store Initialized. Catalog {0} Store {1}", catalogVersion, storeId));
            productFactory = factory;
            // A fresh Catalog replaces any earlier one, so calling Initialize again drops the
            // cache and passes the new instance to ServiceLocator.AddRaw.
            cachedCatalog = new Catalog();
            ServiceLocator.AddRaw<ICatalog>(cachedCatalog);
        }

        public virtual void GetOffers(Action<List<Offer>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, string customStoreId = null)
        {
            Dictionary<string, Product> productMap;
            this.GetCatalog(
                (catalog) =>
                    {
                        // Products are keyed by ProductId so that store items can be matched to
                        // them. Two products with the same id make Add throw.
                        productMap = new Dictionary<string, Product>(catalog.Products.Count);
                        foreach (Product product in catalog.Products)
                        {
                            productMap.Add(product.ProductId, product);
                        }

                        this.storeReq.CatalogVersion = catalogVersion;
                        // A customStoreId overrides the configured store id for this call only,
                        // because the next call sets StoreId again.
                        if (customStoreId == null)
                        {
                            this.storeReq.StoreId = storeId;    
                        }
                        else
                        {
                            this.storeReq.StoreId = customStoreId;
                        }

                        NotificationService.RequestStart("GetOffers");
                        PlayfabRateLimitedClientAPI.GetStoreItems(
                            this.storeReq,
                            (PlayFab.ClientModels.GetStoreItemsResult result) =>
                            {
                                NotificationService.RequestEnd("GetOffers");

                                List<Offer> offerList = new List<Offer>(result.Store.Count);
                                // Store items whose ItemId is not in the catalog are dropped, so
                                // the offer list can be shorter than result.Store. For example, a
                                // store listing A, B and C against a catalog holding A and C
                                // yields two offers.
                                foreach (StoreItem item in result.Store)
                                {
                                    if (productMap.ContainsKey(item.ItemId))
                                    {
                                        // VirtualCurrencyPrices maps a currency code to a price,
                                        // and Pricepoints keeps that map for lookups at purchase
                                        // time.
                                        Pricepoints pricepnts = new Pricepoints(item.VirtualCurrencyPrices);
                                        offerList.Add(new Offer(productMap[item.ItemId], pricepnts));
                                    }
                                }

                                OnSuccess.Invoke(offerList);
                            },
                            (PlayFab.PlayFabError error) =>
                            {
                                NotificationService.RequestEnd("GetOffers");
                                OnFail.Invoke(new GameApiError(error.ErrorMessage, error.HttpCode));
                            },
                            (PlayFabError playfabError, Action retryCallback) =>
                            {
                                return OnRetry.Invoke(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                            });
                    },
                    (GameApiError error) =>
                    {
                        // A catalog failure stops the call early: the store request is never sent,
                        // and the caller's OnFail receives the catalog error.
                        NotificationService.RequestEnd("GetOffers");
                        OnFail.Invoke(error);
                    },
                    (GameApiError playfabError, Action retryCallback) =>
                    {
                        return OnRetry.Invoke(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                    }
            );
        }

        public virtual void GetCatalog(Action<ICatalog> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            // The catalog counts as not loaded while Products is null; once it is filled, later
            // calls answer from the cache without a request. This needs Initialize to have run,
            // because cachedCatalog is created there.
            if (cachedCatalog.Products == null)
            {
                catalogReq.CatalogVersion = catalogVersion;

                NotificationService.RequestStart("GetProducts");
                PlayfabRateLimitedClientAPI.GetCatalogItems(
                    catalogReq,
                    (PlayFab.ClientModels.GetCatalogItemsResult result) =>
                    {
                        NotificationService.RequestEnd("GetProducts");
                        List<Product> productList = new List<Product>(result.Catalog.Count);
                        foreach (CatalogItem item in result.Catalog)
                        {
                            // The factory chooses the Product subtype for each catalog item.
                            productList.Add(productFactory.Create(item));
                        }

                        // Registering before OnSuccess means the callback and ServiceLocator users
                        // see the same filled instance.
                        cachedCatalog.RegisterProducts(productList);
                        OnSuccess.Invoke(cachedCatalog);
                    },
                    (PlayFab.PlayFabError error) =>
                    {
                        NotificationService.RequestEnd("GetProducts");
                        OnFail.Invoke(new GameApiError(error.ErrorMessage, error.HttpCode));
                    },
                    (PlayFabError playfabError, Action retryCallback) =>
                    {
                        return OnRetry.Invoke(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                    });    
            }
            else
            {
                OnSuccess.Invoke(cachedCatalog);
            }
        }

        public virtual void Purchase(Offer offer, string currencyCode, Action<List<PurchaseResponse>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, string customStoreId = null)
        {
            purchaseReq.CatalogVersion = catalogVersion;
            purchaseReq.StoreId = customStoreId != null ? customStoreId : storeId;
            purchaseReq.ItemId = offer.Product.ProductId;
            purchaseReq.VirtualCurrency = currencyCode;
            // The indexer returns 0 for a currency the offer has no price in, so the request then
            // carries a price of 0. The uint price is cast to int.
            purchaseReq.Price = (int)offer.Pricepoints[currencyCode];
            NotificationService.RequestStart("Purchase");
            PlayfabRateLimitedClientAPI.PurchaseItem(
                purchaseReq,
                (PlayFab.ClientModels.PurchaseItemResult result) =>
                {
                    NotificationService.RequestEnd("Purchase");
                    List<PurchaseResponse> ret = new List<PurchaseResponse>(result.Items.Count);
                    // Each granted ItemInstance becomes one PurchaseResponse, with
                    // UsesIncrementedBy as its Quantity; ExtractGrantResponse later expands that
                    // quantity into grants.
                    foreach (ItemInstance item in result.Items)
                    {
                        PurchaseResponse purchaseOrder = new PurchaseResponse(
                            item.ItemInstanceId,
                            item.ItemId, 
                            item.ItemClass, 
                            item.UsesIncrementedBy);
                        ret.Add(purchaseOrder);
                    }

                    OnSuccess.Invoke(ret);
                },
                (PlayFab.PlayFabError error) =>
                {
                    NotificationService.RequestEnd("Purchase");
                    OnFail.Invoke(new GameApiError(error.ErrorMessage, error.HttpCode));
                },
                (PlayFabError playfabError, Action retryCallback) =>
                {
                    GameApiError apiError = new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode);
                    // Bad requests are not handed to the retry policy. The notification is closed,
                    // OnFail gets the error, and false is returned without asking OnRetry; any
                    // other error goes to the caller's OnRetry.
                    if (apiError.IsBadRequest)
                    {
                        NotificationService.RequestEnd("Purchase");
                        OnFail.Invoke(apiError);
                        return false;
                    }

                    return OnRetry.Invoke(apiError, retryCallback);
                });
        }
    }
}
