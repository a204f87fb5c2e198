/*
 * Reward entry for a fighter fragment. The fragment definition, keyed by product id, names the
 * fighter whose small portrait is shown with a count of one, set directly without the base
 * coroutine.
 */
using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.TextAPI;
using Jalrivia.Shared.MVC.Controllers;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class FragmentInboxRewardView : BaseInboxReward {
		private FragmentProduct fragmentProduct;
		
		public override void Initialize(Product product, Action onReady)
		{
			fragmentProduct = (FragmentProduct) product;
			// Two lookups are chained: the fragment map is keyed by ProductId, and the fighter map
			// by the fragment's converted FighterMetadataId. A missing key in either throws.
			FragmentDefinition fragment = GameDataStore.Instance.FragmentMap[fragmentProduct.ProductId];
			FighterDefinition fighter = GameDataStore.Instance.FighterMap[Convert.ToInt32(fragment.FighterMetadataId)];
			this.Amount = 1;
			AssetImage.sprite = FighterInfo.FighterSmallPortraits[fighter.SmallPortraitName];
			AmountText.text = string.Format("x{0}", Amount);
			onReady();
		}
	}
}
