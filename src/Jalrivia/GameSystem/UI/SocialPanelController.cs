/*
 * Controls the social panel, which switches between four sub-panels (inbox, friends, leaderboard
 * and account) through the panel filter on the same object. Awake must run before any other call,
 * because it caches the view, the view manager singleton and that filter. Activating the panel
 * shows the account info panel and subscribes to the back-press message, and deactivating
 * unsubscribes, so back presses reach this panel only while it is active. EnablePanel first makes
 * sure the chosen sub-panel exists and then changes the filter's state to its number.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.EventSystem;
using Facebook.Unity;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class SocialPanelController : Jalrivia.Shared.MVC.Controllers.BaseController 
	{
		private FriendsView					friendsView;

		private InboxView					inboxView;

		private LeaderboardController		leaderboard;

		private UserAccountPanelController	userAccount;

		public SocialPanelView View
		{
			get;
			private set;
		}
		public ViewManager ViewManager 
		{
			get;
			private set;
		}
		public AnimatablePanelFilter Choreographer { get; private set; }

		private void Awake()
		{
			View = GetComponent<SocialPanelView>();
			ViewManager = Singleton<ViewManager>.Instance;

			Choreographer = GetComponent< AnimatablePanelFilter >();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
		}

		public override void Activate( bool wasInActive )
		{
			base.Activate(wasInActive);

			ViewManager.ShowPanel( "pAccountInfo", false );
			Messenger.AddListener( "BackPressedMsg", OnBackPressed );
		}

		public override void Deactivate( bool wasActive )
		{
			base.Deactivate( wasActive );
			
			Messenger.RemoveListener( "BackPressedMsg", OnBackPressed );
		}

		public void OnBackPressed()
		{
			// A back press returns to the main menu, unless the reward info panel is visible, in
			// which case nothing happens.
			if (!Singleton<ViewManager>.Instance.IsPanelVisible("pRewardInfoPanel"))
			{
				Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);				
			}
		}

		public void InitializePanel( int index )
		{
			// The index matches the SocialPanels values. Each case creates its sub-panel only on
			// first use and passes that same number to CreatePanel. Any other index does nothing.
			switch( index )
			{
				case 0: 
				if( inboxView == null )
				{
					inboxView = Choreographer.CreatePanel<InboxView>( View.InboxViewPrefab, View.InboxViewAnchor, 0 );
					inboxView.Initialize();
				}
				break;

				case 1: 
				if( friendsView == null )
				{
					friendsView = Choreographer.CreatePanel<FriendsView>( View.FriendsViewPrefab, View.FriendsViewAnchor, 1 );
					friendsView.Initialize();
				}
				break;

				case 2: 
				if( leaderboard == null )
				{
					leaderboard = Choreographer.CreatePanel<LeaderboardController>( View.LeaderboardViewPrefab, View.LeaderboardViewAnchor, 2 );
					leaderboard.Initialize();
				}
				break;

				case 3: 
				if( userAccount == null )
				{
					userAccount = Choreographer.CreatePanel<UserAccountPanelController>( View.AccountViewPrefab, View.AccountViewAnchor, 3 );
					userAccount.Initialize();
				}
				break;
			}
		}

		public void EnablePanel( SocialPanels panel )
		{
			Debug.Log( "EnablePanel " + panel );
			// For example, Leaderboard casts to 2, so the leaderboard is created if needed and the
			// filter then changes to state 2.
			InitializePanel( (int)panel );
			Choreographer.ChangeState( (int)panel );
		}

		/// <summary>
		/// The values count up from Inbox = 0, so Friend is 1, Leaderboard is 2 and Account is 3,
		/// matching the cases in InitializePanel.
		/// </summary>
		public enum SocialPanels
		{
			Inbox = 0,
			Friend,
			Leaderboard,
			Account
		}
	}
}
