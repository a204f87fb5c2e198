using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Views.Components;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// A grid container specifically for use with the <see cref="InventoryModel.InventoryType"/>
    /// </summary>
    public class InventoryGrid : FillableGrid<FillableGridItem>
    {
        /// <summary>
        /// The inventory type of the items displayed in this grid
        /// </summary>
        public InventoryModel.InventoryType InventoryType;
        public Outline SelectedOutline;

        /// <summary>
        /// Activates the grid making it visible and also toggles on the selected highlight.
        /// </summary>
        /// <param name="enable"></param>
        public void Activate(bool enable)
        {
            // The outline follows the grid's active state, so the highlight is on exactly when the
            // grid is visible.
            gameObject.SetActiveSafe(enable);
            if (SelectedOutline != null)
                SelectedOutline.enabled = enable;
        }

        /// <summary>
        /// Refreshes the grid and re-populates it with inventory items from the player model.
        /// </summary>
        /// <param name="playerInfo"></param>
        /// <param name="onRefreshed"></param>
        public void Refresh(PlayerInfo playerInfo, Action onRefreshed)
        {
            switch(InventoryType)
            {
                case InventoryModel.InventoryType.Container:
                    // Duplicate containers are dropped before filling, keeping the order of first
                    // appearance. Any other inventory type falls through without refreshing and
                    // without calling onRefreshed.
                    RefreshList(playerInfo.Containers.Distinct().ToList(), onRefreshed);
                    break;
            }
        }
    }
}
