/*
 * Grid of vault slot items that invokes GridRefreshed with true each time the base grid refreshes
 * its list.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.UI;
using System;

public class VaultSlotItemGrid : FillableGrid<VaultSlotItem>
{
    public Action<bool> GridRefreshed;

    #region Public Methods

    protected override void OnListRefreshed()
    {
        base.OnListRefreshed();
        GridRefreshed(true);
    }

    #endregion
}
