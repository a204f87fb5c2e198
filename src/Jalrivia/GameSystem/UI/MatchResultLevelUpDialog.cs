/*
 * Shows a level-up dialog with the new level and the rewards from the newest inbox message.
 * SetRewards takes the last inbox entry and resolves its product from the player's catalog.
 * InstantiateRewards then turns that product into MatchResultItemInfo entries, recursing through
 * HandleBundle for bundles. The collected rewardItem list is handed to Grid for display.
 * Initialize starts this, and the list is cleared on each run.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Views.Components;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace Jalrivia.GameSystem.UI
{
    public class MatchResultLevelUpDialog : BaseMonoBehaviour
    {
        public MatchResultItemGrid Grid;
        public Text LevelText;

        /// <summary>
        /// Shared accumulator that InstantiateRewards and HandleBundle fill during one SetRewards
        /// call.
        /// </summary>
        private List<MatchResultItemInfo> rewardItem = new List<MatchResultItemInfo>();

        public void Initialize(int newLevel)
        {
            LevelText.text = newLevel.ToString();
            SetRewards();
        }


        public void SetRewards()
        {
            // Only the last inbox message is considered. LastOrDefault yields null for an empty
            // inbox, and GetProductData turns that into no rewards.
            InboxMessageModel lastItem = InboxService.Instance.InboxList.LastOrDefault();
            Product product = GetProductData(lastItem);
            // Cleared before filling so repeated calls do not carry over entries from earlier
            // rewards.
            rewardItem.Clear();
            if (product != null)
            {
                InstantiateRewards(product);
                Grid.RefreshList(rewardItem, () => { }, null, -1, true);

            }

        }

        private Product GetProductData(InboxMessageModel messageModel)
        {
            // Messages whose content type is not Reward yield null, so they produce no grid
            // refresh.
            if (messageModel != null && messageModel.ContentTye == InboxMessageModel.MessageContent.Reward)
            {
                return FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(messageModel.Payload.Id);
            }
            return null;
        }

        /// <summary>
        /// Maps a product to display entries by ProductClass. Currency bundles use their Quantity
        /// cast to int; fighters, powerups and fragments count as 1; bundles expand into their
        /// contents. Other classes only log a warning.
        /// </summary>
        private void InstantiateRewards(Product prod)
        {
            switch (prod.ProductClass)
            {
                case Product.Class.CurrencyBundle:
                {
                    CurrencyBundle curr = (CurrencyBundle)prod;
                    rewardItem.Add(GetMatchResultItemInfo(curr, (int)curr.Quantity));
                    break;
                }
                case Product.Class.Fighter:
                {
                    FighterProduct fPrd = (FighterProduct)prod;
                    rewardItem.Add(GetMatchResultItemInfo(fPrd, 1));
                    break;
                }
                case Product.Class.Powerup:
                {
                    PowerupProduct pu = (PowerupProduct)prod;
                    rewardItem.Add(GetMatchResultItemInfo(pu, 1));
                    break;
                }
                case Product.Class.Fragment:
                {
                    FragmentProduct frag = (FragmentProduct)prod;
                    rewardItem.Add(GetMatchResultItemInfo(frag, 1));
                    break;
                }
                    case Product.Class.WazaBundle:
                    {
                        // WazaBundle products ignore the product's own data and always add one
                        // fixed entry with a constant id and sprite name and quantity 1.
                        MatchResultItemInfo randomFragment = new MatchResultItemInfo("random_character_fragment", "IconFragBronzeWater", 1);

                        rewardItem.Add(randomFragment);
                        break;
                    }
                case Product.Class.Bundle:
                {
                    HandleBundle(prod);
                    break;
                }
                default:
                    D.Warn($"class: {prod.ProductClass.ToString()}, id: {prod.ProductId} not supported, ");
                    break;
            }
        }

        /// <summary>
        /// Looks up display metadata by product id. When the id has no entry, it logs a warning and
        /// returns null instead of an item.
        /// </summary>
        private MatchResultItemInfo GetMatchResultItemInfo(Product prod, int quantity)
        {
            CatalogMetadataDefinition product = null;
			MatchResultItemInfo item = null;
			if (DataAccess.GameDataStore.Instance.CatalogMetaMap.TryGetValue(prod.ProductId, out product))
            {
				item = new MatchResultItemInfo(prod.ProductId, product.SpriteName, quantity);

            }
            else
            {
                D.Warn($"class: {prod.ProductClass.ToString()}, id: {prod.ProductId} not supported, ");
            }
           
			return item;
            
        }

        /// <summary>
        /// Walks the bundle contents. Product entries are looked up in the catalog and fed back
        /// into InstantiateRewards, so nested bundles expand recursively. Currency entries are
        /// added directly with their quantity cast to int.
        /// </summary>
        private void HandleBundle(Product prod)
        {
            Bundle bun = (Bundle)prod;

            for (int i = 0; i < bun.Contents.Count; ++i)
            {
                // Type checks use exact GetType equality, so content of any other type, including
                // subclasses, is skipped.
                if (bun.Contents[i].GetType() == typeof(Bundle.ContentProduct))
                {
                    Bundle.ContentProduct content = (Bundle.ContentProduct)bun.Contents[i];
                    InstantiateRewards(FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(content.ProductId));
                    continue;
                }
                if (bun.Contents[i].GetType() == typeof(Bundle.ContentCurrency))
                {
                    Bundle.ContentCurrency content = (Bundle.ContentCurrency)bun.Contents[i];
                    // The currency metadata is indexed directly rather than through TryGetValue,
                    // so the id is expected to be present in CatalogMetaMap.
                    CatalogMetadataDefinition currency = DataAccess.GameDataStore.Instance.CatalogMetaMap[content.Id];
                    MatchResultItemInfo info = new MatchResultItemInfo(content.Id, currency.SpriteName, (int)content.Quantity);
                    rewardItem.Add(info);
                    continue;
                }
            }
        }
    }

}
