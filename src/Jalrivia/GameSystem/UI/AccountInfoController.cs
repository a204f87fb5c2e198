/*
 * Drives the account info panel, keeping an AccountInfoModel and the sibling AccountInfoView in
 * step with the user account service and opening other panels from the top bar buttons. Awake
 * creates the model and finds the view, Initialize fills in the services, and Activate connects
 * observers once and refreshes the view on every activation. Level-up messages are listened to
 * only while the component is enabled, and the observer connections are removed on destroy.
 * Handlers that open a panel dismiss any open dialogs before showing it through ViewManager.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// This defines a controller for the Account Info Panel
	/// inheriting from BaseController
	/// </summary>
	public class AccountInfoController : BaseController
	{
		public AccountInfoView View { get; private set; }
		public AccountInfoModel Model { get; private set; }
		public ViewManager ViewManager { get; private set; }

		void Awake()
		{
			Model = new AccountInfoModel();
			View = GetComponent<AccountInfoView>();
			ViewManager = Singleton<ViewManager>.Instance;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			Messenger.AddListener<int>("PlayerLevelUpMsg", EXPUpdated);
		}
		protected override void OnDisable()
		{
			base.OnDisable();
			Messenger.RemoveListener<int>("PlayerLevelUpMsg", EXPUpdated);
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Model.AccountService.UserName.Disconnect(UserNameSet);
			Model.AccountService.Level.Disconnect(LevelSet);
			Model.AccountService.Wallet.Currencies.Disconnect(WalletUpdated);
		}

		#region BaseController/BaseMonoBehaviour Overrides
		public override void Initialize()
		{
			// Must run before Activate and OnDestroy, which both dereference the
			// Model.AccountService set here. The progress bar max starts at 100 until
			// UpdateEXPView replaces it.
			base.Initialize();
			View.Initialize(Model);
			Model.FightingService = FightingService.Instance;
			Model.AccountService = UserAccountService.Instance;
			Model.SettingsInitialized = false;
			View.UserLevelProgress.MaxValue = 100.0f;
			Model.PlayerInfo = Model.FightingService.PlayerInfo;
		}
		public override void Activate(bool wasInActive)
		{
			base.Activate(wasInActive);
			// Observers are connected only on the first activation, so reactivating adds no
			// duplicate handlers; OnDestroy disconnects them.
			if (!Model.ActivatedOnce)
			{
				Model.AccountService.UserName.Connect(UserNameSet, true);
				Model.AccountService.Level.Connect(LevelSet, true);
				Model.AccountService.Wallet.Currencies.Connect(WalletUpdated, false);
				Model.ActivatedOnce = true;
			}
			// The view is refreshed on every activation, which also picks up wallet and level
			// changes that WalletUpdated and EXPUpdated skipped while the panel was inactive.
			View.UpdateWalletView();
			View.UpdateEXPView();
			LevelSet(Model.AccountService.Level.Value);
			View.TopFighterImage.sprite = Model.PlayerInfo.GetChampion().GetSmallPortrait();
		}
		#endregion

		#region ButtonFunctions
		public void BackButtonPressed()
		{
			// prevents a double back while back messages are suppressed
			if (!Singleton<ViewManager>.Instance.SendMessageOnBackPressed)
			{
				return;
			}
			// dismiss an active dialog
			if (CloseActiveDialogs())
			{
				return;
			}
			// are there any back listeners
			if (Messenger.ListenerCount("BackPressedMsg") > 0)
			{
				// A press that closed a dialog never reaches these listeners, and the broadcast is
				// sent only when at least one is registered.
				Messenger.Broadcast("BackPressedMsg");
			}
		}
		public void StoreButtonPressed()
		{
			// dont reopen panel if already showing
			if (Singleton<ViewManager>.Instance.IsPanelVisible("pStorePanel"))
			{
				return;
			}
			// dismiss any active dialogs
			CloseActiveDialogs();
			// load the store panel
			Singleton<ViewManager>.Instance.ShowPanel("pStorePanel", true,
				(GameObject x) =>
				{
					// Runs once the store panel is loaded, switching it to the premium view with
					// the Gem category highlighted.
					StoreController storeController = x.GetComponent<StoreController>();
					storeController.DisplayPremium();
					storeController.View.ToggleHightlight(StoreView.ItemCategory.Gem);
					storeController.View.ToggleText(StoreView.ItemCategory.Gem);
				});
		}
		public void LoadAchievements()
		{
			// dont reopen panel if already showing
			if (!Singleton<ViewManager>.Instance.IsPanelVisible("pAchievementPanel"))
			{
				// dismiss any active dialogs
				CloseActiveDialogs();
				// load the achievements panel
				Singleton<ViewManager>.Instance.ShowPanel("pAchievementPanel", true, null);
			}
		}
		public void LoadSettings()
		{
			// dont reopen panel if already showing
			if (!Singleton<ViewManager>.Instance.IsPanelVisible("pSettingsPanel"))
			{
				// dismiss any active dialogs
				CloseActiveDialogs();
				// load the settings panel
				Singleton<ViewManager>.Instance.ShowPanel("pSettingsPanel", true, null);
			}
		}
		public void MainMenuStateChanged(bool inMainMenu)
		{
			// The back button is active exactly when the panel is not in the main menu, and the
			// view swaps back and home for achievements and social to match.
			Model.BackButtonActive = !inMainMenu;
			View.UpdateBackButton(inMainMenu);
		}
		/// <summary>
		/// Go to the home screen
		/// </summary>
		public void GoHome()
		{
			if (!Singleton<ViewManager>.Instance.IsPanelVisible("pMainMenu"))
			{
				// dismiss any active dialogs
				CloseActiveDialogs();
				// show the main menu panel
				Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true, null);
			}
		}
		#endregion

		#region Panel Helpers
		/// <summary>
		/// Dismisses active dialogs.
		/// </summary>
		/// <returns><c>true</c>, if active dialogs was closed, <c>false</c> otherwise.</returns>
		private bool CloseActiveDialogs(bool storeDialogs = true)
		{
			// Returns true if at least one non-null dialog was dismissed; an empty list or a list
			// of only null entries returns false. BackButtonPressed uses this result to treat the
			// press as handled.
			bool dismissed = false;
			List<Dialog> activeDialogs = Singleton<ViewManager>.Instance.GetActiveDialogs();
			if (activeDialogs.Count > 0)
			{
				for (int i = 0; i < activeDialogs.Count; i++)
				{
					if (activeDialogs[i] != null)
					{
						activeDialogs[i].Dismiss();
						dismissed = true;
					}
				}
			}
			return dismissed;
		}

		#endregion

		#region Misc
		private void LevelSet(int level)
		{
			View.UserLevelText.text = level.ToString();
		}
		private void WalletUpdated(Dictionary<string, uint> currencyData)
		{
			// Updates are ignored while the panel is inactive, and Activate redraws the wallet and
			// experience bar when it comes back.
			if (gameObject.activeInHierarchy)
			{
				View.UpdateWalletView();
				View.UpdateEXPView();
			}
		}
		private void EXPUpdated(int newLevel)
		{
			// The new level argument is not used; the bar is rebuilt from the account service
			// instead.
			if (gameObject.activeInHierarchy)
			{
				View.UpdateEXPView();
			}
		}
		private void UserNameSet(string name)
		{
			View.UserNameText.text = name;
		}

		private void EnableSocialPanel(SocialPanelController.SocialPanels panel)
		{
			// dismiss any active dialogs
			CloseActiveDialogs();

			// The sub panel is chosen once the social panel object is loaded, through the model's
			// lazily found SocialController.
			Singleton<ViewManager>.Instance.ShowPanel("pSocialPanel",
				true, panelObject =>
				{
					Model.SocialController.EnablePanel(panel);
				});
		}

		public void LeaderboardButtonPressed()
		{
			EnableSocialPanel(SocialPanelController.SocialPanels.Leaderboard);
		}

		public void SocialButtonPressed()
		{
			EnableSocialPanel(SocialPanelController.SocialPanels.Inbox);
		}

		public void UserAccountButtonPressed()
		{
			EnableSocialPanel(SocialPanelController.SocialPanels.Account);
		}

		public void LoadFriends()
		{
			EnableSocialPanel(SocialPanelController.SocialPanels.Friend);
		}
		#endregion
	}
}
