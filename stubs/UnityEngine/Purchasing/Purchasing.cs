// Stand-in for Unity IAP (the app store): initialises with the configured products, and answers every purchase unpaid.
// Only the tests' own call may set a purchase to succeed: the switch is internal, seen by the test assembly alone.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, Unknown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IPurchasingModule { }

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public partial class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	// The store knows no texts: empty strings; its price is the title's (see UnityPurchasing.Priced).
	public partial class ProductMetadata
	{
		public string localizedPriceString { get; internal set; } = "";
		public string localizedTitle { get; internal set; } = "";
		public string localizedDescription { get; internal set; } = "";
		public string isoCurrencyCode { get; internal set; } = "";
		public decimal localizedPrice { get; internal set; }
	}

	public partial class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; } = new ProductMetadata();
		public bool availableToPurchase { get; internal set; } = true;
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition) { this.definition = definition; }
	}

	public partial class ProductCollection
	{
		private readonly List<Product> products;

		internal ProductCollection(List<Product> products) { this.products = products; }

		public Product WithID(string id) { return products.Find(p => p.definition.id == id); }
	}

	public partial class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public partial class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public partial class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static partial class UnityPurchasing
	{
		// Tests-only switch: when true a purchase is paid and handed to ProcessPurchase.
		internal static bool PurchasesSucceed;

		// Answers at once: OnInitialized with the products, or OnInitializeFailed when there are none.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store(listener, builder.products.ConvertAll(d => Priced(new Product(d))));
			listener.OnInitialized(store, store);
		}

		// The price the app store sells a product at: its real-money ("RM") price in the backend's catalog, in US cents.
		private static Product Priced(Product product)
		{
			var item = PlayFab.Internal.PlayFabServer.Catalog.Find(i => i.ItemId == product.definition.id);
			uint cents;
			if (item != null && item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue("RM", out cents))
			{
				product.metadata.localizedPrice = cents / 100m;
				product.metadata.isoCurrencyCode = "USD";
				product.metadata.localizedPriceString = "$" + product.metadata.localizedPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			}
			return product;
		}

		private class Store : IStoreController, IExtensionProvider
		{
			private readonly IStoreListener listener;
			private int transactions;

			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, List<Product> products)
			{
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			// Not paid: OnPurchaseFailed with PaymentDeclined; paid (the tests' switch): a receipt and ProcessPurchase.
			public void InitiatePurchase(Product product)
			{
				product.transactionID = "T" + (++transactions);
				if (!PurchasesSucceed)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				string payload = JsonConvert.SerializeObject(new Dictionary<string, string> {
					{ "json", JsonConvert.SerializeObject(new Dictionary<string, string> { { "productId", product.definition.id }, { "orderId", product.transactionID } }) },
					{ "signature", "" } });
				product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string> {
					{ "Store", "Host" }, { "TransactionID", product.transactionID }, { "Payload", payload } });
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			// The platform has no store extensions.
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		}
	}
}
