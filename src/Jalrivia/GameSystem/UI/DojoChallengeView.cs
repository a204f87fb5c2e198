/*
 * Drives the dojo challenge screen as a small state machine over team selection, attacker and
 * defender selection, opponent search, fighter selection and the completion screen. Awake wires
 * the child views' callbacks and registers an animation choreographer per state. Activated picks
 * the starting state from the dojo service's data model, and SetViewState switches which child
 * objects are visible, records the state, animates each registered panel and reports through
 * SubScreenActivated. Battle results and reward info arrive through property setters that forward
 * non-null values to child views.
 */
using ZalviDor.ServiceManager.ApiInterface;
using ZalviDor.ServiceManager.ApiProxy;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using System;
using System.Collections.Generic;
using ZalviDor.Common;
using ZalviDor.ServiceManager.SmartServer.DataAccess;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Model;

namespace Jalrivia.GameSystem.UI
{
	public class DojoChallengeView : Jalrivia.Shared.Base.BaseMonoBehaviour, IMapViewFilter
	{
		#region Fields
		public MapRewardView ChallengeCompleteView;
		public DojoChallengeTeamView TeamView;
		public DojoChallengeSelectOpponentView OpponentView;
		public ObjectiveCompleteView ObjectiveComplete;

		BattleResults battleResults;
		RewardInfo rewardInfo;
		#endregion

		#region Properties
		/// <summary>
		/// Current state; SetViewState is the only method here that changes it, and
		/// ProcessBackPressed reads it to decide where back goes.
		/// </summary>
		public DojoChallengeView.eViewState ViewState;

		public BattleResults BattleResults
		{
			get { return battleResults; }
			set
			{
				battleResults = value;
				// Setting null stores the value without touching child views, so resetting it, as
				// OnClaimRewardPressed does, leaves them as they are.
				if (battleResults != null)
					OnResultsSet();
			}
		}

		public RewardInfo RewardInfo
		{
			get { return rewardInfo; }
			set
			{
				rewardInfo = value;
				// As with BattleResults, only non-null values reach the completion view.
				if (rewardInfo != null)
					OnRewardSet();
			}
		}

		/// <summary>
		/// Invoked with true at the end of every SetViewState call, so it must be assigned before
		/// any state change or the invocation throws a NullReferenceException.
		/// </summary>
		public System.Action<bool> SubScreenActivated { get; set; }
		#endregion

		#region Methods
		
		public enum eViewState
		{
			TeamSelect,
			AttackerSelect,
			DefenderSelect,
			FindOpponents,
			SelectFighter,
			ChallengeComplete,
			/// <summary>
			/// Count sentinel used as the loop bound in SetViewState; it must stay last, and the
			/// real states need consecutive values from zero for the loop to reach them.
			/// </summary>
			NumStates,
		}
		
		
		/// <summary>
		/// Maps each state to the choreographer on its panel; states whose panel has none are
		/// simply absent.
		/// </summary>
		Dictionary<eViewState, AnimatablePanelChoreographer> animatables = new Dictionary<eViewState, AnimatablePanelChoreographer>();
		
		private void Awake()
		{
			// Finishing attacker selection moves on to opponent search, and picking an opponent
			// moves on to fighter selection.
			TeamView.SelectAttackersView.FindOpponentsSelected = OnTeamSelected;
			OpponentView.OpponentSelected += OnOpponentSelected;
			
			AddAnimatable(eViewState.TeamSelect, TeamView.gameObject);
			AddAnimatable(eViewState.AttackerSelect, TeamView.SelectAttackersView.gameObject);
			AddAnimatable(eViewState.DefenderSelect, TeamView.SelectDefendersView.gameObject);
			AddAnimatable(eViewState.FindOpponents, OpponentView.gameObject);
			AddAnimatable(eViewState.SelectFighter, OpponentView.SelectFighterView.gameObject);
			AddAnimatable(eViewState.ChallengeComplete, ChallengeCompleteView.gameObject);
		}		

		public void InitializeView()
		{
			ChallengeCompleteView.gameObject.SetActiveSafe(false);
            ObjectiveComplete.gameObject.SetActiveSafe(false);
		}

		public void Initialize(PlayerInfo aPlayerInfo)
		{
			OpponentView.Initialize(aPlayerInfo);
		}

		public void UpdateFilter()
		{
		}

