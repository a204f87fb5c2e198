/*
 * Lets the player pick a fighter from TeammateGrid to fight a selected opponent. SetContext builds
 * the BattleContext, and both FightSelected and the debug-only forced results go through it.
 * FightSelected then shows the loading screen and runs an optional transition before the fight
 * scene loads. selectedFighter comes from grid selection. selectedOpponent is read by SetContext,
 * so it must be set before a fight starts.
 */
namespace Jalrivia.GameSystem.UI {
	using ZalviDor.Common;
	using ZalviDor.GameSystem.FighterCloning;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.EventSystem;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Localization;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;
	using System;
	using System.Linq;

	public class SelectFighterView : BaseMonoBehaviour {
		public SelectFighterGrid TeammateGrid;
		public CharacterInfoWidget UserFighterInfo;
		public CharacterInfoWidget OpponentInfo;
		public AnimatablePanelChoreographer FightSelectedChoreographer;
		public FighterComparisonWidget ComparisonWidget;
		public string StageName { get; set; }

		public UnityEngine.UI.Button ForceWinButton;
		public UnityEngine.UI.Button ForceLossButton;

		/// <summary>
		/// Changes only when a healthy fighter is picked, so picking a KOed one keeps the previous
		/// choice.
		/// </summary>
		protected FighterInfo selectedFighter;
		protected FighterInfo selectedOpponent;
		protected BattleContext context;

		protected virtual void Awake() {
			TeammateGrid.ItemSelected += FighterGrid_ItemSelected;
			// The force-result buttons appear only in debug builds; ForceResult repeats that
			// check.
			ForceWinButton.gameObject.SetActiveSafe(Debug.isDebugBuild);
			ForceLossButton.gameObject.SetActiveSafe(Debug.isDebugBuild);
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			if (TeammateGrid != null) {
				TeammateGrid.ItemSelected -= FighterGrid_ItemSelected;
			}
		}

		public virtual void Initialize(PlayerInfo playerInfo) {
			if (FightSelectedChoreographer != null) {
				FightSelectedChoreographer.Animate(false, null);
			}
		} 

		/// <summary>
		/// The display follows every pick but the selection only follows healthy ones. Picking
		/// healthy A and then KOed B shows B while selectedFighter stays A.
		/// </summary>
		protected virtual void FighterGrid_ItemSelected(FillableGridItem obj) {
			var fighter = obj as CharacterInfoWidget;
			if (fighter.FighterInfo != null && fighter.FighterInfo.IsHealthy) {
				selectedFighter = fighter.FighterInfo;
			}
			if (UserFighterInfo.FighterInfo != fighter.FighterInfo) {
				UserFighterInfo.FighterInfo = fighter.FighterInfo;
			}
		}

		/// <summary>
		/// On success it plays a sound and shows the loading panel with the two displayed fighters.
		/// TransitionAnimationComplete then runs after the choreographer finishes, or immediately
		/// if there is no choreographer. On failure it shows a KO dialog and logs the error.
		/// </summary>
		public void FightSelected() {
			SetContext(() => {
				AudioService.Instance.PlaySystemSE("start_chap");
				ViewManager.Instance.ShowPanel("pLoadingScreen", false, panelObject => {
					var loadingPanel = panelObject.GetComponent<LoadingScreenController>();
					if (loadingPanel != null) {
						loadingPanel.SetParameters(UserFighterInfo.FighterInfo, OpponentInfo.FighterInfo, true, null);
					}
				});
				if (FightSelectedChoreographer != null) {
					FightSelectedChoreographer.Animate(true, TransitionAnimationComplete);
				} else {
					TransitionAnimationComplete();
				}
			}, (error) => {
				AudioService.Instance.PlaySystemSE("ng_tap_02");
				DialogModel.ShowGenericOkDialog("KOed FIGHTER", "YOU CAN'T ENTER A FIGHT WITH A KOed FIGHTER!", "OK");
				D.Error(error);
			});
		}

		public void HealFighterSelected() {
			ViewManager.Instance.ShowDialog("Dialogs/HealFighterDialog", dialog => {
				var healFighterView = dialog.GetComponent<HealFighterView>();
				healFighterView.gameObject.SetActiveSafe(true);
				// Without a selection it falls back to the grid's first fighter, which is null
				// when the grid is empty.
				healFighterView.Initialize((selectedFighter == null) ? TeammateGrid.Fighters.FirstOrDefault() : selectedFighter, TeammateGrid, TeammateGrid.Fighters);
			});
		}

		public void ForceWin() {
			ForceResult(BattleResults.ResultType.Win);
		}

		public void ForceLoss() {
			ForceResult(BattleResults.ResultType.Loss);
		}

