// Stand-in for the AssetBundle manager plug-in: a bundle is the Resources folder AssetBundles/<bundle name>; loads finish at once.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
	// Yieldable from a coroutine; done when created.
	public abstract partial class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }
		public virtual bool IsDone() { return true; }
	}

	// One asset of a bundle (null when the bundle has none of that name and type).
	public partial class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		private readonly UnityEngine.Object asset;

		public AssetBundleLoadAssetOperation(UnityEngine.Object asset) { this.asset = asset; }

		public T GetAsset<T>() where T : UnityEngine.Object { return asset as T; }
	}

	// The sub-assets of an asset: every asset of the type in the folder named after it (or the asset itself).
	public partial class AssetBundleLoadWithSubAssetsOperation : AssetBundleLoadOperation
	{
		private readonly UnityEngine.Object[] assets;

		public AssetBundleLoadWithSubAssetsOperation(UnityEngine.Object[] assets) { this.assets = assets; }

		public T[] GetAssets<T>() where T : UnityEngine.Object { return assets.OfType<T>().ToArray(); }
	}

	public static partial class AssetBundleManager
	{
		public const string ResourcesFolder = "AssetBundles/";

		// The bundles: every folder under Resources/AssetBundles that holds files ('/' separated names).
		public static string[] GetAllAssetBundles()
		{
			string root = Path.Combine(EngineHost.ResourcesRoot, ResourcesFolder);
			if (!Directory.Exists(root))
				return new string[0];
			return Directory.GetDirectories(root, "*", SearchOption.AllDirectories)
				.Where(d => Directory.GetFiles(d).Length > 0)
				.Select(d => Path.GetRelativePath(root, d).Replace('\\', '/')).ToArray();
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(Resources.Load(ResourcesFolder + assetBundleName + "/" + assetName, type));
		}

		public static AssetBundleLoadWithSubAssetsOperation LoadWithSubAssetsAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadWithSubAssetsOperation(Resources.LoadAll(ResourcesFolder + assetBundleName + "/" + assetName, type));
		}
	}
}
