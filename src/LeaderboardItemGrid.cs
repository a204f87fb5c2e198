/*
 * Leaderboard table grid that reports true through ListRefeshComplete after each list refresh,
 * which reopens LeaderboardController's refresh gate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.UI;

public class LeaderboardItemGrid : FillableGrid<LeaderboardItem>
{
    public Action<bool> ListRefeshComplete;

    protected override void OnListRefreshed()
    {
        base.OnListRefreshed();

        ListRefeshComplete(true);
    }
}