		/// <summary>
		/// Fails through OnFail when no healthy fighter is selected, while a KOed opponent is
		/// healed to full HP with a warning. Index 0 is always the player and index 1 the opponent,
		/// each linked as the other's Opponent. The context is bound to BindingService before
		/// SetAIDifficulty and before each fighter's index and deck are set and Initialize is
		/// called.
		/// </summary>
		protected virtual void SetContext(Action OnSuccess, Action<string> OnFail) {
			if (selectedFighter == null || !selectedFighter.IsHealthy) {
				OnFail("Player fighters is KO! We can't let the fight go through!");
				return;
			}
			if (!selectedOpponent.IsHealthy) {
				D.Warn("SetFightContext: Why is the opponent KO?! This should never happen!");
				selectedOpponent.FighterHPCurrent = selectedOpponent.FighterHPMax;
			}
			context = new BattleContext();
			context.Fighters.Add(new FighterContext { Fighter = selectedFighter });
			context.Fighters.Add(new FighterContext { Fighter = selectedOpponent });
			context.Fighters[0].Opponent = context.Fighters[1];
			context.Fighters[1].Opponent = context.Fighters[0];
			context.StageName = StageName;
			context.BattleDuration = 99f;
			AssignUserClone();
			BindingService.Instance.Context = context;
			SetAIDifficulty();
			for (int i = 0; i < context.Fighters.Count; i++) {
				context.Fighters[i].FighterIndex = i;
				context.Fighters[i].Deck = context.Fighters[i].Fighter.ActiveDeck;
				context.Fighters[i].Initialize();
			}
			context.Fighters[0].DisplayName = UserAccountService.Instance.UserName.Value;
			D.Log(context.ToString());
			OnSuccess();
		}

		protected virtual void AssignUserClone() {
			// With a clone present, it gets the fighter's active deck and Record mode; without
			// one, nothing changes.
			var cloneInfo = selectedFighter.Clone.Value;
			if (cloneInfo != null) {
				cloneInfo.AssignDeck(selectedFighter.ActiveDeck);
				if (cloneInfo != null) {
					cloneInfo.Mode = FighterClone.CloneMode.Record;
				}
			}
		}

		protected void AssignOpponentClone(FighterInfo opponent) {
			// The given opponent's clone receives selectedOpponent's active deck and Playback
			// mode.
			var cloneInfo = opponent.Clone.Value;
			if (cloneInfo != null) {
				cloneInfo.AssignDeck(selectedOpponent.ActiveDeck);
				cloneInfo.Mode = FighterClone.CloneMode.Playback;
			}
		}

		/// <summary>
		/// Passes through SetContext, so the same KO checks apply. A win zeroes the opponent's HP
		/// and restores the player's to its initial value, and a loss does the reverse. The view is
		/// hidden before the results are handed to BindingService.
		/// </summary>
		private void ForceResult(BattleResults.ResultType resultType) {
			if (!Debug.isDebugBuild) {
				return;
			}
			SetContext(() => {
				var fightingService = FightingService.Instance;
				var bindingService = BindingService.Instance;
				var results = new BattleResults(BindingService.Instance.Context, new ZalviDor.BattleCore.GamePlayLog() { max_combo = (uint)Shared.Base.RandomService.Instance.Range(1, 10) }) { TypeOfResult = resultType, WasForced = true };
				bool hasWon = resultType == BattleResults.ResultType.Win;

				context.Fighters[1].Fighter.FighterHPCurrent = (hasWon) ? 0 : context.Fighters[1].FighterInitialHP;
				context.Fighters[0].Fighter.FighterHPCurrent = (hasWon) ? context.Fighters[0].FighterInitialHP : 0;
				gameObject.SetActiveSafe(false);
				BindingService.Instance.SetResults(results);
			}, (error) => {
				DialogModel.ShowTryAgainLaterDialog(error);
			});
		}

		/// <summary>
		/// An empty hook for derived views, called once the context is bound to BindingService.
		/// </summary>
		protected virtual void SetAIDifficulty() { }

		/// <summary>
		/// Returns true when either fighter is missing, so the check only blocks when both are set
		/// and one is KOed. A KOed player shows a dialog, and a KOed opponent logs an error.
		/// </summary>
		protected bool HealthyFighters() {
			if (selectedFighter == null || selectedOpponent == null) {
				return true;
			}
			if (!selectedFighter.IsHealthy) {
				DialogModel.ShowGenericOkDialog("Fighter KO", "Revive your Fighter first before going to a fight!", "OK");
				return false;
			}
			if (!selectedOpponent.IsHealthy) {
				D.Error("Opponent is KOed! This should never happen!");
				return false;
			}
			return true;
		}

		protected virtual void SetFightersForComparison() {
			// Does nothing unless the comparison widget and both displayed fighters exist. The
			// user side gets a deck selector and the opponent only a showcase.
			if (ComparisonWidget == null || UserFighterInfo.FighterInfo == null || OpponentInfo.FighterInfo == null) {
				return;
			}
			UserFighterInfo.ShowDeckSelector(true);
			UserFighterInfo.ShowDeckShowcase(true);
			OpponentInfo.ShowDeckShowcase(true);
			OpponentInfo.ShowDeckSelector(false);
			ComparisonWidget.SetFighters(UserFighterInfo.FighterInfo, OpponentInfo.FighterInfo);
		}

		protected void TeammateGridPopulated() {
			// Notifies Messenger listeners that the teammate grid has been filled.
			Messenger.Broadcast("SelectFighterViewPopulated");
		}

		private void TransitionAnimationComplete() {
			AudioService.Instance.PlaySystemSE("syvo_get_ready");
			BindingService.Instance.LoadFightScene(false, false, null);
			// Hides everything except the loading screen opened in FightSelected, so it stays
			// visible while the fight scene loads.
			ViewManager.Instance.HideAllPanelsExcept("pLoadingScreen");
		}
	}
}