		public bool ProcessBackPressed()
		{
			bool backProcessed = false;

			// Each sub-state steps back one level to TeamSelect or FindOpponents; at TeamSelect
			// the background is switched to grey tones and false is returned so the caller handles
			// leaving the screen.
			switch (ViewState)
			{
			case eViewState.SelectFighter:
				SetViewState(eViewState.FindOpponents);
				backProcessed = true;
				break;
			case eViewState.AttackerSelect:
				SetViewState (eViewState.TeamSelect);
				backProcessed = true;
				break;
			case eViewState.ChallengeComplete:
				SetViewState(eViewState.TeamSelect);
				backProcessed = true;
				break;
			case eViewState.DefenderSelect:
				SetViewState(eViewState.TeamSelect);
				backProcessed = true;
				break;
			case eViewState.FindOpponents:
				SetViewState(eViewState.TeamSelect);
				backProcessed = true;
				break;
			case eViewState.TeamSelect:
				Jalrivia.Shared.EventSystem.Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);
				break;
			}

			return backProcessed;
		}
		
		public void RewardClaimed()
		{
			SetViewState(eViewState.TeamSelect);
		}

		public void SelectAttackers()
		{
			List<FighterInfo> lockedList = Jalrivia.GameSystem.Services.DojoService.Instance.GetAttackers();
			
			// A full locked team skips straight to opponent search; a null or partial list sends
			// the player to pick attackers.
			if (lockedList != null && lockedList.Count == DojoInfo.NumFightersForDojo)
			{
				SetViewState(eViewState.FindOpponents);
				return;				
			}

			SetViewState(eViewState.AttackerSelect);
		}
		
		public void SelectDefenders()
		{
			SetViewState(eViewState.DefenderSelect);
		}
		
		public void GoToTreasureRoom()
		{
			Jalrivia.Shared.Managers.ViewManager.Instance.ShowPanel("pInventoryPanel", true);
		}

        private void DisplayObjectiveComplete()
        {
            ObjectiveComplete.Initialize(battleResults, rewardInfo);
        }
		
		private void SetViewState(eViewState state)
		{
			switch (state)
			{
				case eViewState.AttackerSelect:
					ChallengeCompleteView.gameObject.SetActiveSafe(false);
					ObjectiveComplete.gameObject.SetActiveSafe(false);
					TeamView.gameObject.SetActiveSafe(false);
					OpponentView.gameObject.SetActiveSafe(false);
					OpponentView.SelectFighterView.gameObject.SetActiveSafe(false);
					TeamView.SelectAttackers();
					break;
				case eViewState.DefenderSelect:
					ChallengeCompleteView.gameObject.SetActiveSafe(false);
					ObjectiveComplete.gameObject.SetActiveSafe(false);
					TeamView.gameObject.SetActiveSafe(false);
					OpponentView.gameObject.SetActiveSafe(false);
					OpponentView.SelectFighterView.gameObject.SetActiveSafe(false);
					TeamView.SelectDefenders();
					break;
				case eViewState.ChallengeComplete:
					// Only the objective-complete panel stays visible, filled from the current
					// results and reward info.
					ChallengeCompleteView.gameObject.SetActiveSafe(false);
					TeamView.gameObject.SetActiveSafe(false);
					OpponentView.gameObject.SetActiveSafe(false);
					OpponentView.SelectFighterView.gameObject.SetActiveSafe(false);
                    ObjectiveComplete.gameObject.SetActiveSafe(true);
                    DisplayObjectiveComplete();
					break;
				case eViewState.TeamSelect:
					ChallengeCompleteView.gameObject.SetActiveSafe(false);
                    ObjectiveComplete.gameObject.SetActiveSafe(false);
					TeamView.gameObject.SetActiveSafe(true);
					OpponentView.gameObject.SetActiveSafe(false);
					OpponentView.SelectFighterView.gameObject.SetActiveSafe(false);
					TeamView.Initialize();
					break;
				case eViewState.SelectFighter:
					ChallengeCompleteView.gameObject.SetActiveSafe(false);
					ObjectiveComplete.gameObject.SetActiveSafe(false);
					TeamView.gameObject.SetActiveSafe(false);
					OpponentView.gameObject.SetActiveSafe(false);
					OpponentView.SelectFighterView.gameObject.SetActiveSafe(true);
					OpponentView.SelectFighterView.Initialize(FightingService.Instance.PlayerInfo);
					break;
				case eViewState.FindOpponents:
						TeamView.gameObject.SetActiveSafe(false);
						ObjectiveComplete.gameObject.SetActiveSafe(false);
						OpponentView.gameObject.SetActiveSafe(true);
						OpponentView.ShowChallenges();
						OpponentView.SelectFighterView.gameObject.SetActiveSafe(false);
					break;
			}
			
			ViewState = state;

			// Each registered choreographer is animated with false for the new state and true for
			// all others, so entering FindOpponents passes false only to the opponent view's
			// choreographer.
			for (int i = 0; i < (int)eViewState.NumStates; ++i)
			{
				AnimatablePanelChoreographer choreo = null;
				if (animatables.TryGetValue((eViewState)i, out choreo) == false)
					continue;
				
				choreo.Animate((int)ViewState != i);
			}

			SubScreenActivated(true);
		}

