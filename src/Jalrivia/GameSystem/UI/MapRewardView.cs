/*
 * Shows a pending reward through the pack-opening flow and reports back through a callback once
 * the player accepts it.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using ZalviDor.Common;
using System;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class MapRewardView : BaseMonoBehaviour
    {
        private MapController mapController = null;
        public RewardInfo RewardInfo { get; set; }
        public Action RewardClaimed { get; set; }

        public void Initialize(BattleResults results, Action rewardClaimed)
        {
            mapController = Singleton<ViewManager>.Instance.GetPanel("pMap").GetComponent<MapController>();
            RewardClaimed = rewardClaimed;

            // Without a reward nothing is shown and RewardClaimed is never invoked, so the caller
            // stays on its current panel.
            if (RewardInfo == null)
            {
                return;
            }

            PackOpeningController.ShowPackOpening(RewardInfo, RewardAccepted);
            // Cleared after being handed to the pack opening so a later Initialize won't show it
            // again.
            RewardInfo = null;
        }

        void RewardAccepted()
        {
            if (RewardClaimed != null)
            {
                RewardClaimed();
            }
        }
    }
}
