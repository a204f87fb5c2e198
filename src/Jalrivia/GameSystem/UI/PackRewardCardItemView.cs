/*
 * Card variant of a pack reward item. After the base setup, it shows the card name, takes its
 * rarity from the card definition and shows the duplicate label when flagged. It then hands the
 * card to its CardView. On landing, it reports the card as a non-character reward.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.GameDefinitions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Definitions;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardCardItemView : PackRewardItemView
    {
        public CharacterRarityWidget RarityStars;
        public Image CategoryImage;
        public Text DuplicateText;
        public CardView CardView;
        public Color[] CategoryColors;

        public CardInfo CardInfo { get { return ItemInfo as CardInfo; } }
        public FighterInfo FighterInfo { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            ItemName.text = CardInfo.CardDefinition.Name;
            // RarityValue indexes the base class's falling and landing particle arrays, so it must
            // be set here, before the controller starts the fall.
            RarityValue = CardInfo.CardDefinition.Rarity;
            // PackRewardController sets IsDuplicate before calling Initialize, so the value is
            // already valid here.
            DuplicateText.gameObject.SetActive(IsDuplicate);
            CardView.GridObject = CardInfo;
            CardView.Initialize();
        }

        void ImageLoaded(Sprite sprite)
        {
            this.ItemImage.sprite = sprite;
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
