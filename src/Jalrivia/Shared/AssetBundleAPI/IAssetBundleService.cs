using System;
using AssetBundles;

namespace Jalrivia.Shared.AssetBundleAPI
{
	/// <summary>
	/// Loads assets out of asset bundles; the callback gets the finished load operation.
	/// </summary>
	public interface IAssetBundleService
	{
		void GetAsset<T>(string bundleName, string assetName, Action<AssetBundleLoadAssetOperation> onLoaded) where T : UnityEngine.Object;

		void GetAssets<T>(string bundleName, string assetName, Action<AssetBundleLoadWithSubAssetsOperation> onLoaded) where T : UnityEngine.Object;
	}
}
