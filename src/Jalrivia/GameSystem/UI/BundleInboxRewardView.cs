/*
 * Reward entry for a bundle's currency or drop-table content, which the inbox view builds from a
 * path and amount rather than a Product. It adds nothing to the base behaviour.
 */
using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.TextAPI;
using Jalrivia.Shared.MVC.Controllers;
using UnityEngine;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class BundleInboxRewardView : BaseInboxReward {

		public override void Initialize(string path, uint amount, Action onReady)
		{
			base.Initialize(path, amount, onReady);
		}
	}
}
