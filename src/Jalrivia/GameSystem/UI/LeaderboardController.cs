/*
 * Runs the leaderboard screen. The player picks a statistic (attack or defend victories) and a
 * scope (global, friends or around), and each pick sends two backend requests: one for the table
 * and one single-entry around request for the player's own row. The isLoadingFinished flag acts as
 * a gate so only one refresh starts at a time. RefreshRanks closes it, and it reopens when the
 * grid reports its list refreshed, when a request fails or its reply cannot be read, or when the
 * panel is activated again. Results become LeaderboardPlayerInfo rows pushed into LeaderboardView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.SoundSystem;
using RTLTMPro;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
    public class LeaderboardController : BaseController, IAnimatablePanelFilterItem
    {
        /// <summary>
        /// Selector indexes are cast straight into this enum, so the order matters: index 0 is
        /// Global, 1 is Friends and 2 is Around.
        /// </summary>
        public enum LeaderboardScope
        {
            Global,
            Friends,
            Around,
        }

        /// <summary>
        /// Index 0 selects Attack and 1 selects Defend in OnLeaderboardTypeSelected.
        /// </summary>
        public enum LeaderboardType
        {
            Attack,
            Defend,
        }

        public LeaderboardView View { get; private set; }

        public LeaderboardModel Model { get; private set; }

        public ViewManager ViewManager { get; private set; }

        private LeaderboardType currentLeaderboardType;

        private LeaderboardScope currentLeaderboardScope;

        /// <summary>
        /// Starts open so the first RefreshRanks can run; with the fields at their defaults, the
        /// first request is the Global Attack table.
        /// </summary>
        private bool isLoadingFinished = true;

        void Awake()
        {
            Model = new LeaderboardModel();
            View = GetComponent<LeaderboardView>();

            ViewManager = Singleton<ViewManager>.Instance;

            // Assigned in Awake so the grid can reopen the refresh gate once it has refilled its
            // list.
            View.LeaderboardGrid.ListRefeshComplete = EnableLeaderboard;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Activate(bool wasInActive)
        {
            base.Activate(wasInActive);
        }

        public void RefreshRanks()
        {
            // A call made while a refresh is pending is dropped, not queued: the new selection's
            // label still changes, but its data only loads on a later refresh.
            if (isLoadingFinished)
            {
                isLoadingFinished = false;
                RefreshLeaderboards();

                RefreshPlayerRank();
            }
        }

        public override void UpdateController()
        {
            base.UpdateController();

            View.LeaderboardGrid.UpdateGrid();
        }

        public void RefreshLeaderboards()
        {
            GetLeaderboards(currentLeaderboardScope, currentLeaderboardType);
        }

        public void RefreshPlayerRank()
        {
            // Asks for the single entry around the current player; a result count of one is how
            // the success path knows to fill the player row instead of the table.
            GetLeaderboards(LeaderboardScope.Around, currentLeaderboardType, 1);
        }

        private void GetLeaderboards(LeaderboardScope scope, LeaderboardType type, int maxResultCount = 100, int startPosition = 0)
        {
            // Each call shows the load icon, and whichever of the two requests from RefreshRanks
            // succeeds first hides it again, even if the other is still pending.
            View.UpdateLoadIcon(true);

            string scopeType = null;

            switch (scope)
            {
                case LeaderboardScope.Global:
                    scopeType = "global";
                    break;
                case LeaderboardScope.Around:
                    scopeType = "around";
                    break;
                case LeaderboardScope.Friends:
                    scopeType = "friend";
                    break;
                default:
                    break;
            }

            string leaderboardType = null;

            switch (type)
            {
                case LeaderboardType.Attack:
                    leaderboardType = "DojoAttackingVictories";
                    break;
                case LeaderboardType.Defend:
                    leaderboardType = "DojoDefendingVictories";
                    break;
                default:
                    break;
            }



            // POSTs to the scope-specific path with the statistic name, count and start position
            // in the body; the three callbacks handle a parsed reply, a server error and a failed
            // connection.
            ServiceLocator.Get<BeService>().TypedRequest<LeaderboardResponse>(
                BeMethod.POST,
                "/client/leaderboards/" + scopeType,
                null,
                new Dictionary<string, object>
                {
                    { "statistic_name", leaderboardType },
                    { "max_results_count", maxResultCount },
                    { "start_position", startPosition }
                },
                (TypedBeResponse<LeaderboardResponse>
                    result) =>
                {
                    D.Log(string.Format("Retrieve Leaderboard Success! {0}", result.ResponseCode));
                    // A response that cannot be read still hides the load icon and reopens the
                    // refresh gate.
                    try
                    {
                        // A single-entry reply with an empty list makes the player-row path index
                        // element zero and throw, which lands in the catch below.
                        GetLeaderboardOnSuccess(result.Content.Response.LeaderboardValue, maxResultCount == 1, result.Content.Response.NextReset);
                    }
                    catch(Exception e)
                    {
                        View.UpdateLoadIcon(false);
                        EnableLeaderboard(true);
                        D.Log(e.Message);
                    }
                },
                (BeResponse errResp) =>
                {
                    // A server error reopens the gate at once, even if the other request of the
                    // pair is still running.
                    D.Log(string.Format("Server Responded, But Leaderboard Not Found")); 
                    View.UpdateLoadIcon(false);
                    EnableLeaderboard(true);
                },
                (System.Action retryCallback) =>
                {
                    // Hands the retry action to a try-again dialog so the player can resend the
                    // same request.
                    DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// The one-result around request fills the player's own row from its entry. A table of any
        /// scope replaces the grid contents and resets the grid position to zero.
        /// </summary>
        private void GetLeaderboardOnSuccess(List<LeaderboardPlayer> playerList, bool playerRow, DateTime nextReset)
        {
            var leaderboardList = new List<LeaderboardPlayerInfo>();

            for (int i = 0; i < playerList.Count; ++i)
            {
                leaderboardList.Add(new LeaderboardPlayerInfo(playerList[i].BestFighterValue, playerList[i].PositionValue, playerList[i].DisplayNameValue, playerList[i].StatValue));
            }
                


            // The player-row path does not reopen the gate; only the table's grid refresh does,
            // through ListRefeshComplete.
            if (playerRow)
            {
                View.UpdatePlayerRank(leaderboardList[0]);
            }
            else
            {
                View.LeaderboardGrid.GridTransform.localPosition = Vector3.zero;
                View.LeaderboardGrid.RefreshList(leaderboardList, () => { });
            }

            // Both request kinds store the reset time, so the countdown follows whichever reply
            // arrived last.
            View.UpdateNextReset(nextReset);
            View.UpdateLoadIcon(false);
        }

        private void EnableLeaderboard(bool enabled)
        {
            isLoadingFinished = enabled;
        }

        public void OnClosePressed()
        {
            Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
        }

        public void OnLeaderboardTypeSelected(int nameIndex)
        {
            // An index outside the enum leaves the label empty but still triggers a refresh with
            // that value.
            currentLeaderboardType = (LeaderboardType)nameIndex;

            string typeString = string.Empty;

            switch(currentLeaderboardType)
            {
                case LeaderboardType.Attack:
                    typeString = "DOJO ATTACKING";
                    break;
                case LeaderboardType.Defend:
                    typeString = "DOJO DEFENDING";
                    break;
                default:
                    break;                    
            }

            View.UpdateLeaderboardTypeText(typeString);

            RefreshRanks();
        }

        public void OnLeaderboardTypeEnabled(bool enable)
        {
            View.UpdateLeaderboardTypePanel(enable);
        }

        public void OnLeaderboardTypeToggled()
        {
            View.ToggleLeaderboardTypePanel();
        }

        public void OnLeaderboardScopeSelected(int typeIndex)
        {
            currentLeaderboardScope = (LeaderboardScope)typeIndex;    

            string scopeString = null;

            switch (currentLeaderboardScope)
            {
                case LeaderboardScope.Global:
                    scopeString = "GLOBAL";
                    break;
                case LeaderboardScope.Around:
                    scopeString = "AROUND";
                    break;
                case LeaderboardScope.Friends:
                    scopeString = "FRIENDS";
                    break;
                default:
                    break;
            }

            View.UpdateLeaderboardScopeText(scopeString);

            RefreshRanks();
        }

        public void OnLeaderboardScopeEnabled(bool enable)
        {
            View.UpdateLeaderboardScopePanel(enable);
        }

        public void OnLeaderboardScopeToggled()
        {
            View.ToggleLeaderboardScopePanel();
        }    

        #region IAnimatablePanelFilterItem

        public int FilterType { get; set; }
        public AnimatablePanel AnimatablePanel { get; set; }

        public void InitializeItem()
        {
        }

        public void Activated()
        {
            // A refresh cut short by the panel's hiding (the grid stops filling) never reopens the gate.
            isLoadingFinished = true;
            RefreshRanks();
        }

        public void Deactivated()
        {
        }

        public void Animate(int state)
        {
            // The item counts as activated only when the state equals its FilterType; the panel is
            // then animated with the inverse of that result.
            bool activated = (state == FilterType);
            if (activated)
                Activated();
            else
                Deactivated();

            AnimatablePanel.Animate(!activated);
        }

        #endregion
    }
}
