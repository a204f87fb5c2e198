/*
 * Drives the story mode screens as a state machine over eViewState: act grid, chapter grid, team
 * selection, chapter map, fighter selection and chapter completion. Awake wires the child views'
 * callbacks to handlers. Each handler moves on through SetViewState, which enables the matching
 * panel, fades the act and chapter grids and animates every registered panel. Activated picks the
 * entry screen from StoryService state, and ProcessBackPressed maps back presses onto earlier
 * states. Battle results and rewards arrive through the BattleResults and RewardInfo properties
 * and end in the completion and reward views.
 */
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using ZalviDor.FighterAnimationEngine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.EventSystem;

namespace Jalrivia.GameSystem.UI
{
    public class StoryView : BaseMonoBehaviour, IMapViewFilter
    {
        /// <summary>
        /// NumStates is only a count, used as the loop bound in SetViewState. None sits below that
        /// range and is never animated.
        /// </summary>
        public enum eViewState
        {
            None = -1,
            ActView,
            ChapterView,
            TeamSelectView,
            MapNodeView,
            ChapterComplete,
            SelectFighterView,
            NumStates
        }

        public StorySelectTeamView SelectTeamView;
        public MapTileDetails MapNodeView;
        public MapRewardView ChapterCompleteView;
        public StorySelectFighterView SelectFighterView;
        public StoryActView ActView;
        public ObjectiveCompleteView ObjectiveComplete;

        private RewardInfo rewardInfo;
        /// <summary>
        /// Assigning a non-null reward runs OnRewardSet, which reads battleResults, so
        /// BattleResults must be assigned first.
        /// </summary>
        public RewardInfo RewardInfo
        {
            get
            {
                return rewardInfo;
            }
            set
            {
                rewardInfo = value;
                if (rewardInfo != null)
                {
                    OnRewardSet();
                }
            }
        }
        private ZalviDor.Common.BattleResults battleResults;
        /// <summary>
        /// Assigning non-null results calls OnResultsSet, which has an empty body.
        /// </summary>
        public ZalviDor.Common.BattleResults BattleResults
        {
            get
            {
                return battleResults;
            }
            set
            {
                battleResults = value;
                if (battleResults != null)
                {
                    OnResultsSet();
                }
            }
        }
        public PlayerInfo PlayerInfo { get; set; }

        /// <summary>
        /// Invoked without a null check by SetViewState, Activated and ActivateSelectTeam, so it
        /// must be assigned before any of them run.
        /// </summary>
        public System.Action<bool> SubScreenActivated { get; set; }
        public eViewState ViewState { get; set; }

        /// <summary>
        /// Only states whose panel carries an AnimatablePanelChoreographer get an entry, added once
        /// in Awake.
        /// </summary>
        private Dictionary<eViewState, AnimatablePanelChoreographer> animatables = new Dictionary<eViewState, AnimatablePanelChoreographer>();

        public float ActChapterFadeDuration = 0.65f;
        public LeanTweenType ActChapterEaseType = LeanTweenType.easeOutCirc;

        /// <summary>
        /// ViewState starts as ActView without calling SetViewState, so no panels are toggled or
        /// animated here.
        /// </summary>
        protected void Awake()
        {
            ViewState = eViewState.ActView;
            ActView.ChapterSelected = OnChapterSelected;
            ActView.ActSelected = OnActSelected;
            ActView.ActComplete = OnActComplete;
            MapNodeView.NodeSelected = OnNodeSelected;

            AddAnimatable(eViewState.ChapterView, ActView.ChapterGrid.gameObject);
            AddAnimatable(eViewState.TeamSelectView, SelectTeamView.gameObject);
            AddAnimatable(eViewState.MapNodeView, MapNodeView.gameObject);
            AddAnimatable(eViewState.SelectFighterView, SelectFighterView.gameObject);
        }

        public void InitializeView() { }

        public void UpdateFilter()
        {
            // Only the map screen reacts to filter changes.
            if (ViewState == eViewState.MapNodeView)
            {
                MapNodeView.UpdateChapter();
            }
        }

