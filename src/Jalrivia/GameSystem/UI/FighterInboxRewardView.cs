/*
 * Reward entry for a fighter product. It looks up the fighter by the product's metadata id and
 * shows its small portrait with a fixed count of one, setting both directly without the base
 * coroutine.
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
	public class FighterInboxRewardView : BaseInboxReward {

		private FighterProduct fighterProduct;
		public override void Initialize(Product product, Action onReady)
		{
			fighterProduct = (FighterProduct) product;
			// MetadataId is converted to an int key; a missing key, or an id Convert.ToInt32
			// cannot parse, throws.
			FighterDefinition fighter = GameDataStore.Instance.FighterMap[Convert.ToInt32(fighterProduct.MetadataId)];
			this.Amount = 1;
			AssetImage.sprite = FighterInfo.FighterSmallPortraits[fighter.SmallPortraitName];
			AmountText.text = string.Format("x{0}", Amount);
			onReady();
		}

	}
}
