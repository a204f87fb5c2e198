/*
 * Currency variant of a pack reward item: it shows the bundle's display name, image and quantity,
 * and on landing reports the bundle as a non-character reward.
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
    public class PackRewardCurrencyItemView : PackRewardItemView
    {
        public CurrencyBundleInfo BundleInfo { get { return ItemInfo as CurrencyBundleInfo; } }

        public override void Initialize()
        {
            base.Initialize();

            // Unlike the consumable and container views, these references are used without null
            // checks, so the prefab must assign all three.
            ItemName.text = BundleInfo.DisplayName;
            ItemImage.sprite = BundleInfo.GetImage();
            ItemCount.text = BundleInfo.Quantity.ToString();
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
