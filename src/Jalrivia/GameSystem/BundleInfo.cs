/*
 * Describes an exchangeable bundle by product id and reward prefab name. CreateFromProduct finds
 * the prefab name in the catalog metadata for the product, and GetFullPrefabPath and DefaultPath
 * prefix prefab names with the shared rewards folder.
 */
using System.Diagnostics.CodeAnalysis;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
	public class BundleInfo : IExchangeable
	{
		/// <summary>
		/// Update the path according to the target specific directory path
		/// </summary>
		private static string BundlePrefabPath = @"Prefabs/Rewards/";

		public IExchangeable Origin { get; set; }

		public BundleInfo (string prefabName, string productId)
		{
			PrefabName = prefabName;
			ProductID = productId;
		}

		public string ProductID { get; private set; }
		private string PrefabName { get; set; }

		public string GetFullPrefabPath()
		{
			if(PrefabName != null)
			{
				return BundlePrefabPath + PrefabName;
			}
			return null;
		}

		public static BundleInfo CreateFromProduct(Bundle bundleProduct)
		{
			D.Log(bundleProduct.ProductId);
			var gameDataStore = GameDataStore.Instance;

			if(gameDataStore.CatalogMetaMap.ContainsKey(bundleProduct.ProductId))
			{
				CatalogMetadataDefinition catalogMetaData = GameDataStore.Instance.CatalogMetaMap[bundleProduct.ProductId];
				return new BundleInfo(catalogMetaData.PrefabName, bundleProduct.ProductId);
			}

			// An unknown product still yields an instance, with both fields null, so
			// GetFullPrefabPath returns null for it instead of a path.
			return new BundleInfo(null, null);
		}

		public static string DefaultPath()
		{
			// Indexing ConstantsStringMap expects the DEFAULT_CHEST_PREFAB_NAME entry to be
			// present.
			return BundlePrefabPath + GameDataStore.Instance.ConstantsStringMap["DEFAULT_CHEST_PREFAB_NAME"].Value;
		}
	}
}
