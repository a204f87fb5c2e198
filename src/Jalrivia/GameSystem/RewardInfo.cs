/*
 * Converts a list of grant responses into per-type lists of *Info objects describing what the
 * player received. Initialize takes PlayerInfo from the FightingService found through
 * ServiceLocator and clears every list. For non-null input, each grant's product is then resolved
 * in PlayerInfo.Catalog and passed to every Grant* helper, each acting only when the product casts
 * to its type. Each grant's chain of origins becomes linked IExchangeable objects attached to what
 * is produced. Card and fighter grants also send analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Analytics;

namespace Jalrivia.GameSystem
{
    public class RewardInfo
    {
        /// <summary>
        /// NumTypes is the last member, so its integer value, 4, equals the count of members before
        /// it.
        /// </summary>
        public enum RewardType
        {
            Card,
            Fighter,
            FighterFragment,
            Consumable,
            NumTypes,
        }
        
        public enum RewardOrigin
        {
            None,
            MatchResult,
            Container,
            Store,
            Healing,
            Recycling,
            Crafting,
            Achievement,
            DojoDefense,
        }

        public RewardOrigin Origin {get;set;}
        public string ProductId {get;set;}

        public List<CardInfo> Cards = new List<CardInfo>();
        public List<FighterInfo> Fighters = new List<FighterInfo>();
        public List<FighterFragmentInfo> FighterFragments = new List<FighterFragmentInfo>();
        public List<ConsumableInfo> Consumables = new List<ConsumableInfo>();
        public List<ContainerInfo> Containers = new List<ContainerInfo>();
        public List<CurrencyBundleInfo> CurrencyBundles = new List<CurrencyBundleInfo>();
        public List<BundleInfo> Bundles = new List<BundleInfo>();
        public List<KeyContainerInfo> KeyContainers = new List<KeyContainerInfo>();
        public List<ContainerBundleInfo> ContainerBundles = new List<ContainerBundleInfo>();

        // Match Earnings
        public int SCWinMin;
        public int SCWinMax;
        public int SCLossMin;
        public int SCLossMax;
        public int SCDrawMin;
        public int SCDrawMax;
        /// <summary>
        /// Initialize leaves these match fields, Origin and ProductId untouched, so a reused
        /// instance keeps earlier values until they are set again.
        /// </summary>
        public int SCActual;
        public int HCActual;

        /// <summary>
        /// Assigned in Initialize. The Grant* helpers and CreateOriginExchangeable dereference it,
        /// so they depend on Initialize running first.
        /// </summary>
        private PlayerInfo playerInfo = null;

        /// <summary>
        /// Initializes the RewardInfo from a reward list
        /// </summary>
        /// <param name="rewards">The Reward List</param>
        public void Initialize(List<GrantResponse> rewards)
        {
            FightingService fightingService = ServiceLocator.Get<FightingService>();
            playerInfo = fightingService.PlayerInfo;

            Cards.Clear();
            Fighters.Clear();
            FighterFragments.Clear();
            Consumables.Clear();
            Containers.Clear();
            CurrencyBundles.Clear();
            Bundles.Clear();
            KeyContainers.Clear();
            ContainerBundles.Clear();

            // Null rewards leave every list empty, so HasRewards returns false.
            if (rewards != null)
            {
                GrantRewards(rewards);
            }            
        }

        /// <summary>
        /// Only these seven lists are counted, so a result holding only Bundles or KeyContainers
        /// reports false.
        /// </summary>
        public bool HasRewards()
        {
            return Fighters.Count > 0 || 
                Consumables.Count > 0 || 
                Cards.Count > 0 || 
                FighterFragments.Count > 0 || 
                Containers.Count > 0 ||
                ContainerBundles.Count > 0 ||
                CurrencyBundles.Count > 0;
        }
        
        #region Grumble
        
        /// <summary>
        /// Grants 'this' rewards to the current user (super generic)
        /// </summary>
        private void GrantRewards(List<GrantResponse> rewards)
        {
            foreach (var reward in rewards) {
                var product = playerInfo.Catalog.FindProductWithId<Product>(reward.ItemId);
                var originExchangeable = CreateOriginExchangeable(reward.Origin);

                // The `as` casts yield null on a type mismatch, and each helper ignores null. A
                // product therefore lands in whichever lists its runtime type matches.
                GrantCurrency(product as CurrencyBundle, originExchangeable);
                // Fighters take the whole grant rather than the product, because the player's
                // existing fighter instance is looked up by the grant's instance id.
                if (product is Jalrivia.Shared.GameAPIService.StoreAPI.FighterProduct) {
                    GrantFighter(reward, originExchangeable);
                }
                GrantFighterFragment(product as FragmentProduct, originExchangeable);
                GrantConsumable(product as PowerupProduct, originExchangeable);
                GrantCard(product as CardProduct, originExchangeable);
                GrantContainer(product as TimeLockedContainer, originExchangeable);
                GrantBundle(product as Bundle, originExchangeable);
                GrantContainerBundle(product as ContainerBundle, originExchangeable);
                GrantKeyContainer(product as KeyContainer, originExchangeable);
            }
        }

        /// <summary>
        /// a sink function for converting the meta origins of the reward into *Info classes; recursive
        /// </summary>
        /// <param name="rewardOrigin"></param>
        /// <returns></returns>
        private IExchangeable CreateOriginExchangeable(GrantResponse rewardOrigin)
        {
            // Builds the origin chain recursively, ending when an Origin is null. For example, a
            // grant from a fragment that itself came from a fighter yields a fragment info whose
            // Origin is a fighter info whose Origin is null. Origin fighters are new display
            // agents, not the player's instances.
            if (rewardOrigin == null) {
                return null;
            }

            IExchangeable originExchangeable = null;
            switch (rewardOrigin.GetProductClass()) {
                case Product.Class.Fighter:
                    originExchangeable = FighterInfo.CreateFromProduct(playerInfo.Catalog.FindProductWithId<FighterProduct>(rewardOrigin.ItemId), FighterInfo.AgentTypes.Display);
                    break;
                case Product.Class.Fragment:
                    originExchangeable = FighterFragmentInfo.CreateFromProduct(playerInfo.Catalog.FindProductWithId<FragmentProduct>(rewardOrigin.ItemId));
                    break;
                case Product.Class.Card:
                    originExchangeable = CardInfo.CreateFromProduct(playerInfo.Catalog.FindProductWithId<CardProduct>(rewardOrigin.ItemId));
                    break;
                case Product.Class.Powerup:
                    originExchangeable = ConsumableInfo.CreateFromProduct(playerInfo.Catalog.FindProductWithId<PowerupProduct>(rewardOrigin.ItemId));
                    break;
                default:
                    // Any other product class throws, aborting Initialize part way. The lists were
                    // already cleared and then hold only the grants processed so far.
                    throw new Exception("Could not create origin *Info class for " + rewardOrigin.ItemClass);
            }

            originExchangeable.Origin = CreateOriginExchangeable(rewardOrigin.Origin); // recurse!
            return originExchangeable;
        }

        private void GrantCurrency(CurrencyBundle product, IExchangeable origin)
        {
            if (product != null) {
                CurrencyBundles.Add(new CurrencyBundleInfo(product) { Origin = origin });
            }
        }

        /// <summary>
        /// The player's existing FighterInfo with the granted instance id is reused, so
        /// PlayerInfo.Fighters must already contain it; otherwise nothing is added and no event is
        /// sent. Setting Origin also changes that shared object in PlayerInfo.
        /// </summary>
        private void GrantFighter(GrantResponse reward, IExchangeable origin)
        {
            // have to make sure we grab the actual fighter instance here.
            var fighter = playerInfo.Fighters.FirstOrDefault(f => { return f.InventoryItem != null && f.InventoryItem.InstanceId == reward.ItemInstanceId; });
            
            if (fighter != null) {
                fighter.Origin = origin;
                Fighters.Add(fighter);

				// Analytics
				ClydeEventBuilder.UnlockCharacterSendEventCLYDE(fighter, "Reward");
            }
        }

        private void GrantFighterFragment(FragmentProduct fragmentProduct, IExchangeable origin)
        {
            if (fragmentProduct != null) {
                FighterFragmentInfo fragmentInfo = FighterFragmentInfo.CreateFromProduct(fragmentProduct);
                if (fragmentInfo != null) {
                    fragmentInfo.Origin = origin;
                    FighterFragments.Add(fragmentInfo);
                }
            }
        }

        private void GrantConsumable(PowerupProduct powerupProduct, IExchangeable origin)
        {
            if (powerupProduct != null) {
                ConsumableInfo consumableInfo = ConsumableInfo.CreateFromProduct(powerupProduct);
                if (consumableInfo != null) {
                    consumableInfo.Origin = origin;
                    Consumables.Add(consumableInfo);
                }
            }
        }

        private void GrantCard(CardProduct cardProduct, IExchangeable origin)
        {
            if (cardProduct != null) {
                CardInfo cardInfo = CardInfo.CreateFromProduct(cardProduct);
                if (cardInfo != null) {
                    cardInfo.Origin = origin;
                    Cards.Add(cardInfo);

                    // Analytics
                    string unlockReason = "Reward";
                    // Origin takes precedence: a card with any origin is reported as
                    // Fighter_Exchange even if its definition is initial. Only cards without an
                    // origin check IsInitial; all others report Reward.
                    if (origin != null) {
                        unlockReason = "Fighter_Exchange";

                    } else if (cardInfo.CardDefinition.IsInitial) {
                        unlockReason = "InitialDeck";
                    }
                    ClydeEventBuilder.UnlockCardSendEventCLYDE(cardInfo, unlockReason);
                }
            }
        }

        private void GrantContainer(TimeLockedContainer containerProduct, IExchangeable origin)
        {
            if (containerProduct != null) {
                ContainerInfo containerInfo = ContainerInfo.CreateFromProduct(containerProduct);
                if (containerInfo != null) {
                    containerInfo.Origin = origin;
                    Containers.Add(containerInfo);
                }
            }
        }
 
        private void GrantKeyContainer(KeyContainer keyProduct, IExchangeable origin)
        {
            if (keyProduct != null) {
                KeyContainerInfo containerInfo = KeyContainerInfo.CreateFromProduct(keyProduct);
                if (containerInfo != null) {
                    containerInfo.Origin = origin;
                    KeyContainers.Add(containerInfo);
                }
            }
        }

        private void GrantBundle(Bundle bundleProduct, IExchangeable origin)
        {
            // The class check leaves out products that cast to Bundle but report a different
            // ProductClass.
            if (bundleProduct != null && bundleProduct.ProductClass == Product.Class.Bundle) {
                BundleInfo bundleInfo = BundleInfo.CreateFromProduct(bundleProduct);
                if (bundleInfo != null) {
                    bundleInfo.Origin = origin;
                    Bundles.Add(bundleInfo);
                }
            }
        }

        private void GrantContainerBundle(ContainerBundle containerBundleProduct, IExchangeable origin)
        {
            if (containerBundleProduct != null) {
                ContainerBundleInfo containerBundleInfo = ContainerBundleInfo.CreateFromProduct(containerBundleProduct);
                if (containerBundleInfo != null) {
                    containerBundleInfo.Origin = origin;
                    ContainerBundles.Add(containerBundleInfo);
                }
            }
        }

        #endregion
    }
}
