/*
 * Grid of StoreItem entries that reports each finished refresh through ListRefeshComplete with
 * true.
 */
using System;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI;
using ZalviDor.Common;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.EventSystem;

public class StoreItemGrid : FillableGrid<StoreItem>
{
    public Action<bool> ListRefeshComplete;

    protected override void OnListRefreshed()
    {
        base.OnListRefreshed();

        // Invoked without a null check, so it must be assigned before the first refresh;
        // StoreView.Initialize sets it.
        ListRefeshComplete(true);
    }
}
