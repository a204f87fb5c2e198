/*
 * Container variant of a pack reward item: it fills the name from the inventory item's display
 * name and the image from the container when those references are set. On landing, it reports the
 * container as a non-character reward.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.DataAccess;
using Rewired.Integration.UnityUI;
using Jalrivia.Shared.GameDefinitions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Definitions;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardContainerItemView : PackRewardItemView
    {
        public ContainerInfo ContainerInfo { get { return ItemInfo as ContainerInfo; } }

        public override void Initialize()
        {
            base.Initialize();

            // Both UI references are optional; a null reference just skips its update.
            if (ItemName != null)
            {
                ItemName.text = ContainerInfo.InventoryItem.DisplayName;
            }

            if (ItemImage != null)
            {
                ItemImage.sprite = ContainerInfo.GetImage();
            }
        }

        public override void OnItemLanded()
        {
            base.OnItemLanded();

            if (OnShouldDisplayItemInfo != null)
            {
                OnShouldDisplayItemInfo(ItemInfo as IRewardDisplay, IsDuplicate, false);
            }
        }
    }
}
