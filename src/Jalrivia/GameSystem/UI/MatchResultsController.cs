/*
 * Drives the match results screen from three broadcast messages: battle results, match rewards and
 * level-up. Each handler caches its data and then tries to move the display forward. Reward and
 * experience display waits until both the reward data has arrived and the panel choreographer has
 * finished. The level-up dialog waits for the level-up message, the experience bar fill and the
 * screen being shown, so the messages can arrive in any order. Activate resets the view and hooks
 * its callbacks, Deactivate drops the cached results, and NextScreen plays the exit and returns to
 * the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZalviDor.Common;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;

namespace Jalrivia.GameSystem.UI
{
	public class MatchResultsController : BaseController
	{
		public MatchResultsController()
		{
		}

		public MatchResultsView View { get; private set; }

		public Jalrivia.GameSystem.Model.MatchResultsModel Model { get; private set; }

		public ViewManager ViewManager { get; private set; }

		/// <summary>
		/// Looks up the controller on the "pMap" panel on first use and caches it, so NextScreen
		/// can set the map mode once that panel is shown.
		/// </summary>
		private MapController MapController
		{
			get
			{
				if (mapController == null)
				{
					mapController = Singleton<ViewManager>.Instance.GetPanel("pMap").GetComponent<MapController>();
				}
				return this.mapController;
			}
			set
			{
				this.mapController = value;
			}
		}

		#region life_cycle
		private void Awake()
		{
			Model = new Jalrivia.GameSystem.Model.MatchResultsModel();
			View = GetComponent<MatchResultsView>();

			ViewManager = Singleton<ViewManager>.Instance;

			// The listeners are added in Awake rather than Activate, so results and rewards
			// published before the panel is shown are still cached; OnDestroy removes the same
			// three listeners.
			Messenger.AddListener<RewardInfo, int, Dictionary<string, int>, int>("MatchRewardsPublishedMsg", CacheMatchRewards);
			Messenger.AddListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", CacheBattleResults);
			Messenger.AddListener<int>("PlayerLevelUpMsg", CacheLevelUp);
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener<RewardInfo, int, Dictionary<string, int>, int>("MatchRewardsPublishedMsg", CacheMatchRewards);
			Messenger.RemoveListener<BattleContext, BattleResults>("MatchResultsPublishedMsg", CacheBattleResults);
			Messenger.RemoveListener<int>("PlayerLevelUpMsg", CacheLevelUp);
		}
		#endregion
		#region Init
		public override void Initialize()
		{
			base.Initialize();
			View.Initialize(Model);
		}
		#endregion

		#region game logic
		public override void Activate(bool wasInActive)
		{
			base.Activate(wasInActive);
			Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);

			// Start Locked
			View.SetRewardLoadingProcess(true);
			View.SetExpLoadingProcess(true);

			View.Choreographer.Animate(false);
			// Both callbacks feed the gates in DisplayResultFinal and DisplayLevelUp; NextScreen
			// clears the fill callback again.
			View.Choreographer.OnAllComplete = SetChoreographerCompleted;
			View.ExpProgressBar.FillCompleted = CacheExpBarFilled;

			View.LeaderboardObject.SetActiveSafe(false);

			View.SetProtrait(FightingService.Instance.PlayerInfo.GetChampion().GetSmallPortrait());

			// DisplayLevelUp checks this flag, so a level-up that arrives while the screen is
			// hidden stays cached until the bar fills on a later showing.
			isResultScreenDisplayed = true;

			ViewManager.ShowPanel ("pAccountInfo");

			// With no results cached yet, the view shows a blank result; CacheBattleResults fills
			// it in when the message arrives.
			if (cacheBattleResults == null)
			{
				View.SetResult (null);
			}
			// A missing result counts as a loss for the sound, so "compl_loss" plays in that case
			// too.
			if (cacheBattleResults != null && cacheBattleResults.TypeOfResult == BattleResults.ResultType.Win) {
				AudioService.Instance.PlaySystemSE ("compl_win");
			} else {
				AudioService.Instance.PlaySystemSE ("compl_loss");
			}
			// The back listener is only live while the panel is active; Deactivate removes it.
			Messenger.AddListener("BackPressedMsg", OnBackPressed);
		}
		public override void Deactivate(bool wasActive)
		{
			base.Deactivate(wasActive);
			
			isResultScreenDisplayed = false;
			// Clearing the cached results here means the next Activate starts blank unless new
			// results were published in between.
			cacheBattleContext = null;
			cacheBattleResults = null;
			Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
		}
		public void NextScreen()
		{
			// Stops the running bar tween and detaches its fill callback so that no level-up
			// dialog fires during the exit.
			LeanTween.cancel(View.ExpProgressBar.Foreground.gameObject);
			View.ExpProgressBar.FillCompleted = null;
			View.ClearRewardList();
			View.Choreographer.Animate(true);
			// A tween from 0 to 1 serves only as a timer of ExitDuration seconds; when it
			// finishes, the map is shown with its mode set from the stored battle context's
			// origin.
			LeanTween.value(gameObject, 0.0f, 1.0f, View.ExitDuration).setOnComplete(() =>
			{
				ViewManager.ShowPanel("pMap", true, mapPanel=>{
					MapController.Model.Mode = (BattleContext.FightOrigin)Model.Context.Origin;
				});
			});
		}
		/// <summary>
		/// Opens the social panel and switches it to its leaderboard tab.
		/// </summary>
		public void OnLeaderboardButtonPressed()
		{
			ViewManager.ShowPanel("pSocialPanel");
			var socialPanelController = Singleton<ControllerManager>.Instance.FindControllerOfType<SocialPanelController>();
			socialPanelController.EnablePanel(SocialPanelController.SocialPanels.Leaderboard);
		}

		/// <summary>
		/// Stores the reward data, shows or hides the leaderboard by fight origin, marks the data
		/// ready and tries the final display.
		/// </summary>
		private void CacheMatchRewards(RewardInfo rewardInfo, int mode, Dictionary<string, int> currencyGrant, int currentExp)
		{
			fightRewardInfo = rewardInfo;
			cacheMode = mode;
			cacheCurrencyGrant = currencyGrant;
			cacheCurrentExp = currentExp;

			ResultModeOriginPublished(cacheMode);

			isDataReady = true;

			DisplayResultFinal();
		}
		/// <summary>
		/// Caches the context and results for Activate's sound choice and pushes them to the model
		/// and view at once.
		/// </summary>
		private void CacheBattleResults(BattleContext context, BattleResults results)
		{
			cacheBattleContext = context;
			cacheBattleResults = results;
			ResultsPublished(cacheBattleContext, cacheBattleResults);
		}
		/// <summary>
		/// Records the level-up; the dialog itself waits until DisplayLevelUp's conditions hold.
		/// </summary>
		private void CacheLevelUp(int newLevel)
		{
			cacheNewLevel = newLevel;
			cacheIsLevelUp = true;
			DisplayLevelUp();
		}
		private void CacheExpBarFilled()
		{
			cacheExpBarFilled = true;
			DisplayLevelUp();
		}
		private void SetChoreographerCompleted()
		{
			isChoreographerCompleted = true;
			DisplayResultFinal();
		}

		/// <summary>
		/// Runs only when both the reward data and the choreographer completion have arrived;
		/// whichever comes second triggers it. Clearing both flags makes it run once per pair. The
		/// cached level-up flag is passed along, so a level-up message that came before the rewards
		/// makes the bar use the previous level's bounds.
		/// </summary>
		private void DisplayResultFinal()
		{
			if (isDataReady && isChoreographerCompleted)
			{
				ResultExpEarnedPublished(cacheCurrencyGrant, cacheCurrentExp, cacheIsLevelUp);

				isChoreographerCompleted = false;
				isDataReady = false;

				View.SetRewardLoadingProcess(false);

				ResultRewards(fightRewardInfo, cacheCurrencyGrant);
			}
		}
		private void DisplayLevelUp()
		{
			// level up bool should only be set to true when fillcompleted has already been called
			if (cacheIsLevelUp && cacheExpBarFilled && isResultScreenDisplayed)
			{
				// Resets both flags so that one level-up shows the dialog and plays the sound only
				// once.
				cacheIsLevelUp = false;
				cacheExpBarFilled = false;
				ResultLevelUp(cacheNewLevel);

				AudioService.Instance.PlaySystemSE("level_up");
			}
		}
		private void ResultLevelUp(int newLevel)
		{
			View.EnableLevelUpPanel(newLevel);
			View.SetLevelUp(newLevel);
		}
		/// <summary>
		/// Unhides the experience area before starting the bar animation.
		/// </summary>
		private void ResultExpEarnedPublished(Dictionary<string, int> currencyGrant, int currentExp, bool isLevelUp)
		{
			View.SetExpLoadingProcess(false);
			View.DisplayXPEarned(currencyGrant, currentExp, isLevelUp);
		}
		private void ResultModeOriginPublished(int mode)
		{
			// The mode integer from the rewards message is read as a fight origin; only
			// DojoChallenge shows the leaderboard and requests its data.
			var origin = (BattleContext.FightOrigin)mode;

			if(origin == BattleContext.FightOrigin.DojoChallenge)
			{
				View.LeaderboardObject.SetActiveSafe(true);
				GetLeaderboardData();
			}
			else
			{
				View.LeaderboardObject.SetActiveSafe(false);
			}
		}
		/// <summary>
		/// Rewards from any origin other than a match result are ignored. Only the currency grant
		/// is shown in the grid, replacing whatever it held.
		/// </summary>
		private void ResultRewards(RewardInfo rewardInfo, Dictionary<string, int> currencyGrant)
		{
			if(rewardInfo.Origin != RewardInfo.RewardOrigin.MatchResult)
				return;

			// Store Model Data
			Model.Reward = rewardInfo;

			View.ClearRewardList();
			View.SetCurrencyReward(currencyGrant);
		}
		private void ResultsPublished(BattleContext context, BattleResults results)
		{
			// Store Model Data
			Model.Results = results;
			Model.Context = context;

			View.SetResult(Model.Results);

			// Show the match results screen
			if (results.WasForced)
			{
				ViewManager.ShowPanel("pMatchResults");
			}
		}
		#endregion

		/// <summary>
		/// Requests one leaderboard entry starting at position 0 for the "DojoAttackingVictories"
		/// statistic. Nothing is requested when no service is registered.
		/// </summary>
		private void GetLeaderboardData()
		{
			var serviceLocator = ServiceLocator.Get<BeService>();

			if(serviceLocator != null)
			{
				var arguments = new Dictionary<string, object>();
				arguments["statistic_name"] = "DojoAttackingVictories";
				arguments["max_results_count"] = 1;
				arguments["start_position"] = 0;

				serviceLocator.TypedRequest<LeaderboardResponse>(
				 BeMethod.POST, "/client/leaderboards/around", null, arguments,
				 result =>
				 {
					D.Log(String.Format ("Retrieve Leaderboard Success! {0}", result.ResponseCode));
					// An empty or missing leaderboard list throws here; the exception is logged
					// and the leaderboard text is left unchanged.
					try
					{
						View.SetLeaderboard(result.Content.Response.LeaderboardValue[0]);
					}
					catch(Exception e)
					{
						D.Log(e.Message);
					}
				},
				errResp =>
				{
					D.Log(String.Format ("Server Responded, But Leaderboard Not Found"));
				},
				s=>
				{
					DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", s);
					return true;
				}, true);
			}
		}

		#region Callbacks
		private void OnRewardParticleFinished()
		{
			ResultRewards(fightRewardInfo, cacheCurrencyGrant);
		}
		private void OnBackPressed()
		{
			// The view first tries to use the back press to close an open level-up dialog; only
			// otherwise does back go to the main menu.
			if(View.DoesConsumeBackBtn())
			{}
			else
				ViewManager.ShowPanel("pMainMenu");
		}
		#endregion
		
		private MapController mapController;
		
		private int cacheCurrentExp;
		private int cacheMode;
		/// <summary>
		/// Starts as an empty dictionary, so the currency grant is never null before the first
		/// rewards message.
		/// </summary>
		private Dictionary<string, int> cacheCurrencyGrant = new Dictionary<string, int>();
		private RewardInfo fightRewardInfo;
		private BattleContext cacheBattleContext;
		private BattleResults cacheBattleResults;
		private int cacheNewLevel;
		
		private bool cacheIsLevelUp;
		private bool cacheExpBarFilled;
		private bool isChoreographerCompleted;
		private bool isDataReady;

		private bool isResultScreenDisplayed;
	}
}
