/*
 * Wraps one fighter fragment for display, pairing its fragment definition with a display-only
 * FighterInfo built from the fighter definition. CreateFromProduct resolves both definitions from
 * GameDataStore and returns null if either lookup fails. The two Initialize methods fill reward UI
 * views and read the player's held fragments from FightingService's PlayerInfo to show
 * "held/required" counts against the definition's Count.
 */
using System;
using UnityEngine;

using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Customize;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using ZalviDor.Common;

using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem {
	
	public class FighterFragmentInfo : InventoryItemInfo, IExchangeable, IRewardSummary, IRewardDisplay {
		
		public FighterInfo FighterInfo {get;set;}
		public FragmentInventoryItem FragmentInventoryItem { get { return InventoryItem as FragmentInventoryItem; } }

		public FragmentDefinition FragmentDefinition {get; private set;}
        public IExchangeable Origin { get; set; }

		public string ProductID {get; private set;}

        /// <summary>
        /// invItem defaults to null, which is how CreateFromProduct builds it, so
        /// FragmentInventoryItem is then null too; ProductID is copied from the fragment definition
        /// rather than the inventory item.
        /// </summary>
        public FighterFragmentInfo(FragmentDefinition fragDef, FighterDefinition fighterDef, InventoryItem invItem = null) {
            FighterInfo = new FighterInfo(fighterDef, FighterInfo.AgentTypes.Display);
            InventoryItem = invItem;
            FragmentDefinition = fragDef;
            ProductID = fragDef.ProductId;
        }

        /// <summary>
        /// Attempts to create a FighterFragment from a product for display
        /// /// </summary>
        /// <param name="fragmentProduct">Fragment product.</param>
		public static FighterFragmentInfo CreateFromProduct(FragmentProduct fragmentProduct) {
			GameDataStore gds = GameDataStore.Instance;

            FragmentDefinition fragDef;
			// Two-step lookup: product id to fragment definition, then its FighterMetadataId to
			// fighter definition; a miss at either step falls through to the null return.
			if(gds.FragmentMap.TryGetValue(fragmentProduct.ProductId, out fragDef)) {

                FighterDefinition fighterDef;
					if(gds.FighterMap.TryGetValue(fragDef.FighterMetadataId, out fighterDef)) {

                    return new FighterFragmentInfo(fragDef, fighterDef);
				}
			}

			return null;
		}

        public void InitializeSummaryItem(RewardSummaryItem itemView) {
            itemView.ItemNameContainer.SetActiveSafe(true);
            itemView.ItemName.text = "FRAGMENT";
            itemView.ItemImage.gameObject.SetActiveSafe(false);
            itemView.ItemCount.gameObject.SetActiveSafe(false);
            itemView.CardView.gameObject.SetActiveSafe(false);
            // A new widget is instantiated on every call and parented with worldPositionStays
            // false, so it keeps its prefab-local layout under the anchor.
            itemView.CharacterWidget = UnityEngine.Object.Instantiate<CharacterBuilderSelectFighterWidget>(itemView.CharacterPrefab);
            itemView.CharacterWidget.transform.SetParent(itemView.CharacterAnchor, false);
            itemView.CharacterWidget.FighterInfo = FighterInfo;
            itemView.CharacterWidget.LockImageBackground.gameObject.SetActiveSafe(false);
            
            FightingService fService = FightingService.Instance;
            PlayerInfo player = fService.PlayerInfo;

            // Starts at 1 when the player holds no matching fragment. The loop does not break, so
            // if several entries match, the last one's Count wins.
            float currentCount = 1;
            for (int i = 0; i < player.FighterFragments.Count; ++i) {
                if(player.FighterFragments[i].FighterInfo.FighterDefinition.Id == FighterInfo.FighterDefinition.Id) {
                    currentCount = (float)player.FighterFragments[i].Count;
                }
            }

            // Example: with 7 held and a definition Count of 20 the text reads "7/20"; with none
            // held it reads "1/20".
            int corpus = FragmentDefinition.Count;

            itemView.CharacterWidget.FragmentRatioText.text = string.Format("{0}/{1}", currentCount, corpus); 
            itemView.CharacterWidget.FragmentIcon.gameObject.SetActiveSafe(true);
            itemView.CharacterWidget.ExtraFragmentIcon.gameObject.SetActiveSafe(false);
        }

        public void InitializeRewardDisplay(RewardItemInfoSubView display) {
            display.NameContainer.SetActiveSafe(false);
            display.ItemCountContainer.SetActiveSafe(true);
            display.RarityContainer.SetActiveSafe(true);
            // RarityStrings is indexed directly by the fighter's rarity, so it needs an entry for
            // every rarity value.
            display.RarityText.text = display.RarityStrings[FighterInfo.FighterRarity];

            display.CharacterScrollView.gameObject.SetActiveSafe(true);
            display.CharacterScrollView.FighterInfo = FighterInfo;
            display.RewardCountContainer.SetActiveSafe(true);

            ObservableList<FighterFragmentInfo> fighterFragments = FightingService.Instance.PlayerInfo.FighterFragments;
            for (int i = 0; i < fighterFragments.Count; ++i)
            {
                // Matches on FighterId, whereas the summary view matches on FighterDefinition.Id.
                // If nothing matches, ItemCount keeps its previous text and no sound plays; the
                // sound plays once per matching entry.
                if (fighterFragments[i].FighterInfo.FighterId == FighterInfo.FighterId)
                {
                    FighterFragmentInfo currentFragment = fighterFragments[i];
                    int currentFragmentCount = (int)currentFragment.Count;
                    int requiredFragmentCount = FragmentDefinition.Count;
                    display.ItemCount.text = string.Format("{0}/{1}", currentFragmentCount, requiredFragmentCount);
                    AudioService.Instance.PlaySystemSE("chest_demo02");
                }
            }
        }
	}
}
