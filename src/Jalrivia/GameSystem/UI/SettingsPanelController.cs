/*
 * Runs the settings panel. On activation it shows the account info panel, opens the settings
 * subview, initializes both subviews, and binds the debug, achievements and back buttons. The
 * debug button switches to the debug subview only in debug builds, and the achievements button
 * signs the player in first when needed. A BackPressedMsg message, subscribed while enabled,
 * returns to the main menu panel.
 */
using ZalviDor.Common;

using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.MVC.Views;

using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Extensions;

using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class SettingsPanelController : BaseController 
	{
		public SettingsPanelView View { get; private set; }
		public ViewManager ViewManager { get; private set; }

		private void Awake()
		{
			View		= GetComponent<SettingsPanelView>();
			ViewManager = Singleton<ViewManager>.Instance;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Messenger.AddListener("BackPressedMsg", OnBackPressed);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			View.SettingsSubView.DebugInfoButton.onClick.RemoveListener(ShowDebugInfo);
			View.DebugSubView.BackButton.onClick.RemoveListener(ShowSettings);
			View.SettingsSubView.AchievementsButton.onClick.RemoveListener(OnAchievementPressed);
			Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
		}

		public override void Activate(bool wasInActive)
		{
			base.Activate(wasInActive);

			ViewManager.ShowPanel("pAccountInfo");

			// ShowSettings runs on each activation, so the panel always opens on the settings
			// subview even if it was left on the debug one.
			ShowSettings();

			View.SettingsSubView.InitializeSettings();

			// Listeners bound here on each activation are removed again in OnDisable, and the
			// debug and back listeners are also removed in OnBackPressed.
			View.SettingsSubView.DebugInfoButton.onClick.AddListener(ShowDebugInfo);
			View.SettingsSubView.AchievementsButton.onClick.AddListener(OnAchievementPressed);
			View.DebugSubView.BackButton.onClick.AddListener(ShowSettings);

			View.DebugSubView.InitializeDebugInfo();
		}

		private void ShowDebugInfo() 
		{
			if(Debug.isDebugBuild) 
			{
				View.SettingsSubView.gameObject.SetActiveSafe(false);
				View.DebugSubView.gameObject.SetActiveSafe(true);
			}
		}

		private void ShowSettings() 
		{
			View.SettingsSubView.gameObject.SetActiveSafe(true);
			View.DebugSubView.gameObject.SetActiveSafe(false);
		}

		private void OnAchievementPressed()
		{
			if(FirstPartyService.Instance.IsPlayerAunthenticated)
			{
				FirstPartyService.Instance.DisplayAchievementsUI();
			}
			else
			{
				// On successful sign-in the achievements UI opens, and on failure a dialog
				// explains it.
				FirstPartyService.Instance.SignIn(() =>
				{
					FirstPartyService.Instance.DisplayAchievementsUI();
				}, () =>
				{
					DialogModel.ShowGenericOkDialog("Google Play Error", "We could not sign you in to Google Play. Try signing in from your device settings.", "OK");
				});
			}
		}

		public void OnBackPressed() 
		{
			ViewManager.ShowPanel("pMainMenu", true);
			View.SettingsSubView.DebugInfoButton.onClick.RemoveListener(ShowDebugInfo);
			View.DebugSubView.BackButton.onClick.RemoveListener(ShowSettings);
		}
	}
}