        /// <summary>
        /// Returns true when the back press was consumed. ActView and MapNodeView return false so
        /// the caller handles it, and MapNodeView also restores the shared background.
        /// TeamSelectView always consumes it, but stays in place when the team view only closed its
        /// picker.
        /// </summary>
        public bool ProcessBackPressed()
        {
            bool handledBack = false;
            switch (ViewState)
            {
                case eViewState.ActView:
                    break;

                case eViewState.ChapterComplete:
                    SetViewState(eViewState.ChapterView);
                    handledBack = true;
                    break;

                case eViewState.ChapterView:
                    SetViewState(eViewState.ActView);
                    handledBack = true;
                    break;

                case eViewState.MapNodeView:
                    UICanvas.Instance.ShowBackground(true);
                    break;

                case eViewState.SelectFighterView:
                    SetViewState(eViewState.MapNodeView);
                    handledBack = true;
                    break;

                case eViewState.TeamSelectView:
                    // If user wants to change fighters but not select them do not transition away state
                    if (SelectTeamView.ProcessBackPressed() == false)
                    {
                        SetViewState(eViewState.ChapterView);
                    }
                    handledBack = true;
                    break;
            }

            return handledBack;
        }

        public void OnPlayerInfoLoaded(PlayerInfo playerInfo)
        {
            PlayerInfo = playerInfo;
            ActView.PlayerInfo = playerInfo;
        }

        public void ContinueChapter()
        {
            // Relies on the ChapterItem set by an earlier ActivateSelectTeam.
            ActivateChapter(SelectTeamView.ChapterItem);
        }

        public void LockStoryTeam()
        {
            // On success the chosen chapter's map opens and a mode-begin event for the Story
            // origin is sent. A failure to start the chapter shows a try-again dialog.
            SelectTeamView.LockTeam(
                () =>
                {
                    ActivateChapter(SelectTeamView.ChapterItem);
                    ClydeEventBuilder.ModeBeginSendEventCLYDE(BattleContext.FightOrigin.Story); 
                },
                error => {
                    DialogModel.ShowTryAgainLaterDialog(error);
                }
            );
        }

        public void RewardAccepted()
        {
            // The chapter id is read before the state change and then broadcast, so listeners
            // learn which chapter's reward was accepted. The chapter's difficulty id is cast
            // straight to the difficulty enum.
            string chapterId = StoryService.Instance.ActiveChapter.Definition.Id.ToString();
            ActView.ActiveActView.SetDifficulty((StoryDifficultyDefinition.eDifficultyType)StoryService.Instance.ActiveChapter.Definition.ChapterDifficultyId);
            ActView.RewardAccepted();
            SetViewState(eViewState.ChapterView);
            Messenger.Broadcast<string>("StoryRewardAccepted", chapterId);
        }

        /// <summary>
        /// Sets the chapter on the team view before Initialize, which reads SelectedChapter, and
        /// activates it first through SetViewState. A null attacker list from StoryService becomes
        /// an empty list, so Initialize never receives null here.
        /// </summary>
        private void ActivateSelectTeam(ChapterGridItem chapterItem)
        {
            SubScreenActivated(true);

            SelectTeamView.SelectedChapter = chapterItem.ChapterInfo;
            SelectTeamView.ChapterItem = chapterItem;
            SetViewState(eViewState.TeamSelectView);

            List<FighterInfo> fighterInfos = StoryService.Instance.GetAttackers();
            if (fighterInfos == null)
            {
                fighterInfos = new List<FighterInfo>();
            }
            SelectTeamView.Initialize(
                ref fighterInfos,
                StoryInfo.NumAttackersForChapter,
                false
            );
        }

        private void ActivateChapter(ChapterGridItem tile)
        {
            MapNodeView.Initialize(tile.ChapterInfo);
            SetViewState(eViewState.MapNodeView);
        }

        private bool ShouldShowSelectTeam(ChapterInfo chapter)
        {
            List<FighterInfo> attackers = StoryService.Instance.GetAttackers();
            return attackers == null;
        }

