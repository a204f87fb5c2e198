/*
 * Reward entry for a currency product: it copies the code and quantity from the CurrencyBundle,
 * and the base class shows them.
 */
using System;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.TextAPI;
using Jalrivia.Shared.MVC.Controllers;
using UnityEngine;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class CurrencyInboxRewardView : BaseInboxReward {
		private CurrencyBundle currencyProduct;
		public override void Initialize(Product product, Action onReady)
		{
			// The direct cast throws if the product is any other type; the upper-cased currency
			// code becomes the image key.
			currencyProduct = (CurrencyBundle)product;
			AssetPath = currencyProduct.CurrencyCode.ToUpper();
			Amount = currencyProduct.Quantity;
			base.Initialize(currencyProduct, onReady);
		}
	}
}
