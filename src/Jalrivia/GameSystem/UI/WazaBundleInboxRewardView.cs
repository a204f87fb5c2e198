/*
 * Reward entry for a waza bundle: it sets a count of one and reports ready at once, leaving the
 * image and the label untouched.
 */
using System;
using Jalrivia.Common;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.TextAPI;
using Jalrivia.Shared.MVC.Controllers;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class WazaBundleInboxRewardView : BaseInboxReward {
		public override void Initialize(Product product, Action onReady)
		{
			this.Amount = 1;
			onReady();
		}
	}
}
