/*
 * Keeps the player's fighters, fighter fragments, consumables and containers, along with the
 * chosen active fighter, all rebuilt from inventory item lists. Each Add* method clears its
 * collection and turns each inventory item into an *Info object by looking up a definition in a
 * GameDataStore map. Items whose key has no definition are dropped. Fighters also receive HP,
 * boost and progression data from a dictionary of characters keyed by inventory instance id.
 * Catalog must be assigned before boosts are applied, and GameDataStore must be loaded before the
 * constructor runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.DataAccess;
using Character = Jalrivia.GameSystem.Services.FightingService.Character;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Analytics;

namespace Jalrivia.GameSystem
{
    public class PlayerInfo
    {
        /// <summary>
        /// Field initializers run before this body, so ActiveFighterId already holds its stored
        /// value here. A value of -1 is the default given to the PersistentValue, meaning nothing
        /// was saved. The id then falls back to the first key enumerated from FighterMap, and
        /// First() throws if that map is empty.
        /// </summary>
        public PlayerInfo()
        {
            PlayerDataInitializationComplete = new ObservableValue<bool>();
            PlayerDataInitializationComplete.Value = false;
            ActiveFighter = new ObservableValue<FighterInfo>();
            Inventory = new ObservableValue<Jalrivia.Shared.GameAPIService.InventoryAPI.Inventory>();
            Containers = new ObservableList<ContainerInfo>();

            /*
             * If the activeFighterId has never been set, set as default meta data id.
             */
            ActiveFighterId.Value = ActiveFighterId.Value != -1 ? ActiveFighterId.Value : GameDataStore.Instance.FighterMap.Keys.First();
        }

        public ObservableValue<bool> PlayerDataInitializationComplete {get; set;}
        public ObservableValue<FighterInfo> ActiveFighter { get; set; }
        public ObservableValue<Jalrivia.Shared.GameAPIService.InventoryAPI.Inventory> Inventory {get; set;}
        public List<Offer> Offers;
        
        public ObservableList<ContainerInfo> Containers = new ObservableList<ContainerInfo>();
        public ObservableList<FighterInfo> Fighters = new ObservableList<FighterInfo>();
        public ObservableList<FighterFragmentInfo> FighterFragments = new ObservableList<FighterFragmentInfo>();
        public List<ConsumableInfo> Consumables = new List<ConsumableInfo>();
        public Dictionary<int, int> FeaturedPurchaseCount = new Dictionary<int, int>();
        public List<AchievementInfo> Achievements = new List<AchievementInfo>();

        /// <summary>
        /// Stored under a fixed key in DataStore.Secure with -1 as default, so the choice outlives
        /// this object. In this class, only the constructor and SetActiveFighter write it.
        /// </summary>
        public PersistentValue<int> ActiveFighterId = new PersistentValue<int>(DataStore.Secure, "PLAYER.ACTIVE_FIGHTER_ID", -1);
        /// <summary>
        /// Not assigned in this class. It must be set before any boost expiry is computed, and
        /// RewardInfo resolves granted products through it.
        /// </summary>
        public ICatalog Catalog;

        /// <summary>
        /// Rebuilds Fighters from scratch, so fighters absent from the new list disappear. Items
        /// without a FighterDefinition are skipped inside AddFighter, so Fighters.Count can be
        /// lower than the input count.
        /// </summary>
        public void AddFighters(
            List<FighterInventoryItem> fighterInventoryItems,
            Dictionary<string, Character> charactersInfo)
        {
            Fighters.Clear();
            // Add the rest of the fighters.
            for (int i = 0; i < fighterInventoryItems.Count; i++)
            {
                AddFighter(fighterInventoryItems[i], charactersInfo);
            }
        }

        /// <summary>
        /// Returns null, and adds nothing, when the metadata id has no FighterDefinition. Otherwise
        /// HP, boost and progression are applied before the fighter enters Fighters. A null
        /// charactersInfo is tolerated by all three setters.
        /// </summary>
        public FighterInfo AddFighter(FighterInventoryItem fighterInventoryItem, 
            Dictionary<string, Character> charactersInfo)
        {
            GameDataStore gameDataStore = GameDataStore.Instance;
            FighterDefinition fighterDefinition = null;
            FighterInfo fighterInfo = null;

            // Numeric FighterMap key taken from the item's metadata id. A value Convert.ToInt32
            // cannot convert throws here instead of being skipped.
            int isItConvertable = Convert.ToInt32(fighterInventoryItem.MetadataId);
            if (gameDataStore.FighterMap.TryGetValue(isItConvertable, out fighterDefinition)) {
                fighterInfo = FighterInfo.CreatePlayerFighter(fighterDefinition, fighterInventoryItem);
                // The HP of the fighter is not available when retrieving the characters list, so we need
                // to try to get them again, this time from the character sheet endpoint.
                SetFighterHP(fighterInfo, charactersInfo);
                SetFighterBoost(fighterInfo, charactersInfo);
                SetFighterProgression(fighterInfo, charactersInfo);

                //Add the fighter to the list
                Fighters.Add(fighterInfo);
            }
            return fighterInfo;
        }

        /// <summary>
        /// Copies current HP, knockout state, timestamp, max HP and regen rate when the fighter's
        /// instance id is in charactersInfo. Otherwise, or for null arguments, the fighter keeps
        /// the values it was created with.
        /// </summary>
        public void SetFighterHP(FighterInfo fighterInfo, Dictionary<string, Character> charactersInfo)
        {
            if (fighterInfo != null)
            {
                string instanceID = fighterInfo.InventoryItem.InstanceId;
                if (charactersInfo != null && charactersInfo.ContainsKey(instanceID))
                {
                    fighterInfo.FighterHPCurrent = charactersInfo[instanceID].Health.HP;
                    fighterInfo.FighterKnockedOut = charactersInfo[instanceID].Health.IsKnockedOut;
                    fighterInfo.FighterTimeStamp = charactersInfo[instanceID].Health.TimeStamp;
                    fighterInfo.FighterHPMax = charactersInfo[instanceID].CachedInfo.MaxHP;
                    fighterInfo.FighterHpRegenRate = charactersInfo[instanceID].CachedInfo.RegenRate;
                }
            }
        }
        /// <summary>
        /// Applies each boost listed for this instance through the overload below. Every call
        /// overwrites the same two fields, so a character with several boosts ends up holding only
        /// the last one enumerated.
        /// </summary>
        public void SetFighterBoost(FighterInfo fighterInfo, Dictionary<string, Character> charactersInfo)
        {
            if (fighterInfo != null)
            {
                string instanceID = fighterInfo.InventoryItem.InstanceId;

                if (charactersInfo != null && charactersInfo.ContainsKey(instanceID))
                {
                    foreach (var item in charactersInfo[instanceID].Boosts)
                    {
                        string productId = item.Key;
                        SetFighterBoost(fighterInfo, productId, item.Value.TimeStamp);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the dictionary overload, this has no null check, so fighterInfo must be non-null
        /// and Catalog must be set.
        /// </summary>
        public void SetFighterBoost(FighterInfo fighterInfo, string boostProductId, long timeStamp)
        {
            fighterInfo.BoostProductId = boostProductId;

            fighterInfo.BoostExpirationTimeStamp = GetBoostExpirationTime(boostProductId, timeStamp);
        }

        /// <summary>
        /// Adds the product's duration, converted to milliseconds in 64-bit arithmetic, to the
        /// start timestamp. For example, a 30-minute product started at 1,000,000 expires at
        /// 1,000,000 + 30 × 60 × 1000 = 2,800,000.
        /// </summary>
        private long GetBoostExpirationTime(string boostProductId, long timeStamp)
        {
            TimedPowerupProduct timedPowerupProduct = Catalog.FindProductWithId<TimedPowerupProduct>(boostProductId);
            long millisecondDuration = (long)timedPowerupProduct.DurationMinutes * 60 * 1000;
            return timeStamp + millisecondDuration;
        }


        /// <summary>
        /// Unlike HP and boosts, a fighter missing from charactersInfo still gets progression via
        /// SetInitialProgress. As a result, every fighter created by AddFighter has progression
        /// data.
        /// </summary>
        public void SetFighterProgression(FighterInfo fighterInfo, Dictionary<string, Character> charactersInfo)
        {
            if (fighterInfo != null)
            {
                string instanceID = fighterInfo.InventoryItem.InstanceId;
                if (charactersInfo != null && charactersInfo.ContainsKey(instanceID))
                {
                    FighterProgressionService.SetProgressFromCharacterInfo(fighterInfo, charactersInfo[instanceID]);
                }
                else
                {
                    FighterProgressionService.SetInitialProgress(fighterInfo);
                }
            }
        }

        /// <summary>
        /// Grabs the fragments from inventory and stores them and their definitions
        /// </summary>
        public void AddFighterFragments(List<FragmentInventoryItem> fragmentInventoryItems)
        {
            GameDataStore gameDataStore = GameDataStore.Instance;

            // The clear and all adds happen between StopUpdate and StartUpdate. Further changes to
            // this rebuild belong inside that pair.
            FighterFragments.StopUpdate();
            FighterFragments.Clear();
            for (int i = 0; i < fragmentInventoryItems.Count; i++)
            {
                FragmentInventoryItem fragmentInventoryItem = fragmentInventoryItems[i];
                FighterDefinition fighterDefinition = null;
                FragmentDefinition fragmentDefinition = null;

                // Both lookups must succeed: the fragment definition by product id, then its
                // fighter by the numeric FighterMetadataId. A fragment whose fighter is unknown is
                // dropped.
                if (gameDataStore.FragmentMap.TryGetValue(fragmentInventoryItem.ProductId, out fragmentDefinition) &&
                    gameDataStore.FighterMap.TryGetValue(Convert.ToInt32(fragmentDefinition.FighterMetadataId), out fighterDefinition))
                {
                    FighterFragmentInfo fighterFragmentInfo = new FighterFragmentInfo(fragmentDefinition, fighterDefinition, fragmentInventoryItem);
                    FighterFragments.Add(fighterFragmentInfo);
                }
            }
            FighterFragments.StartUpdate();
        }

        /// <summary>
        /// Consumables is a plain List, so this rebuild raises no change notifications. Items match
        /// ConsumableMap by numeric metadata id.
        /// </summary>
        public void AddConsumables(List<PowerupInventoryItem> inventoryItems)
        {
            GameDataStore gameDataStore = GameDataStore.Instance;

            Consumables.Clear();
            for (int i = 0; i < inventoryItems.Count; i++)
            {
                ConsumableDefinition consumableDefinition = null;
                if (gameDataStore.ConsumableMap.TryGetValue(Convert.ToInt32(inventoryItems[i].MetadataId), out consumableDefinition))
                {
                    ConsumableInfo consumableInfo = new ConsumableInfo(consumableDefinition)
                    {
                        InventoryItem = inventoryItems[i]
                    };

                    Consumables.Add(consumableInfo);
                }
            }
        }

        public void AddContainers(List<TimeLockedContainerInventoryItem> inventoryItems)
        {
            GameDataStore gameDataStore = GameDataStore.Instance;
            Containers.Clear();
            for (int i = 0; i < inventoryItems.Count; i++)
            {
                CatalogMetadataDefinition fragmentDefinition = null;
                var inventoryItem = inventoryItems[i];
                // Presence of the product id in CatalogMetaMap decides whether an item is kept.
                // The ContainerInfo itself is built from the inventory item and its container size
                // as a string.
                if (gameDataStore.CatalogMetaMap.TryGetValue(inventoryItem.ProductId, out fragmentDefinition))
                {
                    ContainerInfo containerInfo = new ContainerInfo(inventoryItems[i], inventoryItems[i].GetContainerSize().ToString());
                    Containers.Add(containerInfo);
                }
            }
        }

        /// <summary>
        /// Linear search on the deck's fighter instance id. Fighters without a FighterInventoryItem
        /// are passed over, and null is returned when nothing matches.
        /// </summary>
        public FighterInfo GetFighterInfoFromDeck(DeckInfo deck)
        {
            for (int i = 0; i < Fighters.Count; i++)
            {
                FighterInfo fighterInfo = Fighters[i];

                if (fighterInfo.FighterInventoryItem != null && 
                    fighterInfo.FighterInventoryItem.InstanceId == deck.FighterInstanceId)
                {
                    return fighterInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// With no argument, the first fighter in Fighters becomes active; if Fighters is also
        /// empty, nothing changes. The persisted id is written before the observable is set.
        /// </summary>
        public void SetActiveFighter(FighterInfo fighterInfo = null)
        {
            if (fighterInfo == null && Fighters.Count > 0)
            {
                fighterInfo = Fighters[0];
            }

            if (fighterInfo != null)
            {
                ActiveFighterId.Value = fighterInfo.FighterId;
                ActiveFighter.Value = fighterInfo;
            }
        }

        /// <summary>
        /// One card among the grants is enough: every fighter's inventory is invalidated once and
        /// the loop stops. Grants without a card change nothing.
        /// </summary>
        public void InvalidateFighterInventoriesBasedOnGrant(List<GrantResponse> grantItems)
        {
            foreach (var item in grantItems)
            {
                // If any of the items was a card we should invalidate all characters.
                if (item.GetProductClass() == Product.Class.Card)
                {
                    for (int i = 0; i < Fighters.Count; i++)
                    {
                        Fighters[i].InvalidateInventory();
                    }
                    break;
                }
            }
        }

        public bool DoFightersHaveCard(int metadataId)
        {            
            foreach (var fighterInfo in Fighters)
            {
                bool hasCard = fighterInfo.Cards.Any((cardInfo) => { return cardInfo.CardDefinition.Id == metadataId; });
                if (hasCard)
                {
                    return true;
                }
            }
            return false;
        }

        public List<FighterInfo> GetAvailableFighters()
        {
            return Fighters.Where(f => { return f.IsLockedFighter == false && f.IsHealthy == true; }).ToList();
        }

        /// <summary>
        /// The strict comparison keeps the earliest of equal ratings, and starting from 0 means a
        /// rating of 0 or below never wins. Ratings 5, 8, 8 pick the second fighter; an empty list
        /// or all ratings ≤ 0 return null.
        /// </summary>
        public FighterInfo GetChampion()
        {
            FighterInfo champion = null;
            float maxPower = 0;
            for(int i = 0; i < Fighters.Count; i++)
            {
                float power = Fighters[i].GetPowerRating();
                if (power > maxPower)
                {
                    maxPower = power;
                    champion = Fighters[i];
                }
            }
            return champion;
        }
    }
}
