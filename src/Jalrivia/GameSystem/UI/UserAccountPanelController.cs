/*
 * Drives the account panel: it shows the player's name, champion portrait, level, XP progress and
 * Facebook link state, and passes name edits and Facebook linking to services. Awake builds the
 * model and caches the view, and Initialize must follow it. Initialize fills the model with the
 * service singletons and the player info, registers the name-input and button listeners, and
 * subscribes to name, wallet and level changes once per model. OnDestroy removes those
 * subscriptions and listeners through the account service that Initialize stored. Each time the
 * filter selects this panel, the portrait and the Facebook button are redrawn.
 */
using UnityEngine; 
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.EventSystem;
using Facebook.Unity;
using Jalrivia.Shared;
using Jalrivia.Shared.GameAPIService.SocialAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class UserAccountPanelController : BaseController, IAnimatablePanelFilterItem
	{
		public UserAccountPanelView View
		{
			get;
			private set;
		}
		public Model.UserAccountPanelModel Model 
		{
			get;
			private set;
		}
		public ViewManager ViewManager 
		{
			get;
			private set;
		}

		private void Awake() 
		{
			Model = new Model.UserAccountPanelModel();
			View = GetComponent<UserAccountPanelView>();
			ViewManager = Singleton<ViewManager>.Instance;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Model.AccountService.UserName.Disconnect( UserNameSet );
			Model.AccountService.Wallet.Currencies.Disconnect( WalletUpdated );
			Model.AccountService.Level.Disconnect( LevelUpdated );

			View.UserNameText.onEndEdit.RemoveListener( AccountNameChanged );
			View.FBButton.onClick.RemoveListener( OnConnectToFacebook );
		}

		public override void Initialize() 
		{			
			// The view gets the model before its services are filled in; the shown view only keeps
			// and logs it.
			View.Initialize( Model );

			Model.FightingService = Services.FightingService.Instance;
			Model.AccountService = Services.UserAccountService.Instance;
			Model.SettingsInitialized = false;
			// This range of 100 holds only until WalletUpdated sets the range to the XP span of
			// the current level.
			View.UserLevelProgress.MaxValue = 100;
			View.UserNameText.onEndEdit.AddListener( AccountNameChanged );
			View.FBButton.onClick.AddListener( OnConnectToFacebook );

			Model.PlayerInfo = Model.FightingService.PlayerInfo;

			RefreshInfo();

			// ActivatedOnce stays true on this model, so a repeated Initialize does not connect
			// the same handlers a second time.
			if( Model.ActivatedOnce == false )
			{
				Model.AccountService.UserName.Connect( UserNameSet, true );
				Model.AccountService.Wallet.Currencies.Connect( WalletUpdated, true );
				Model.AccountService.Level.Connect( LevelUpdated );

				Model.ActivatedOnce = true;
			}

			// The Facebook methods and FacebookButtonStatus use this player, and Activated calls
			// FacebookButtonStatus, so Initialize has to run before the panel is first selected.
			playfabPlayer = ServiceLocator.Get<IPlayer>();
		}

		public override void Activate( bool wasInActive )
		{
			base.Activate( wasInActive );
		}

		public void AccountNameChanged( string newName )
		{
			// A success adopts the name the backend returns, and a failure shows a dialog and
			// restores the name stored in the service.
			Jalrivia.GameSystem.Services.UserAccountService.Instance.AccountNameChanged( newName, AccountNameChangedOnSuccess, AccountNameChangedOnFail );
		}

		public void RefreshInfo()
		{
			View.TopFighter.sprite = Model.PlayerInfo.GetChampion().GetSmallPortrait();
		}

		public void BackButtonPressed()
		{
			// While a listener is registered, for example an active social panel, the back press
			// goes to it as a message; otherwise the main menu is shown directly.
			if (Jalrivia.Shared.EventSystem.Messenger.ListenerCount("BackPressedMsg") > 0)
			{
				Jalrivia.Shared.EventSystem.Messenger.Broadcast("BackPressedMsg");
			}
			else
			{
				Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
			}
		}

		public void MainMenuStateChanged( bool inMainMenu )
		{
			Model.BackButtonActive = !inMainMenu;
		}

		public void GoHome()
		{
			Singleton<ViewManager>.Instance.ShowPanel( "pMainMenu", true );
		}

		private void WalletUpdated( System.Collections.Generic.Dictionary<string, uint> currencyData)
		{
			PlayerInfo playerInfo = Model.PlayerInfo as PlayerInfo;

			// The currencyData argument is not read; every figure comes from the account service's
			// wallet, which is why LevelUpdated can pass null.
			View.UserLevelProgress.Value = Model.AccountService.Wallet.XP;

			int levelCount	= 0;
			int levelMax	= 0;
			int levelMin	= 0;

			// GetXPBounds fills the three locals by ref; levelCount is not read afterwards.
			Model.AccountService.GetXPBounds( ref levelMin, ref levelMax, ref levelCount );
			float oldMax		= ( levelMax - levelMin );
			float oldinitialVal	= View.UserLevelProgress.Value;
			// The bar spans only the current level. For example, with levelMin 100, levelMax 300
			// and XP 250, MaxValue becomes 200 and the bar moves to 150. Before that it jumps,
			// with JumpToValue on, to the value read back after it was set to the raw XP.
			float newInitialVal	= ( Services.UserAccountService.Instance.Wallet.XP ) - levelMin;

			View.UserLevelProgress.MaxValue			= oldMax;
			View.UserLevelProgress.JumpToValue		= true; 
			View.UserLevelProgress.Value			= oldinitialVal;
			View.UserLevelProgress.JumpToValue		= false;
			View.UserLevelProgress.Value			= newInitialVal;

			View.AccountLevelText.text	= string.Format( "LvL: {0}", Model.AccountService.Level.Value.ToString() );
			View.UserXP.text			= string.Format( "{0}XP", Model.AccountService.Wallet.XP.ToString() );
			// The text shows the raw XP total and levelMax as the XP needed for the next level,
			// not the span within the level.
			View.UserNextXP.text		= string.Format( "Next LvL: {0}", levelMax.ToString() );
		}

		// The wallet announces new XP before the account computes its level, so a new level shows again.
		private void LevelUpdated( int level )
		{
			WalletUpdated( null );
		}

		private void UserNameSet( string name )
		{
			View.UserNameText.text = name;
		}

		private void AccountNameChangedOnSuccess( string backendName )
		{
			// The name the backend returns is stored in the service and then shown, so it can
			// differ from what was typed.
			Services.UserAccountService.Instance.UserName.Value = backendName;
			View.UserNameText.text = backendName;
		}

		private void AccountNameChangedOnFail( string error )
		{
			DialogModel.ShowGenericOkDialog("INVALID NAME", "Your name must contain 3-25 characters!", "CLOSE", null);
			// The input reverts to the name stored in the service, so a rejected edit does not
			// stay on screen.
			View.UserNameText.text = Services.UserAccountService.Instance.UserName.Value;
		}

		private static System.Func<GameApiError, System.Action, bool> eer;

		private IPlayer playfabPlayer;

		#region Facebook Methods

		public void OnConnectToFacebook()
		{
			// A successful Facebook login reads the current access token and links it to the
			// player. The link's error callback shows the cloud-save restart dialog, and its retry
			// callback shows a try-again dialog and returns true. A failed login goes to
			// OnLinkFBFailed.
			FacebookService.Instance.FacebookAuth( ()=>
				{
					var accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
					playfabPlayer.LinkFacebook( accessToken, () =>
					{
						OnLinkFBSuccess();
					},
					( GameApiError error ) => 
					{
						AnotherAccountLinked( error.ErrorMessage );
					},
					( GameApiError error, System.Action retryCallback ) =>
					{
						DialogModel.ShowTryAgainDialog( error.ErrorMessage, retryCallback );
						return true;
					}, false ); 
				}, OnLinkFBFailed );
		}

		private void OnLinkFBSuccess()
		{
			Analytics.ClydeEventBuilder.SocialSendEventCLYDE( (int)(ESocialModes.DEFAULT), false, "fb_login", 
				string.Empty, "FriendsView", "pSocialPanel" );
			
			DialogModel.ShowGenericOkDialog("Success", "Your account is now linked to Facebook", "OK",null);
			// The button is refreshed after both success and failure, so it reflects the player's
			// current link state.
			FacebookButtonStatus();
		}

		private void OnLinkFBFailed( string error )
		{
			DialogModel.ShowTryAgainLaterDialog( error );
			
			FacebookButtonStatus();
		}

		private void AnotherAccountLinked(string error)
		{
			DialogModel.ShowCloudSaveRestart();
		}

		private void FacebookButtonStatus()
		{
			// A linked account disables the button, greys it and labels it "Connected"; otherwise
			// the button is enabled, white and labelled "Connect".
			bool isLinked = playfabPlayer.FacebookLinked;

			View.FBButton.enabled = !isLinked;
			View.FBButton.image.color =  isLinked ? Color.grey : Color.white;
			
			Text fbButtonText = View.FBButton.GetComponentInChildren< Text >();
			fbButtonText.text = !isLinked ? "Connect" : "Connected";
		}

		#endregion
		#region IAnimatablePanelFilterItem

		public int FilterType { get; set; }

		public AnimatablePanel AnimatablePanel { get; set; }

		public void InitializeItem()
		{
		}

		public void Activated()
		{
			RefreshInfo();

			FacebookButtonStatus();
		}

		public void Deactivated()
		{
		}

		public void Animate( int state ) 
		{
			// The same selection test as the other filter items: the panel is selected when the
			// state equals FilterType, and the negation is passed to AnimatablePanel.Animate.
			bool animationDone = ( state == FilterType );
			if( animationDone )
			{
				Activated();
			}
			else
			{
				Deactivated();
			}

			AnimatablePanel.Animate( !animationDone );
		}

		#endregion
	}
}
