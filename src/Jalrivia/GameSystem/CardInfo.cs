/*
 * Wraps one card definition with its level and offer for inventory, store and reward screens.
 * Instances come from the constructor or from two factories that look the card up in
 * GameDataStore.CardMap and return null when it is missing. Sprite getters build resource names
 * from the lowercased category, GetPowerRating scales rarity by level, and the two Initialize
 * methods set up summary and reward views.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using static ZalviDor.Common.BattleContext;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Definitions;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Utilities;
using ZalviDor.Common;
using TableTop.BattleCore;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class CardInfo : InventoryItemInfo, IExchangeable, IRewardSummary, IRewardDisplay
	{
        public static int InvalidCardId = -1;

        public int CardId { get; set; }

        public CardDefinition CardDefinition { get; set; }

        public Offer CardOffer { get; set; }

        public ObservableValue<bool> CardInfoUpdated = new ObservableValue<bool>();

        public IExchangeable Origin { get; set; }

		public string ProductID { get; private set; }

        /// <summary>
        /// Level starts at 0, and ProductID stays null unless CreateFromProduct sets it.
        /// </summary>
        public CardInfo( CardDefinition definition )
        {
            CardDefinition  = definition;
            CardId          = definition.Id;
        }

        public int Level { get; set; }

        public static CardInfo CreateFromProduct( CardProduct cardProduct )
        {
            GameDataStore gameDataStore = GameDataStore.Instance;
            CardDefinition definition   = null;
            // MetadataId is converted to an int card id; a value that cannot be converted throws
            // here rather than reaching the null return.
            int metaDataId              = Convert.ToInt32( cardProduct.MetadataId );

            if( gameDataStore.CardMap.TryGetValue( metaDataId, out definition ) )
            {
                return new CardInfo( definition ) { ProductID = cardProduct.ProductId };
            }

            return null;
        }

        /// <summary>
        /// Copies only CardId; CardDefinition, Level, CardOffer and ProductID keep their current
        /// values.
        /// </summary>
        public void CopyFrom( CardInfo other )
        {
            CardId = other.CardId;
        }

        public static CardInfo FromOutgameId( int id )
        {
            CardDefinition definition   = null;

            if( GameDataStore.Instance.CardMap.TryGetValue( id, out definition ) )
            {
                return new CardInfo( definition );
            }

            return null;
        }

        public Sprite GetBackground()
        {
            // The five sprite getters share the category-based name and differ only in prefix and
            // suffix, such as front_, icon_ or _banner.
            return UIResourceService.Instance.GetCardImage($"front_{CardDefinition.GetCategoryStringLower()}");
        }

        public Sprite GetBorderImage()
        {
            return UIResourceService.Instance.GetCardImage($"front_{CardDefinition.GetCategoryStringLower()}_banner");
        }

        public Sprite GetCategoryImage()
        {
            return UIResourceService.Instance.GetCardImage($"icon_{CardDefinition.GetCategoryStringLower()}");
        }

        public Sprite GetShowcaseBackgroundImage()
        {
            return UIResourceService.Instance.GetCardImage($"color_{CardDefinition.GetCategoryStringLower()}");
        }

        public Sprite GetBackBackground()
        {
            return UIResourceService.Instance.GetCardImage($"back_{CardDefinition.GetCategoryStringLower()}");
        }

        /// <summary>
        /// Get the PowerRating based on current card rarity and level
        /// It uses (Rarity + 1) * CARD_RATING_RARITY_MODIFIER * Level to determine the Power Rating
        /// by utilizing the Rarity indicator we have from metadata
        /// the Rarity value here starts from 0
        /// </summary>
        /// <returns></returns>
        public int GetPowerRating()
        {
            // The float constant is truncated to an int, so 2.9 gives 2.
            int rarityModifier = (int)GameDataStore.Instance.ConstantsFloatMap["CARD_RATING_RARITY_MODIFIER"].Value;

            // Level is raised to at least 1. With rarity 2, modifier 5 and level 0 the rating is 3
            // * 1 * 5 = 15, and at level 4 it is 60.
            return ( CardDefinition.Rarity + 1 ) * Mathf.Max( Level, 1 ) * rarityModifier;
        }

        public void InitializeSummaryItem( RewardSummaryItem itemView )
        {
            itemView.ItemNameContainer.SetActiveSafe( true );
            itemView.ItemName.text = CardDefinition.Name;
            itemView.ItemImage.gameObject.SetActiveSafe( false );
            itemView.ItemCount.gameObject.SetActiveSafe( false );
            // Set before Initialize is called on the view.
            itemView.CardView.GridObject = this;
            itemView.CardView.Initialize();
        }

        public void InitializeRewardDisplay( RewardItemInfoSubView display )
        {
            display.NameContainer.SetActiveSafe( false );
            display.ItemCountContainer.SetActiveSafe( false );
            display.CharacterScrollView.gameObject.SetActiveSafe( false );
            display.RarityContainer.SetActiveSafe( false );
            // Formats the view's current text, filling its placeholder with ESSENCE. Once
            // replaced, the placeholder is gone, so a later call on the same view leaves the text
            // unchanged.
            display.CallToActionText.text = string.Format( display.CallToActionText.text, "ESSENCE" );
            display.CallToActionContainer.SetActiveSafe( true );
            display.DuplicateText.gameObject.SetActiveSafe( false );
            display.RewardCountContainer.SetActiveSafe( true );

            AudioService.Instance.PlaySystemSE( "chest_demo01" );
        }
	}
}