        /// <summary>
        /// Toggles the panels for the target state. ChapterComplete and None have no case, so for
        /// them only ViewState, the animation pass and the background change.
        /// </summary>
        private void SetViewState(eViewState state)
        {
            switch (state)
            {
                case eViewState.ChapterView:
                    SubScreenActivated(true);
                    ObjectiveComplete.gameObject.SetActiveSafe(false);
                    ChapterCompleteView.gameObject.SetActiveSafe(false);
                    SelectTeamView.gameObject.SetActiveSafe(false);
                    MapNodeView.gameObject.SetActiveSafe(false);
                    SelectFighterView.gameObject.SetActiveSafe(false);

                    FadeCanvasGroup(ActView.ChapterGrid.CanvasGroup, true);
                    FadeCanvasGroup(ActView.ActGrid.CanvasGroup, false);

                    ActView.RefreshChapterGrid();
                    break;

                case eViewState.ActView:
                    SubScreenActivated(true);
                    ActView.RefreshActGrid();
                    SelectTeamView.gameObject.SetActiveSafe(false);
                    FadeCanvasGroup(ActView.ActGrid.CanvasGroup, true);
                    FadeCanvasGroup(ActView.ChapterGrid.CanvasGroup, false);
                    ActView.ChapterGrid.ForceEnableOutlineImage(false);
                    SelectFighterView.gameObject.SetActiveSafe(false);
                    break;

                case eViewState.MapNodeView:
                    SubScreenActivated(true);
                    MapNodeView.Activate();

                    FadeCanvasGroup(ActView.ActGrid.CanvasGroup, false);
                    FadeCanvasGroup(ActView.ChapterGrid.CanvasGroup, false);
                    ActView.ChapterGrid.ForceEnableOutlineImage(false);
                    SelectTeamView.gameObject.SetActiveSafe(false);
                    MapNodeView.gameObject.SetActiveSafe(true);

                    SelectFighterView.gameObject.SetActiveSafe(false);
                    break;

                case eViewState.SelectFighterView:
                    SubScreenActivated(true);

                    MapNodeView.gameObject.SetActiveSafe(false);
                    SelectFighterView.gameObject.SetActiveSafe(true);
                    break;

                case eViewState.TeamSelectView:
                    SubScreenActivated(true);

                    SelectTeamView.gameObject.SetActiveSafe(true);
                    break;
            }

            ViewState = state;

            // Every registered panel except the new state's is animated with true, and the current
            // state's panel gets false. Example: entering TeamSelectView passes false to the team
            // view and true to the chapter grid, map and fighter panels.
            for (int i = 0; i < (int)eViewState.NumStates; ++i)
            {
                AnimatablePanelChoreographer animatable = null;
                if (animatables.TryGetValue((eViewState)i, out animatable))
                {
                    animatable.Animate(i != (int)ViewState, null);
                }
            }

            // The shared background is hidden only on the map screen.
            UICanvas.Instance.ShowBackground(state != eViewState.MapNodeView);
        }

        /// <summary>
        /// Skips when the alpha already matches the target (CompareEqual with 1e-4). Otherwise
        /// raycast blocking switches at once, running tweens are cancelled, and alpha snaps to the
        /// opposite end before tweening. So a group at 0.4 fading in restarts from 0 and rises to 1
        /// over ActChapterFadeDuration.
        /// </summary>
        private void FadeCanvasGroup(CanvasGroup canvas, bool fadeIn)
        {
            float alpha = fadeIn ? 1 : 0;
            if (alpha.CompareEqual(canvas.alpha, 1e-4f))
            {
                return;
            }

            canvas.blocksRaycasts = fadeIn;

            LeanTween.cancel(canvas.gameObject);
            canvas.alpha = (fadeIn) ? 0 : 1;
            LeanTween.alphaCanvas(canvas, alpha, ActChapterFadeDuration).setEase(ActChapterEaseType);
        }

        private void AddAnimatable(eViewState state, GameObject objectWithAnimatable)
        {
            // Objects without the component are skipped. Registering the same state twice would
            // make Dictionary.Add throw.
            AnimatablePanelChoreographer panelAnimatable = objectWithAnimatable.GetComponent<AnimatablePanelChoreographer>();
            if (panelAnimatable == null)
            {
                return;
            }

            animatables.Add(state, panelAnimatable);
        }

