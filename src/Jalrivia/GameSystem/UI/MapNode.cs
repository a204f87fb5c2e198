/*
 * A selectable map grid item that, on Initialize, gets a random stage name and a fixed
 * soft-currency reward table, and announces selection through a static event shared by all nodes.
 */
using Jalrivia.GameSystem.Audio;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using DebugFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class MapNode : FillableGridItem
	{
        string[] levelNames = new string[]
        {
            "s001",
            "s002"
        };

        public Text NodeTitle;
        public RewardInfo RewardInfo { get; set; }
        public List<FighterInfo> FightersForNode = new List<FighterInfo>();

        public string StageName { get; private set; }

        /// <summary>
        /// Static, so one subscriber hears selections from every node and receives the selected
        /// node as the argument.
        /// </summary>
        public static event Action<MapNode> NodeSelectedEvent;

        public override void Initialize()
        {
            // Picks one of levelNames through RandomService, so the stage can change each time
            // Initialize runs.
            StageName = levelNames[RandomService.Instance.Range(0, levelNames.Length)];

            RewardInfo rewardInfo = new RewardInfo();
            // Fixed ranges: win 1300 to 1500, draw 500 to 700, loss 300 to 500.
            rewardInfo.SCWinMin = 1300;
            rewardInfo.SCWinMax = 1500;
            rewardInfo.SCDrawMin = 500;
            rewardInfo.SCDrawMax = 700;
            rewardInfo.SCLossMin = 300;
            rewardInfo.SCLossMax = 500;
            RewardInfo = rewardInfo;
        }

        public virtual void OnNodeSelected()
        {
            if (NodeSelectedEvent != null)
            {
                NodeSelectedEvent(this);
            }
        }
    }
}
