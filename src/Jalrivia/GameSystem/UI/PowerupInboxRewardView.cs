/*
 * Reward entry for a power-up. The consumable definition, keyed by the product's metadata id
 * converted to int, supplies the image name, and the base class loads that image with a count of
 * one.
 */
using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.TextAPI;
using Jalrivia.Shared.MVC.Controllers;
using ZalviDor.Common;
using UnityEngine;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class PowerupInboxRewardView : BaseInboxReward {

		private PowerupProduct powerupProduct;
		public override void Initialize(Product product, Action onReady)
		{
			powerupProduct = (PowerupProduct) product;
			ConsumableDefinition powerup = GameDataStore.Instance.ConsumableMap[Convert.ToInt32(powerupProduct.MetadataId)];
			AssetPath = powerup.ImageName;
			Amount = 1;
			// AssetPath and Amount are set before calling base, because its coroutine reads them.
			base.Initialize(powerupProduct, onReady);
		}
	}
}