        public void Activated()
        {
            Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);
            
            ChapterCompleteView.gameObject.SetActiveSafe(false);
            ObjectiveComplete.gameObject.SetActiveSafe(false);
            SelectTeamView.gameObject.SetActiveSafe(false);
            MapNodeView.gameObject.SetActiveSafe(false);
            SubScreenActivated(true);

            StoryService storyService = StoryService.Instance;
            // Entry priority: a chapter with locked attackers opens its map. Otherwise a pending
            // reward on ChapterCompleteView shows chapter completion, and otherwise the act grid
            // opens.
            ChapterInfo chapter = storyService.GetAttackerLockedChapter();
            if (chapter != null)
            {
                MapNodeView.Initialize(chapter);
                SetViewState(eViewState.MapNodeView);
            }
            else if (ChapterCompleteView.RewardInfo != null)
            {
                OnChapterComplete(storyService.ActiveChapter);
            }
            else
            {
                SetViewState(eViewState.ActView);
            }
        }

        public void OnRewardSet()
        {
            // Only a won boss node hands the reward to ChapterCompleteView. Setting RewardInfo to
            // null afterwards skips OnRewardSet, so there is no recursion. Other results keep the
            // reward here.
            ChapterNodeInfo node = battleResults.Context.ChapterNode;
            if (node != null && node.IsBossFight && battleResults.TypeOfResult == BattleResults.ResultType.Win)
            {
                ChapterCompleteView.RewardInfo = rewardInfo;
                this.RewardInfo = null;
            }
        }

        public void OnResultsSet()
        {
        }

        public List<FighterInfo> GetLockedAttackers()
        {
            return StoryService.Instance.GetAttackers();
        }

        public void AbandonMode(System.Action onSuccess, System.Action<string> onFail)
        {
            StoryService storyService = StoryService.Instance;
            
            // The mode-end event and onSuccess run only after StoryService clears the attackers;
            // onFail is passed straight through.
            storyService.ClearAttackers(
                () => {
                    ClydeEventBuilder.ModeEndSendEventCLYDE(BattleContext.FightOrigin.Story, true);
                    onSuccess();
                },
                onFail
            );
        }

        private void OnActSelected(StoryActGridItem actItem)
        {
            SetViewState(eViewState.ChapterView);
        }

        private void OnActComplete(StoryActGridItem actItem)
        {
        }

        private void OnNodeSelected(ChapterGraphNode node)
        {
            // Ignores node taps while the fighter picker is already open, so it is not
            // reinitialized for another node.
            if (ViewState == eViewState.SelectFighterView)
            {
                return;
            }

            SelectFighterView.ChapterInfo = node.NodeInfo.ChapterInfo;
            SelectFighterView.SelectedNode = node;
            SelectFighterView.Initialize(FightingService.Instance.PlayerInfo);
            SetViewState(eViewState.SelectFighterView);
        }

        private void OnChapterSelected(ChapterGridItem chapterItem)
        {
            ActivateSelectTeam(chapterItem);
        }

        private void OnChapterComplete(ChapterInfo chapter)
        {
            MapNodeView.gameObject.SetActiveSafe(false);
            // With a pending reward, the objective screen opens for the active act. Without one,
            // the reward flow finishes at once through RewardAccepted.
            if (ChapterCompleteView.RewardInfo != null)
            {
                ObjectiveComplete.StoryAct = ActView.ActiveActView;
                ObjectiveComplete.Initialize(battleResults, ChapterCompleteView.RewardInfo);
                ObjectiveComplete.gameObject.SetActiveSafe(true);
            }
            else
            {
                RewardAccepted();
            }
        }

        public void OnClaimRewardPressed()
        {
            // RewardAccepted runs as the completion callback of the reward view.
            ChapterCompleteView.Initialize(battleResults, RewardAccepted);
            ChapterCompleteView.gameObject.SetActiveSafe(true);
        }
    }
}