		private void AddAnimatable(eViewState state, GameObject objectWithAnimatable)
		{
			// Objects without a choreographer are skipped; Dictionary.Add throws on a repeated
			// state, and Awake registers each state once.
			AnimatablePanelChoreographer choreographer = objectWithAnimatable.GetComponent<AnimatablePanelChoreographer>();
			if (choreographer == null)
				return;
			
			animatables.Add(state, choreographer);
		}

		public void Activated()
		{
			Jalrivia.Shared.EventSystem.Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.Dojo);

			DojoDataModel model = Jalrivia.GameSystem.Services.DojoService.Instance.DojoDataModel;

			DojoChallengeInfo activeChallenge = model.ActiveChallenge;
			DojoChallengeInfo completeChallenge = model.CompletedChallenge;


			// A completed challenge is shown only once reward info is present; otherwise control
			// falls through to the active-challenge check.
			if (completeChallenge != null && RewardInfo != null)
			{
				SetViewState (eViewState.ChallengeComplete);
                return;
			}
            
            // Resumes an unfinished active challenge when attackers are locked, without changing
            // the view state directly here; anything else restarts at team selection.
            if (activeChallenge != null && !activeChallenge.ChallengeComplete.Value && Jalrivia.GameSystem.Services.DojoService.Instance.GetAttackers() != null)
            {
                OpponentView.SelectOpponent(activeChallenge);
            }
            
            else
            {
                SetViewState (eViewState.TeamSelect);
            }
		}

		void OnTeamSelected()
		{
			SetViewState(eViewState.FindOpponents);
		}

		public void OnRewardSet()
		{
			ChallengeCompleteView.RewardInfo = rewardInfo;
		}

		public void OnResultsSet()
		{
			// Results reach the fighter-selection view only when their context carries challenge
			// info, while the opponent view is refreshed after every match.
			if (battleResults.Context.ChallengeInfo != null)
			{
				OpponentView.SelectFighterView.Results = battleResults;
			}
			
			OpponentView.UpdatePostMatch();	
		}

        public void OnClaimRewardPressed()
        {
            // Clearing the reward means a later Activated will not reopen the completion screen;
            // the vault is then opened and tagged with the dojo challenge as caller once the panel
            // object is handed to the callback.
            ObjectiveComplete.gameObject.SetActiveSafe(false);
            this.RewardInfo = null;
            this.BattleResults = null;
            Jalrivia.Shared.Managers.ViewManager.Instance.ShowPanel("pVaultPanel", true,
            (panelObject) =>
            {
                VaultController vc = panelObject.GetComponent<VaultController>();
                vc.Model.Caller = VaultModel.eCaller.DojoChallenge;
            });
        }
        
        public void OnVaultPressed()
        {
            // Opens the same vault panel as OnClaimRewardPressed but keeps the pending results and
            // reward.
            Jalrivia.Shared.Managers.ViewManager.Instance.ShowPanel("pVaultPanel", true,
            (panelObject) =>
            {
                VaultController vc = panelObject.GetComponent<VaultController>();
                vc.Model.Caller = VaultModel.eCaller.DojoChallenge;
            });
        }

		public List<FighterInfo> GetLockedAttackers()
		{
			return DojoService.Instance.GetAttackers();
		}
		
		public void AbandonMode(System.Action onSuccess, System.Action<string> onFail)
		{
            // The mode-end analytics event is sent only after the service reports success;
            // failures go straight to onFail with the service's string.
            DojoService.Instance.ClearAttackingTeam(
            () =>
            {
                ClydeEventBuilder.ModeEndSendEventCLYDE(BattleContext.FightOrigin.DojoChallenge, true);
                onSuccess();
            },
            onFail);
		}
		
		void OnOpponentSelected()
		{
			SetViewState(eViewState.SelectFighter);
		}
		#endregion
	}
}
