/*
 * Drives the live event screen: a grid of live events fed by LiveEventsService, plus hub,
 * fighter-selection and objective-complete sub-panels switched by SetViewState. Events arrive
 * through PopulateLiveEvents, which rebuilds the grid and copies the first item into the
 * SelectedEvent detail node; selecting an item does the same for that item. As an IMapViewFilter
 * it receives BattleResults and RewardInfo from the map model, and Activated uses the reward and
 * the service's active event to pick which sub-panel opens. Initialize must run before Activated
 * or SetViewState, since both use the service reference it stores.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using DebugFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class LiveEventView : FillableGrid<LiveEventNode>, IMapViewFilter
    {
        public enum eCaller
        {
            MainMenu,
            FightScreen
        }

        /// <summary>
        /// Records who opened the view; MapController reads it on an unconsumed back press to
        /// choose between the main menu and mode select.
        /// </summary>
        public eCaller Caller = eCaller.MainMenu;

        public enum eViewState
        {
            None = -1,
            Hub = 0,
            SelectFighter,
            EventComplete,
            NumStates
        }
        public GameObject LiveEventHub = null;
        public LiveEventSelectFighterView SelectFighterView = null;
        public MapRewardView EventCompleteView = null;
        public LiveEventNode SelectedEvent = null;
        public ObjectiveCompleteView ObjectiveComplete = null;
        public PlayerInfo PlayerInfo { get; set; }

        /// <summary>
        /// Choreographers keyed by state; only states whose GameObject carries an
        /// AnimatablePanelChoreographer get an entry.
        /// </summary>
        private Dictionary<eViewState, AnimatablePanelChoreographer> animatables = new Dictionary<eViewState, AnimatablePanelChoreographer>();

        public BattleResults BattleResults
        {
            get { return battleResults; }
            set
            {
                battleResults = value;
                // Assigning null, as RewardClaimed and OnClaimRewardPressed do, stores it without
                // rebuilding the grid.
                if (battleResults != null)
                {
                    OnResultsSet();
                }
            }
        }
        private RewardInfo rewardInfo;
        private BattleResults battleResults;

        public RewardInfo RewardInfo
        {
            get { return rewardInfo; }
            set
            {
                rewardInfo = value;
                // Setting null skips forwarding, so EventCompleteView keeps the reward it last
                // received.
                if (rewardInfo != null)
                {
                    OnRewardSet();
                }
            }
        }

        public Action<bool> SubScreenActivated { get; set; }
        public eViewState ViewState { get; set; }

        LiveEventsService liveEventsService = null;

        #region Mono Behaviour
        protected override void Awake()
        {
            base.Awake();
            // Only Hub and SelectFighter are registered here, so EventComplete has no animated
            // panel.
            ViewState = eViewState.Hub;

            AddAnimatable(eViewState.Hub, LiveEventHub);
            AddAnimatable(eViewState.SelectFighter, SelectFighterView.gameObject);
        }

        #endregion Mono Behaviour

        #region Initialization

        public void InitializeView()
        {
            SelectFighterView.gameObject.SetActiveSafe(false);
            EventCompleteView.gameObject.SetActiveSafe(false);
            ObjectiveComplete.gameObject.SetActiveSafe(false);
        }

        public void Initialize(PlayerInfo playerInfo)
        {
            PlayerInfo = playerInfo;
            liveEventsService = LiveEventsService.Instance;

            // Subscribes PopulateLiveEvents to the service's live event list; OnDestroy removes
            // this subscription.
            LiveEventsService.Instance.LiveEvents.Connect(PopulateLiveEvents, true);
        }
        #endregion Initialization

        public void UpdateFilter()
        {
            // Rebuilds the grid and refreshes the detail node; MapModel.UpdateFilters reaches this
            // only while this view is the active filter.
            UpdateGrid();
            if (SelectedEvent != null)
            {
                SelectedEvent.UpdateItem();
            }
        }

        public bool ProcessBackPressed()
        {
            bool consumeBackButton = false;

            // Only sub-panels consume the back press; returning false from Hub or any other state
            // lets MapController handle navigation.
            switch (ViewState)
            {
                case eViewState.Hub:
                {
                    break;
                }

                case eViewState.SelectFighter:
                {
                    SetViewState(eViewState.Hub);
                    consumeBackButton = true;
                    break;
                }

                case eViewState.EventComplete:
                {
                    SetViewState(eViewState.Hub);
                    consumeBackButton = true;
                    break;
                }
            }

            return consumeBackButton;
        }

        public void RewardClaimed()
        {
            // Clearing both before switching means the next Activated call won't open
            // EventComplete, which requires a non-null RewardInfo.
            RewardInfo = null;
            BattleResults = null;
            SetViewState(eViewState.Hub);
        }

        #region State Management
        
        public void StartFight()
        {
            // SelectedEvent holds the details of the chosen grid item; without an event there is
            // nothing to fight.
            if (SelectedEvent.GridObject == null)
            {
                D.Error("No Event selected, cannot start fight");
                return;
            }
            SetViewState(eViewState.SelectFighter);
        }

        #endregion State Management

        #region List Management
        protected override void OnItemSelected(FillableGridItem obj)
        {
            LiveEventNode node = obj as LiveEventNode;
            // Copies the chosen node's event into the shared SelectedEvent detail node instead of
            // moving selection to the node itself, then rebuilds its details.
            SelectedEvent.GridObject = node.LiveEvent;
            SelectedEvent.Initialize();
            SelectedEvent.BuildDetails();
        }

        private void ActivateSelectTeam(LiveEventNode eventNode)
        {
            // Opens fighter selection for SelectedEvent with the attackers currently locked in the
            // service.
            SubScreenActivated(true);
            List<FighterInfo> fighters = LiveEventsService.Instance.GetAttackers();
            SelectFighterView.Activate(SelectedEvent, fighters);
        }

        private void SetViewState(eViewState state)
        {
            // Tells the owner a sub-screen is showing before any panel changes; this runs for
            // every state, Hub included.
            SubScreenActivated(true);
            switch (state)
            {
                case eViewState.Hub:
                {
                    LiveEventHub.SetActiveSafe(true);
                    ObjectiveComplete.gameObject.SetActiveSafe(false);
                    SelectFighterView.gameObject.SetActiveSafe(false);
                    EventCompleteView.gameObject.SetActiveSafe(false);
                    break;
                }

                case eViewState.SelectFighter:
                {
                    // Fighter selection is re-activated with the current attackers each time this
                    // state is entered, so the list reflects the latest locks.
                    SelectFighterView.Activate(SelectedEvent, liveEventsService.GetAttackers());
                    SelectFighterView.gameObject.SetActiveSafe(true);
                    LiveEventHub.SetActiveSafe(false);
                    EventCompleteView.gameObject.SetActiveSafe(false);
                    break;
                }

                case eViewState.EventComplete:
                {
                    // The objective panel is built from the current results and reward, so both
                    // must be set before entering EventComplete.
                    ObjectiveComplete.Initialize(BattleResults, RewardInfo);
                    ObjectiveComplete.gameObject.SetActiveSafe(true);
                    EventCompleteView.gameObject.SetActiveSafe(false);
                    SelectFighterView.gameObject.SetActiveSafe(false);
                    LiveEventHub.SetActiveSafe(false);
                    break;
                }
            }

            ViewState = state;
            // After the GameObjects are toggled, every registered choreographer is animated with a
            // flag that is true for each panel except the one matching the new state; switching to
            // SelectFighter passes true to Hub's panel and false to SelectFighter's.
            for (int i = 0; i < (int)eViewState.NumStates; ++i)
            {
                AnimatablePanelChoreographer panel = null;
                if (!animatables.TryGetValue((eViewState)i, out panel))
                {
                    continue;
                }

                panel.Animate(i == (int)ViewState == false, null);
            }
        }
        #endregion List Management


        #region Helper Functions

        void AddAnimatable(eViewState state, GameObject objectWithAnimatable)
        {
            AnimatablePanelChoreographer choreographer = objectWithAnimatable.GetComponent<AnimatablePanelChoreographer>();
            // Objects without a choreographer are not animated; their visibility rests on
            // SetActiveSafe alone.
            if (choreographer == null)
            {
                return;
            }

            animatables.Add(state, choreographer);
        }

        private void PopulateLiveEvents(List<LiveEventInfo> liveEvents)
        {
            // The list is copied before being handed to RefreshList; the callback runs once the
            // grid items exist.
            RefreshList(liveEvents.ToList(), delegate
            {
                for (int i = 0; i < GridItems.Count; ++i)
                {
                    GridItems[i].BuildDetails();
                }

                // With no events the grid is empty and SelectedEvent keeps its previous contents.
                if (GridItems.Count > 0)
                {
                    SetSelectedItemFromObject(GridItems[0].GridObject);

                    SelectedEvent.GridObject = GridItems[0].LiveEvent;
                    SelectedEvent.Initialize();
                    SelectedEvent.BuildDetails();
                }
            });
        }

        #endregion Helper Functions

        public void Activated()
        {
            Messenger.Broadcast<EffectCanvas.eBackgroundType>("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);
            SelectFighterView.gameObject.SetActiveSafe(false);
            LiveEventInfo currentEvent = liveEventsService.ActiveEvent;
            // A pending reward for a completed active event shows the objective-complete panel; an
            // active event still in progress goes straight to fighter selection; otherwise the hub
            // is shown and the grid is repopulated from the service.
            if (RewardInfo != null && currentEvent != null && currentEvent.IsComplete)
            {
                SetViewState(eViewState.EventComplete);
            }
            else if (currentEvent != null && !currentEvent.IsComplete)
            {
                SetViewState(eViewState.SelectFighter);
            }
            else
            {
                SetViewState(eViewState.Hub);
                PopulateLiveEvents(LiveEventsService.Instance.LiveEvents.ToList());
            }
        }

        public void OnClaimRewardPressed()
        {
            ObjectiveComplete.gameObject.SetActiveSafe(false);
            // EventCompleteView uses the reward it got earlier through OnRewardSet; RewardClaimed
            // is its callback, so accepting the reward returns to the hub.
            EventCompleteView.Initialize(BattleResults, RewardClaimed);
            EventCompleteView.gameObject.SetActiveSafe(true);
            // Setting these to null does not trigger OnRewardSet or OnResultsSet, because both
            // setters act only on non-null values.
            RewardInfo = null;
            BattleResults = null;
        }

        public void OnRewardSet()
        {
            EventCompleteView.RewardInfo = rewardInfo;
        }

        public void OnResultsSet()
        {
            // New results can change what each event displays, so every grid item rebuilds its
            // details.
            for (int i = 0; i < GridItems.Count; ++i)
            {
                GridItems[i].BuildDetails();
            }
        }

        public List<FighterInfo> GetLockedAttackers()
        {
            return LiveEventsService.Instance.GetAttackers();
        }

        public void AbandonMode(Action onSuccess, Action<string> onFail)
        {
            // The analytics event and onSuccess run only after the service clears the locked
            // attackers; a failure is passed straight to onFail.
            LiveEventsService.Instance.ClearAttackers(() =>
            {
                BattleContext.FightOrigin origin = BattleContext.FightOrigin.LiveEvent;
                Analytics.ClydeEventBuilder.ModeEndSendEventCLYDE(origin, true);
                onSuccess();
            }, onFail);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The service may already be gone during teardown, so the subscription is removed only
            // when an instance remains.
            if (LiveEventsService.Instance != null)
            {
                LiveEventsService.Instance.LiveEvents.Disconnect(PopulateLiveEvents);
            }
        }
    }
}
