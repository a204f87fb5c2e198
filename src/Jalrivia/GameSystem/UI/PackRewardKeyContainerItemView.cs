/*
 * Item view for a key container reward. It fills in the name and image from the container when
 * those widgets are assigned. On landing, it requests the item info display with the third
 * argument false.
 */
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardKeyContainerItemView : PackRewardItemView
    {
        public KeyContainerInfo Container { get { return ItemInfo as KeyContainerInfo; } }

        public override void Initialize()
        {
            base.Initialize();

            if (ItemName != null)
            {
                ItemName.text = Container.InventoryItem.DisplayName;
            }

            if (ItemImage != null)
            {
                ItemImage.sprite = Container.GetImage();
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
