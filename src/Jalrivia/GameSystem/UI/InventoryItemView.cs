using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// A base view object intended to display an <see cref="InventoryItemInfo"/> within a grid.
    /// </summary>
    public class InventoryItemView : AnimatedGridItem
    {
        public Text ItemName;
        public Text ItemCount;
        public GameObject ItemCountContainer;
        public Image ItemImage;

        /// <summary>
        /// Gets the <see cref="InventoryItemInfo"/> associated with this <see cref="InventoryItemView"/>
        /// </summary>
        /// <value>The inventory item.</value>
        public InventoryItemInfo ItemInfo
        {
            get { return GridObject as InventoryItemInfo; }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Without a count container there is nothing to show or hide, so the count is left
            // alone.
            if (ItemCountContainer == null)
                return;

            // If the item does not belong to a stack then there is only one (1) in the stack, so we won't need to display it.
            if (ItemInfo != null && ItemInfo.Stack == false)
            {
                ItemCountContainer.SetActiveSafe(false);
                return;
            }

            ItemCountContainer.SetActiveSafe(true);
            // Reached for stacked items and when no item is bound. With no item the count is
            // blank.
            ItemCount.text = (ItemInfo == null) ? string.Empty : ItemInfo.Count.ToString();
        }
    }
}
