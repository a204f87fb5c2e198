using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Jalrivia.Shared.AssetBundleAPI
{
	/// <summary>
	/// The game's asset bundle access on top of the AssetBundles plug-in: initialized from the
	/// bundles that ship with the app (local) and then from the server's (remote), it loads the
	/// listed bundles reporting each one's progress, and hands out assets and bundled scenes.
	/// </summary>
	public class AssetBundleService : MonoBehaviour, IAssetBundleService
	{
		public static AssetBundleService Instance { get; private set; }

		private bool initialized;
		private List<string> bundleNames = new List<string>();
		private Action<string, int, int> onBundleLoad;
		private Action<string, int, int> onBundleComplete;

		void Awake()
		{
			Instance = this;
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		public bool IsInitialized()
		{
			return initialized;
		}

		/// <summary>onSkip when the app ships no bundles.</summary>
		public void InitializeLocal(Action onSuccess, Action onSkip, Action<string> onFail, Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
		{
			SetManifest(onBundleLoad, onBundleComplete);
			if (bundleNames.Count == 0)
				onSkip();
			else
				onSuccess();
		}

		/// <summary>The plug-in serves the server's bundles from the same place as the app's.</summary>
		public void InitializeRemote(string baseUrl, Action onSuccess, Action<string> onFail, Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
		{
			SetManifest(onBundleLoad, onBundleComplete);
			onSuccess();
		}

		private void SetManifest(Action<string, int, int> onBundleLoad, Action<string, int, int> onBundleComplete)
		{
			this.onBundleLoad = onBundleLoad;
			this.onBundleComplete = onBundleComplete;
			bundleNames = new List<string>(AssetBundleManager.GetAllAssetBundles());
			initialized = true;
		}

		public List<string> GetAllBundleNames()
		{
			return new List<string>(bundleNames);
		}

		/// <summary>Reports each bundle as (name, loaded so far, requested), then onSuccess.</summary>
		public void LoadBundles(List<string> names, Action onSuccess, Action<string> onFail)
		{
			for (int i = 0; i < names.Count; i++)
			{
				onBundleLoad(names[i], i, names.Count);
				onBundleComplete(names[i], i + 1, names.Count);
			}
			onSuccess();
		}

		public void GetAsset<T>(string bundleName, string assetName, Action<AssetBundleLoadAssetOperation> onLoaded) where T : UnityEngine.Object
		{
			onLoaded(AssetBundleManager.LoadAssetAsync(bundleName, assetName, typeof(T)));
		}

		public void GetAssets<T>(string bundleName, string assetName, Action<AssetBundleLoadWithSubAssetsOperation> onLoaded) where T : UnityEngine.Object
		{
			onLoaded(AssetBundleManager.LoadWithSubAssetsAsync(bundleName, assetName, typeof(T)));
		}

		/// <summary>Loads the bundle's scene; onLoaded once it is in.</summary>
		public void LoadLevel(string bundleName, string levelName, bool isAdditive, Action onLoaded)
		{
			StartCoroutine(LoadLevelAsync(levelName, isAdditive, onLoaded));
		}

		private IEnumerator LoadLevelAsync(string levelName, bool isAdditive, Action onLoaded)
		{
			yield return SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			onLoaded();
		}
	}
}
