/*
 * Contracts for two kinds of purchase. The backend store lists offers, loads a catalog and buys an
 * offer in a chosen currency, reporting through success, failure and retry callbacks. The catalog
 * holds Product objects built from backend CatalogItem entries by a product factory, and it finds
 * them by id or predicate, cast to the requested subtype. Real-money purchases go through a
 * separate contract that is set up with a product list and a Task, buys by product id and gives a
 * localized price.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.TaskSystem;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.StoreAPI
{
	/// <summary>
	/// The backend's catalog and store, bought with virtual currency.
	/// </summary>
	public interface IStoreAPI
	{
		void GetOffers(Action<List<Offer>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, string customStoreId = null);
		void GetCatalog(Action<ICatalog> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void Purchase(Offer offer, string currencyCode, Action<List<PurchaseResponse>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, string customStoreId = null);
	}

	public interface ICatalog
	{
		List<Product> Products { get; }
		T FindProductWithId<T>(string id) where T : Product;
		T FindProductWithPredicate<T>(Predicate<T> predicate) where T : Product;
	}

	public interface IProductFactory
	{
		Product Create(CatalogItem item);
	}

	/// <summary>
	/// The app store's real-money purchases.
	/// </summary>
	public interface IInAppPurchaseAPI
	{
		void InitializeStore(List<string> productsList, Task mainTask);
		void PurchaseProductID(string productId, Action<string> onSuccess, Action<string> onFailure);
		string GetProductLocalizedPrice(string productId);
	}
}
