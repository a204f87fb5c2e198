/*
 * Controller for the boot screen. On Awake it fetches the BootView on the same object, resets its
 * progress bar to 0 % and deactivates the object. It then forwards step names and asset-bundle
 * progress counts to the view.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public sealed class BootController : BaseController
	{
		public BootView View { get; private set; }

		void Awake ()
		{
			View = GetComponent<BootView> ();
			Initialize();
			gameObject.SetActiveSafe(false);
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy ();
		}
		
		public override void Initialize()
		{
			base.Initialize();
			View.Initialize();
		}
		
		// ローディングステップ名のUIを更新.
		public void SetStepName(string stepName)
		{
			View.SetLoadingStepNameText(stepName);
		}
		
		// アセットバンドル構造ダウンロード完了 コールバック.
		public void AssetBundleLoadingCallback(string bundleName, int numLoaded, int numRequested)
		{
			// View is only set in Awake, so progress reported before then is dropped.
			if(View == null) return;
			
			// プログレスバーの値を更新.
			int total_value = numRequested;
			int remain_value = numLoaded;
			View.ProgressBarUpdate(total_value, remain_value);
		}
		
		// アセットバンドル 実体ファイルダウンロード完了 コールバック.
		public void AssetBundleLoadCompleteCallback(string bundleName, int numLoaded, int numRequested)
		{
		
		}
	}
}
