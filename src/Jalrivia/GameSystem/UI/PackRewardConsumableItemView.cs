/*
 * Consumable variant of a pack reward item: it fills the name and image from the consumable when
 * those references are set, and on landing reports itself as a non-character reward.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardConsumableItemView : PackRewardItemView
    {
        public ConsumableInfo ConsumableInfo { get { return ItemInfo as ConsumableInfo; } }

        public override void Initialize()
        {
            base.Initialize();

            // Either reference may be unassigned on the prefab; that step is then skipped.
            if (ItemName != null)
            {
                ItemName.text = ConsumableInfo.ConsumableDefinition.Name;
            }

            if (ItemImage != null)
            {
                ItemImage.sprite = ConsumableInfo.GetImage();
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
