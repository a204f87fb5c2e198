/*
 * Holds one fighter's runtime state (health, level, rarity, cards, decks, mastery nodes and agent
 * role), built from a FighterDefinition found in GameDataStore. Static factories build it for each
 * role. Player fighters also get a clone from FighterCloningService and later receive cards and
 * decks from the inventory through UpdateInventoryAndDependencies. Health changes raise
 * FighterDynamicInfoUpdated, and ProcessCurrentHP works out regenerated HP and knocked-out
 * recovery from FighterTimeStamp and the current UTC time. Masteries come from three lists: nodes
 * in MasteryNodes, level nodes rebuilt on every level set, and rarity tier nodes built in the
 * constructor. These are serialized as a regular and a hidden JSON list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using ZalviDor.GameSystem.FighterCloning;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.AssetBundleAPI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Utilities;
using ZalviDor.Common;
using static ZalviDor.Common.BattleContext;
using Newtonsoft.Json;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// The reward interfaces let the same object fill reward views directly: InitializeSummaryItem
    /// and InitializeRewardDisplay write into the view objects passed to them.
    /// </summary>
    public class FighterInfo : InventoryItemInfo, IExchangeable, IRewardSummary, IRewardDisplay
    {
#region Data Members
        /// <summary>
        /// The role decides behaviour. Only PlayerFighter persists decks, regenerates HP in
        /// ProcessCurrentHP and can become locked. The constructor defaults to Display.
        /// </summary>
        public enum AgentTypes
        {
            PlayerFighter,
            AI,
            Attacker, 
            FriendFighter,
            Display,
        }

        /// <summary>
        /// Every instance starts with this OwnerId. ApplyAgentProperties replaces it for attackers
        /// and friend fighters.
        /// </summary>
        public const string LocalFighterId = "LocalFighter";
        /// <summary>
        /// Floor for the level: the constructor sets it, the FighterLevel getter restores it, and
        /// GetPowerRatingForLevel clamps to it.
        /// </summary>
        public const int FighterInitialLevel = 1;

        //
        // fighter instance info
        //
        private int fighterHPCurrent;
        /// <summary>
        /// Backing field for FighterHPMax.
        /// </summary>
        private int fighterMaxHPBase;
        private int fighterLevel;
        private Sprite smallPortrait;
        private Sprite elementImage;

        /// <summary>
        /// Shared by all instances and keyed by sprite name. LoadSmallPortraits fills it and
        /// GetSmallPortrait reads it.
        /// </summary>
        private static Dictionary<string,Sprite> smallPortraits;
 
        /// <summary>
        /// Set to true after UpdateInventoryAndDependencies has refreshed cards and decks. This
        /// class only ever sets it to true.
        /// </summary>
        public Jalrivia.Shared.Utilities.ObservableValue<bool> FighterInfoUpdated = new Jalrivia.Shared.Utilities.ObservableValue<bool>();
        /// <summary>
        /// Set to true by the HP setters, and only when current or max HP actually changes value.
        /// </summary>
        public Jalrivia.Shared.Utilities.ObservableValue<bool> FighterDynamicInfoUpdated = new Jalrivia.Shared.Utilities.ObservableValue<bool>();

        /// <summary>
        /// Keyed by mastery node id. A repeated id in BuildMastery raises the entry's Count instead
        /// of adding a second entry.
        /// </summary>
        public Dictionary<int, MasteryNodeInfo> MasteryNodes = new Dictionary<int, MasteryNodeInfo>();
        /// <summary>
        /// Only SetupClone fills this, and in this class only CreatePlayerFighter calls SetupClone.
        /// </summary>
        public Jalrivia.Shared.Utilities.ObservableValue<ZalviDor.GameSystem.FighterCloning.FighterClone> Clone = new Jalrivia.Shared.Utilities.ObservableValue<FighterClone>();

        public List<CardInfo> Cards = new List<CardInfo>();
        public List<DeckInfo> Decks = new List<DeckInfo>();
#endregion Data Members

#region Constructors
        /// <summary>
        /// FighterDefinition is assigned first because the regen-rate lookup and
        /// BuildFighterTierMasteries both read it. The rarity must exist as a key in
        /// FighterRarityMap. Setting FighterLevel runs OnLevelSet, which builds LevelMasteryNodes.
        /// MasteriesEffectCalculator is created last, and BuildMasteryInfos needs it.
        /// </summary>
        public FighterInfo(FighterDefinition definition, AgentTypes agentType = AgentTypes.Display) 
        {
            FighterDefinition = definition;
            FighterId = definition.Id;
            // Current and max HP both start at the definition's health. Because the fields start
            // at 0, these setters raise FighterDynamicInfoUpdated unless that health is 0.
            FighterHPCurrent = definition.Health;
            FighterHPMax = definition.Health;
            FighterRarity = definition.Rarity;
            FighterHpRegenRate = GameDataStore.Instance.FighterRarityMap[FighterDefinition.Rarity].HpRegenRate;
            FighterLevel = FighterInitialLevel;

            IsInventoryUpdated = false;
            OwnerId = FighterInfo.LocalFighterId;
            AgentType = agentType;
            // Clears any lock so IsLockedFighter starts false and the HP getter reads this
            // fighter's own field.
            ResetAttackInfo();
            BuildFighterTierMasteries();
            MasteriesEffectCalculator = new MasteriesEffectCalculator();
        }
#endregion Constructors

#region FighterInfo Accessors
        public int FighterId 
        { 
            // requires setter for byte base serialization
            get; set; 
        }

        /// <summary>
        /// Keeps the last three digits of the id and adds 1000. For example, 3042 gives 42 + 1000 =
        /// 1042.
        /// </summary>
        public int RarityOneFighterId
        {
            get
            {
                return (FighterId % 1000 + 1000);
            }
        }

        /// <summary>
        /// While this fighter is locked and has a LockedAttacker, the getter reports the attacker's
        /// HP. The setter always writes this fighter's own field, so a write made while locked is
        /// not visible through the getter until the lock is cleared.
        /// </summary>
        public int FighterHPCurrent 
        {
            get
            {
                if (IsLockedFighter)
                {
                    if (LockedAttacker != null)
                    {
                        return LockedAttacker.FighterHPCurrent;
                    }
                }
                return fighterHPCurrent;
            }
            set
            {
                // Skipping equal values keeps FighterDynamicInfoUpdated from firing on writes that
                // change nothing.
                if (fighterHPCurrent != value)
                {
                    fighterHPCurrent = value;
                    FighterDynamicInfoUpdated.Value = true;
                }
            }
        }
        
        public int FighterHPMax
        {
            get
            {
                return fighterMaxHPBase;
            }
            set
            {
                if (fighterMaxHPBase != value)
                {
                    fighterMaxHPBase = value;
                    FighterDynamicInfoUpdated.Value = true;
                }
            }
        }

        public int FighterHpRegenRate { get; set;}
        public double FighterTimeStamp { get; set;}

        public bool FighterKnockedOut { get; set; }
        public float KnockedOutTimeLeft { get; set; }


        public string BoostProductId { get; set; }

        public long BoostExpirationTimeStamp { get; set; }

        /// <summary>
        /// Milliseconds left on the boost, never negative. An expiration 10,000 ms after now gives
        /// 10000, and one already passed gives 0.
        /// </summary>
        public long BoostTimeLeft
        {
            get
            {
                return Math.Max(BoostExpirationTimeStamp - DateTimeHelper.GetUnixTimeInMilliseconds(DateTime.UtcNow), 0);
            }
        }

        const string smallPortraitBundle = "common/smallportraits";
        const string placeHolderPortrait = "Images/Cards/WIPIcon";
        /// <summary>
        /// Creates the shared dictionary on first access, so callers never see null.
        /// </summary>
        public static Dictionary<string, Sprite> FighterSmallPortraits
        {
            get
            {
                if (smallPortraits == null)
                {
                    smallPortraits = new Dictionary<string, Sprite>();
                }
                return smallPortraits;
            }
        }

        /// <summary>
        /// The getter repairs a level below 1, for example a 0 left in the field, by resetting it
        /// to 1 with a warning. That repair writes the field directly, so OnLevelSet is not rerun.
        /// The setter does not clamp to MaxFighterLevel and rebuilds LevelMasteryNodes on every
        /// set.
        /// </summary>
        public int FighterLevel
        {
            get
            {
                if (fighterLevel < FighterInitialLevel)
                {
                    D.Warn("FighterInfo fighterLevel not set to expected value, setting to default of " + FighterInitialLevel);
                    fighterLevel = FighterInitialLevel;
                }
                return fighterLevel;
            }
            set
            {
                fighterLevel = value;
                OnLevelSet();
            }
        }

        /// <summary>
        /// Allows 15 levels per rarity step: rarity 0 caps at 15 and rarity 2 at 45.
        /// </summary>
        public int MaxFighterLevel
        { 
            get
            {
                return (FighterRarity + 1) * 15;
            }
        }

        public int SkillPoints
        { 
            get;
            set; 
        }

        public FighterDefinition FighterDefinition { get; set; }

        static Sprite placeholderSmallPortrait;

        public List<MasteryNodeInfo> RarityTierMasteryNodes { get; set; }
        public List<MasteryNodeInfo> LevelMasteryNodes { get; set; }
        public MasteriesEffectCalculator MasteriesEffectCalculator { get; private set; }
#endregion  FighterInfo Accessors

#region InventoryItemInfo   
        /// <summary>
        /// This is null when InventoryItem is unset or is not a FighterInventoryItem, as with AI
        /// fighters, which never get an inventory item here.
        /// </summary>
        public FighterInventoryItem FighterInventoryItem
        {
            get { return InventoryItem as FighterInventoryItem; }
        }
        
        /// <summary>
        /// BuildMasteryInfos resets this to -1. BuildMastery raises it to the deepest node added,
        /// and RemoveMastery lowers it by one.
        /// </summary>
        public int ActiveMasteryDepth { get; set; }
        public string MasteryGuid { get; set; }
        public Inventory Inventory { get; private set; }
#endregion InventoryItemInfo

#region Properties

        public int FighterRarity { get; set; }

        public const int MaxActiveDepth = 11;
        
        /// <summary>
        /// Linear scan that returns the first deck flagged IsActive. It returns null when Decks is
        /// null or no deck is active.
        /// </summary>
        public DeckInfo ActiveDeck
        {
            get
            {
                if (Decks != null)
                {
                    for (int i = 0; i < Decks.Count; ++i)
                    {
                        DeckInfo deck = Decks[i];

                        if ( deck.IsActive == true )
                        {
                            return deck;
                        }
                    }
                }
                return null;
            }
        }

        public IExchangeable Origin { get; set; }

        public string ProductID
        {
            get;
            private set;
        }

        public List<uint> AccessoryIDs
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by the constructor and ApplyAgentProperties.
        /// </summary>
        public string OwnerId
        {
            get;
            private set;
        }

        public string InstanceId
        {
            get;
            set;
        }

        public AgentTypes AgentType
        {
            get;
            private set;
        }

        public bool IsAttacker
        {
            get
            {
                return AgentType == AgentTypes.Attacker;
            }
        }

        public bool IsFriendFighter
        {
            get
            {
                return AgentType == AgentTypes.FriendFighter;
            }
        }
        
        public bool IsAI
        {
            get
            {
                return AgentType == AgentTypes.AI;
            }
        }
        
        public bool IsPlayerFighter
        {
            get
            {
                return AgentType == AgentTypes.PlayerFighter;
            }
        }

        /// <summary>
        /// True only for a player fighter that ApplyAttackInfo has given a non-None origin. While
        /// it is true, HP reads come from LockedAttacker.
        /// </summary>
        public bool IsLockedFighter
        {
            get
            {
                return AgentType == AgentTypes.PlayerFighter && AttackMode != FightOrigin.None;
            }
        }

        /// <summary>
        /// Adds up Count only for entries of hierarchy type Node. With two Node entries of Count 2
        /// and 1 and a SubNode of Count 3, the result is 3.
        /// </summary>
        public int MasteriesInvested
        {
            get
            {
                int invested = 0;
                foreach (MasteryNodeInfo node in MasteryNodes.Values)
                {
                    if (node.Definition.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.Node)
                    {
                        invested += node.Count;
                    }
                }
                return invested;
            }
        }

        public FightOrigin AttackMode { get; set; }
        public FighterInfo LockedAttacker { get; private set; }
        public bool IsInventoryUpdated { get; private set; }
        /// <summary>
        /// Reads FighterHPCurrent through its getter, so a locked fighter's health check reflects
        /// the attacker's HP.
        /// </summary>
        public bool IsHealthy
        {
            get
            {
                return !FighterKnockedOut && FighterHPCurrent > 0;
            }
        }
        
        /// <summary>
        /// Uses greater-or-equal, so HP above the max also counts as full.
        /// </summary>
        public bool IsFullHealth
        {
            get
            {
                return FighterHPCurrent >= FighterHPMax;
            }
        }
#endregion Properties

#region Public Methods

        /// <summary>
        /// MetadataId must convert to an int. Returns null when the product is null or its id is
        /// not in FighterMap. The product id is kept in ProductID.
        /// </summary>
        public static FighterInfo CreateFromProduct(FighterProduct fighterProduct, AgentTypes agentType)
        {
            if (fighterProduct != null)
            {
                GameDataStore dataStore = GameDataStore.Instance;
                FighterDefinition definition;

                int id = Convert.ToInt32(fighterProduct.MetadataId);

                if (dataStore.FighterMap.TryGetValue(id, out definition) == true)
                {
                    FighterInfo fighter = new FighterInfo(definition, agentType);
                    fighter.ProductID = fighterProduct.ProductId;
                    return fighter;
                }
            }

            return null;
        }

        /// <summary>
        /// InventoryItem and InstanceId are assigned before SetupClone, which hands this fighter to
        /// the cloning service.
        /// </summary>
        public static FighterInfo CreatePlayerFighter(FighterDefinition definition, FighterInventoryItem fighterInventoryItem)
        {
            FighterInfo fighter = new FighterInfo(definition, AgentTypes.PlayerFighter);
            fighter.InventoryItem = fighterInventoryItem;
            fighter.InstanceId = fighterInventoryItem.InstanceId;
            fighter.SetupClone();

            return fighter;
        }

        /// <summary>
        /// Template ids of 0 or less are skipped. Bonus HP is added to both current and max, so a
        /// definition health of 500 with bonusHP 100 gives 600/600. AssignDefinition runs while
        /// Decks is still empty, so the template deck keeps whatever definitions DeckService gave
        /// it.
        /// </summary>
        public static FighterInfo CreateFighterAI(FighterDefinition definition, int deckTemplateId = -1, int masteriesTemplateId = -1, int bonusHP = 0)
        {
            FighterInfo fighter = new FighterInfo(definition, AgentTypes.AI);

            if (fighter != null)
            {
                fighter.FighterHPCurrent += bonusHP;
                fighter.FighterHPMax += bonusHP;
                fighter.AssignDefinition();

                if (deckTemplateId > 0)
                {
                    if (fighter.Decks == null)
                    {
                        fighter.Decks = new List<DeckInfo>();
                    }

                    // If the template yields no deck, Decks stays empty, ActiveDeck is null and
                    // the power rating gets no deck part.
                    DeckInfo deck = DeckService.Instance.GetDeckFromTemplateId(deckTemplateId);
                    if (deck != null)
                    {
                        // Flagging the deck active makes it the ActiveDeck used by power rating.
                        deck.IsActive = true;
                        fighter.Decks.Add(deck);
                    }
                }
                    
                if (masteriesTemplateId > 0)
                {
                    MasteriesTemplateDefinition masteryTemplateDefinition = null;

                    GameDataStore dataStore = GameDataStore.Instance;
                    if (dataStore.MasteriesTemplateMap.TryGetValue(masteriesTemplateId, out masteryTemplateDefinition))
                    {
                        // BuildMasteryInfos clears existing nodes, then adds each template id and
                        // recomputes effects.
                        fighter.BuildMasteryInfos(masteryTemplateDefinition.MasteryIds);
                    }
                }
            }

            return fighter;
        }

        /// <summary>
        /// The product must exist in the catalog and map to a known fighter, because
        /// ApplyAgentProperties is called on the result of CreateFromProduct without a null check.
        /// </summary>
        public static FighterInfo CreateAttacker(ICatalog catalog, string fighterProductId, string ownerId, string instanceId)
        {
            FighterProduct fighterProduct = catalog.FindProductWithId<FighterProduct>(fighterProductId);
            FighterInfo fighterInfo = CreateFromProduct(fighterProduct, AgentTypes.Attacker);
            fighterInfo.ApplyAgentProperties(ownerId, instanceId);
            return fighterInfo;
        }
        
        /// <summary>
        /// Same preconditions as CreateAttacker. Only the agent type differs.
        /// </summary>
        public static FighterInfo CreateFriendFighter(ICatalog catalog, string fighterProductId, string ownerId, string instanceId)
        {
            FighterProduct fighterProduct = catalog.FindProductWithId<FighterProduct>(fighterProductId);
            FighterInfo fighterInfo = CreateFromProduct(fighterProduct, AgentTypes.FriendFighter);
            fighterInfo.ApplyAgentProperties(ownerId, instanceId);
            return fighterInfo;
        }
        
        /// <summary>
        /// Every entry must be non-null, since each one is dereferenced.
        /// </summary>
        public static void AssignDefinitions(List<FighterInfo> fighters)
        {
            for (int i = 0; i < fighters.Count; ++i)
            {
                fighters[i].AssignDefinition();
            }
        }

        /// <summary>
        /// Averages the definitions' rarity, not XP, and truncates to int: rarities 1, 2, 2 give 5
        /// / 3 = 1.67, which becomes 1. An empty list returns 0 before the division.
        /// </summary>
        public static int GetXPAverage(List<FighterInfo> fighters)
        {
            int total = fighters.Count;

            if (total == 0)
            {
                return 0;
            }

            return (int)( (float)fighters.Sum(o => o.FighterDefinition.Rarity) / (float)total);
        }

        /// <summary>
        /// Matches decks by ID. The matching deck becomes active and all others inactive, and if no
        /// ID matches, every deck ends up inactive. The callbacks run only when a flag actually
        /// changed, so an unchanged selection invokes neither OnSuccess nor OnFail. Player fighters
        /// persist the change, while other roles report success straight away.
        /// </summary>
        public void SetActiveDeck(DeckInfo deck, Action OnSuccess, Action<string> OnFail)
        {
            bool decksChanged = false;

            for (int i = 0; i < Decks.Count; ++i)
            {
                DeckInfo existingDeck = Decks[i];
                if (existingDeck.ID == deck.ID)
                {
                    if (existingDeck.IsActive == false)
                    {
                        decksChanged = true;
                    }
                    existingDeck.IsActive = true;
                }
                else
                {
                    if (existingDeck.IsActive == true)
                    {
                        decksChanged = true;
                    }
                    existingDeck.IsActive = false;
                }
            }

            if (decksChanged == true)
            {
                if (this.AgentType == FighterInfo.AgentTypes.PlayerFighter)
                {
                    PersistDecks(OnSuccess, OnFail);
                }
                else
                {
                    OnSuccess();
                }
            }
        }

        /// <summary>
        /// With no active deck it fails at once. Otherwise the deck is removed and the first
        /// remaining deck is activated locally before PersistDecks runs, and a PersistDecks failure
        /// does not undo those local changes.
        /// </summary>
        public void DeleteActiveDeck(Action OnSuccess, Action<string> OnFail)
        {
            DeckInfo deckToRemove = ActiveDeck;
            if (deckToRemove == null)
            {
                OnFail("ClientError - DeleteDeck: No deck avaialble to delete!");
                return;
            }

            Decks.Remove(deckToRemove);
            ResetActiveDeck();
            PersistDecks(OnSuccess, OnFail);
        }

        /// <summary>
        /// Sends every deck under the fighter's inventory instance id, so FighterInventoryItem must
        /// be set. On success it emits one analytics event per deck before calling OnSuccess, and a
        /// service failure goes straight to OnFail.
        /// </summary>
        public void PersistDecks(Action OnSuccess, Action<string> OnFail)
        {
            DeckService deckService = ServiceLocator.Get<DeckService>();

            // Only save decks for player fighters
            if (IsPlayerFighter == false)
            {
                OnFail(string.Format("ClientError - PersistDecks: Trying to update a non player fighter deck! AgentType: {0}", AgentType));
                return;
            }

            deckService.UpdateDecks(FighterInventoryItem.InstanceId, Decks,
                delegate
                {
                    for (int i = 0; i < Decks.Count; ++i)
                    {
                        DeckInfo currDeck = Decks[i];
                        DeckUpdateEventBuilder.DeckUpdateEventCLYDE(this, currDeck);
                    }

                    OnSuccess();
                }, OnFail);
        }

        /// <summary>
        /// Rebinds FighterDefinition from FighterId, which matters when only the id has been set
        /// through its public setter. An id missing from FighterMap leaves the current definition
        /// in place. Each deck then attaches its card definitions.
        /// </summary>
        public void AssignDefinition()
        {
            // add static definition
            GameDataStore dataStore = GameDataStore.Instance;

            FighterDefinition fighterDef = null;
            if (dataStore.FighterMap.TryGetValue(FighterId, out fighterDef))
            {
                FighterDefinition = fighterDef;
            }

            // add card definitions to user decks

            if (Decks != null)
            {
                for (int i = 0; i < Decks.Count; ++i)
                {
                    Decks[i].AssignDefinitions();
                }
            }
        }

        /// <summary>
        /// Makes the first deck the only active one, whatever was active before. Null or empty
        /// Decks is left alone.
        /// </summary>
        public void ResetActiveDeck()
        {
            if (Decks != null && Decks.Count > 0)
            {
                foreach(var v in Decks)
                {
                    v.IsActive = false;
                }

                Decks[0].IsActive = true;
            }
        }

        /// <summary>
        /// Null entries are skipped, so a team with gaps still sums the fighters that are present.
        /// </summary>
        public static int GetTeamPowerRating(List<FighterInfo> fighters)
        {
            int totalRating = 0;

            for (int i = 0; i < fighters.Count; ++i)
            {
                if (fighters[i] == null)
                {
                    continue;
                }

                totalRating += fighters[i].GetPowerRating();
            }           

            return totalRating;
        }
        
        public int GetPowerRating()
        {
            return GetPowerRatingForLevel(FighterLevel);
        }

        /// <summary>
        /// The level is clamped to 1..MaxFighterLevel. The rarity constant is truncated to int,
        /// added to the level and squared, and the active deck's rating is added on top. With
        /// rarity 1, a multiplier of 10 and level 20: (2 * 10 + 20) = 40, squared gives 1600, plus
        /// the deck rating. With no active deck, only 1600 remains.
        /// </summary>
        public int GetPowerRatingForLevel(int level)
        {
            level = Mathf.Clamp(level, FighterInitialLevel, MaxFighterLevel);

            int multiplier = (int)GameDataStore.Instance.ConstantsFloatMap["FIGHTER_RATING_RARITY_MODIFIER"].Value;

            int sum = (FighterRarity + 1) * multiplier + level;

            sum *= sum;

            // Calculate the average card rarity in the deck
            int avgCardRating = ActiveDeck == null ? 0 : ActiveDeck.GetPowerRating();

            int powerRating = avgCardRating + sum;

            return powerRating;
        }

        /// <summary>
        /// Takes the first challenge whose rating range strictly contains the current rating, so
        /// values equal to RatingStart or RatingEnd never match. If nothing matches, both ref
        /// arguments keep their incoming values. The scan follows the dictionary's value order.
        /// </summary>
        public static void GetMaxPowerRatingFromCurrent(int currentPowerRating, ref int maxRating, ref int currentLevel)
        {
            List<DojoChallengeTeamDefinition> dojoChallenges = GameDataStore.Instance.DojoChallengeTeamMap.Values.ToList();

            for (int i = 0; i < dojoChallenges.Count; ++i)
            {
                if (dojoChallenges[i].RatingStart < currentPowerRating && dojoChallenges[i].RatingEnd > currentPowerRating)
                {
                    currentLevel = dojoChallenges[i].Level;
                    maxRating = dojoChallenges[i].RatingEnd;
                    break;
                }
            }
        }

        /// <summary>
        /// Compares by DeckName, so when two decks share a name it returns the first one with that
        /// name. Returns -1 when there is no active deck.
        /// </summary>
        public int GetDeckIndexOfActiveDeck()
        {
            if (ActiveDeck != null)
            {
                for (int i = 0; i < Decks.Count; ++i)
                {
                    if (Decks[i].DeckName == ActiveDeck.DeckName)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// A found portrait is cached on the instance. The placeholder is loaded once from
        /// Resources and shared by all instances. When the portrait is not in the shared dictionary
        /// yet, the placeholder is returned without caching, so a later call after
        /// LoadSmallPortraits can still find the real sprite.
        /// </summary>
        public Sprite GetSmallPortrait()
        {
            if (smallPortrait != null)
            {
                return smallPortrait;
            }

            if (placeholderSmallPortrait == null)
            {
                placeholderSmallPortrait = Resources.Load<Sprite>(placeHolderPortrait);
            }

            FighterDefinition fighterDef;
            GameDataStore dataStore = GameDataStore.Instance;

            //
            // lookup portrait
            //
            if (dataStore.FighterMap.TryGetValue(this.FighterId, out fighterDef) && FighterInfo.FighterSmallPortraits.ContainsKey(fighterDef.SmallPortraitName))
            {
                smallPortrait = FighterInfo.FighterSmallPortraits[fighterDef.SmallPortraitName];
                return smallPortrait;
            }
            else if (fighterDef != null)
            {
                // Warns only when the definition exists but its portrait name is missing from the
                // loaded sprites.
                D.Warn(string.Format("Could not retrieve small portrait {0} for fighter {1}", fighterDef.SmallPortraitName, fighterDef.Name));
            }

            return placeholderSmallPortrait;
        }

        /// <summary>
        /// Loads the atlas from the small-portrait bundle asynchronously. Sprites whose name is
        /// already present are skipped, so the first one loaded wins. onComplete runs even when the
        /// operation returns no assets.
        /// </summary>
        public static void LoadSmallPortraits(string atlas, Action onComplete)
        {
            IAssetBundleService assetBundleService = ServiceLocator.Get<IAssetBundleService>();
            assetBundleService.GetAssets<Sprite>(
                smallPortraitBundle,
                atlas,
                delegate(AssetBundleLoadWithSubAssetsOperation operation) 
                {
                    Sprite[] assets = operation.GetAssets<Sprite>();
                    if (assets != null)
                    {
                        foreach(Sprite sprite in assets)
                        {
                            if (FighterInfo.FighterSmallPortraits.ContainsKey(sprite.name) == false)
                            {
                                FighterInfo.FighterSmallPortraits.Add(sprite.name, sprite);
                            }
                        }
                    }

                    onComplete();
                }
            );
        }

        /// <summary>
        /// Cards must already be filled, because they are passed to the deck service. A null result
        /// keeps the previous Decks.
        /// </summary>
        public void SetupDecks(FighterInventoryItem fighterInventoryItem)
        {
            DeckService deckService = DeckService.Instance;
            FightingService fightingService = FightingService.Instance;

            List<DeckInfo> decks = deckService.GetDeckInfosForFighter(fighterInventoryItem.InstanceId, fighterInventoryItem.DisplayName, this.Cards);
            if (decks != null)
            {
                this.Decks = decks;
            }
        }

        /// <summary>
        /// Initializes the clone and binds its card definitions before publishing it through the
        /// observable, so observers see a ready clone.
        /// </summary>
        public void SetupClone()
        {
            FighterClone clone = GetFighterClone();
            clone.Initialize();
            clone.AssignCardDefinitions();
            Clone.Value = clone;
        }

        /// <summary>
        /// Combines the definition name and rarity, for example "&lt;Name&gt;_2".
        /// </summary>
        public string GetCloneName()
        {
            return string.Format("{0}_{1}", FighterDefinition.Name, FighterDefinition.Rarity);
        }

        /// <summary>
        /// Card ids not found in CardMap are skipped without notice, so the deck can end up with
        /// fewer cards or none. It is still added to Decks.
        /// </summary>
        public void BuildDeck(List<int> cardIds, FightingService.Deck deck)
        {
            DeckInfo newDeck = new DeckInfo(deck.Id, deck.Name, deck.Active, deck.Guid);

            GameDataStore dataStore = GameDataStore.Instance;

            for (int index = 0; index < cardIds.Count; ++index)
            {
                CardDefinition definition = null;
                if (dataStore.CardMap.TryGetValue(cardIds[index], out definition) == true)
                {
                    CardInfo cardInfo = new CardInfo(definition);
                    newDeck.AddCard(cardInfo);
                }
            }

            if (Decks == null)
            {
                Decks = new List<DeckInfo>();
            }

            Decks.Add(newDeck);
        }

        /// <summary>
        /// Clears all nodes and resets the depth to -1 before rebuilding. Each id must be a numeric
        /// string, and repeated ids raise a node's Count. The effect calculator is updated once at
        /// the end from the rebuilt node list.
        /// </summary>
        public void BuildMasteryInfos(List<string> masteryIds, string guid = null)
        {
            MasteryGuid = guid;
            MasteryNodes.Clear();
            ActiveMasteryDepth = -1;
            for (int i = 0; i < masteryIds.Count; ++i)
            {
                string index = masteryIds[i];
                int masteryId = Convert.ToInt32(index);
                BuildMastery(masteryId);
            }
            MasteriesEffectCalculator.UpdateEffectsMath(MasteryNodes.Values.ToList());
        }

        /// <summary>
        /// Ids not in MasteryNodeMap are ignored. A SubNode counts one level shallower than its
        /// definition depth, so a SubNode at depth 4 counts as 3. A repeated id only raises Count
        /// and leaves the depth unchanged.
        /// </summary>
        public void BuildMastery(int masteryId)
        {
            MasteryNodeDefinition definition = null;
            GameDataStore dataStore = GameDataStore.Instance;
            if (dataStore.MasteryNodeMap.TryGetValue(masteryId, out definition))
            {
                if (MasteryNodes.ContainsKey(masteryId) == false)
                {
                    MasteryNodeInfo info = new MasteryNodeInfo(definition);
                    this.MasteryNodes.Add(definition.Id, info);
                    int depth = (definition.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.SubNode) ? (definition.Depth - 1) : definition.Depth;
                    
                    if (depth > ActiveMasteryDepth)
                    {
                        ActiveMasteryDepth = depth;
                    }
                }
                else
                {
                    this.MasteryNodes[masteryId].Count += 1;
                }
            }
        }

        /// <summary>
        /// Removes the whole entry whatever its Count. The active depth drops by one only when the
        /// removed node sat at that depth, without checking other nodes, and effects are not
        /// recalculated here.
        /// </summary>
        public void RemoveMastery(MasteryNodeInfo toRemove)
        {
            MasteryNodes.Remove(toRemove.Definition.Id);
            int depth = (toRemove.Definition.HierarchyType == MasteryNodeDefinition.eNodeHierarchyType.SubNode) ? (toRemove.Definition.Depth - 1) : toRemove.Definition.Depth;
            if (depth == ActiveMasteryDepth)
            {
                ActiveMasteryDepth--;
            }
        }

        // Returns all node info that is defined by the player's investment of SP
        public string SerializeRegularMasteryNodes()
        {
            // Each node is repeated Count times, so a node with Count 3 yields three identical
            // entries. Level nodes follow, then only the rarity tier nodes in the three elemental
            // attack categories. Both lists are set in the constructor, so neither is null here.
            List<MasteryNodeInfo> info = new List<MasteryNodeInfo>();
            List<MasteryNodeInfo> values = MasteryNodes.Values.ToList();
            for (int i = 0; i < values.Count; ++i)
            {
                MasteryNodeInfo node = values[i];
                for (int j = 0; j < node.Count; j++)
                {
                    info.Add(node);
                }
            }

            info.AddRange(LevelMasteryNodes);
            info.AddRange(RarityTierMasteryNodes.Where(n => n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllElemAtk || n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.BasicElemAtk || n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.WazaElemAtk));
            return SerializeNodeCollection(info);
        }

        /// <summary>
        /// The complement of the rarity selection above: every rarity tier node outside the three
        /// elemental attack categories.
        /// </summary>
        public string SerializeHiddenMasteryNodes()
        {
            List<MasteryNodeInfo> rarities = RarityTierMasteryNodes.ToList();
            rarities.RemoveAll(n => n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllElemAtk || n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.BasicElemAtk || n.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.WazaElemAtk);
            return SerializeNodeCollection(rarities);
        }

        /// <summary>
        /// Cards are rebuilt before decks because SetupDecks hands this.Cards to the deck service.
        /// The flags and notification are set only after both steps finish.
        /// </summary>
        public void UpdateInventoryAndDependencies(Inventory inventory)
        {
            this.Inventory = inventory;

            List<CardInventoryItem> cardInventoryItems = inventory.FindByType<CardInventoryItem>();
            AddCards(cardInventoryItems);

            SetupDecks(this.FighterInventoryItem);

            IsInventoryUpdated = true;
            FighterInfoUpdated.Value = true;
        }

        public void InvalidateInventory()
        {
            IsInventoryUpdated = false;
        }

        public void ApplyAgentProperties(string ownerId, string instanceId)
        {
            OwnerId = ownerId;
            InstanceId = instanceId;
        }

        /// <summary>
        /// Max is set before current. The timestamp is reset to now, which becomes the starting
        /// point for both regen and knockout timing, and health of 0 or less marks the fighter
        /// knocked out.
        /// </summary>
        public void ApplyHealth(int health, int maxHp)
        {
            FighterHPMax = maxHp;
            FighterHPCurrent = health;
            FighterTimeStamp = Jalrivia.Shared.Utilities.DateTimeHelper.GetUnixTimeInMilliseconds(DateTime.UtcNow);
            FighterKnockedOut = (health <= 0);
        }
        
        /// <summary>
        /// Replaces the card list rather than adding to it. Items whose metadata id is not in
        /// CardMap are skipped.
        /// </summary>
        public void AddCards(List<CardInventoryItem> inventoryItems)
        {
            GameDataStore dataStore = GameDataStore.Instance;
            Cards.Clear();
            for (int i = 0; i < inventoryItems.Count; ++i)
            {
                CardDefinition definition = null;
                
                if (dataStore.CardMap.TryGetValue(Convert.ToInt32(inventoryItems[i].MetadataId), out definition) == true)
                {
                    CardInfo info = new CardInfo(definition);
                    info.InventoryItem = inventoryItems[i];
                    Cards.Add(info);
                }
            }
        }

        /// <summary>
        /// Restores the definition's health and restarts the timestamp, which drops any bonus HP
        /// added when the fighter was created.
        /// </summary>
        public void ResetHealth()
        {
            ApplyHealth(FighterDefinition.Health, FighterDefinition.Health);
        }

        /// <summary>
        /// Locking only takes effect for player fighters with a non-None origin, as IsLockedFighter
        /// shows.
        /// </summary>
        public void ApplyAttackInfo(FightOrigin origin, FighterInfo attacker)
        {
            LockedAttacker = attacker;
            AttackMode = origin;
        }

        public void ResetAttackInfo()
        {
            LockedAttacker = null;
            AttackMode = FightOrigin.None;
        }

        // Get player's node info, as well as built-in rarity node info for a category
        public List<MasteryNodeInfo> GetMasteryNodesByCategory(MasteryNodeDefinition.eEffectCategory category)
        {
            // Level mastery nodes are not included. Only bought nodes and rarity tier nodes of the
            // category are returned, in that order.
            List<MasteryNodeInfo> info = MasteryNodes.Values.Where(node => node.Definition.EffectCategory == category).ToList();
            info.AddRange(RarityTierMasteryNodes.Where(node => node.Definition.EffectCategory == category).ToList());
            return info;
        }
#endregion Public Methods

#region Private Methods
        private FighterClone GetFighterClone()
        {
            return FighterCloningService.Instance.GetCloneForUserFighter(this);
        }

        /// <summary>
        /// Walks every mastery definition and keeps the ones whose id appears in the fighter's
        /// template. The result follows the map's order rather than the template's, and an id
        /// listed twice still yields one node. With no template, the list stays empty.
        /// </summary>
        private void BuildFighterTierMasteries()
        {
            int rarity = this.FighterDefinition.Rarity;
            GameDataStore dataStore = GameDataStore.Instance;
            MasteriesTemplateDefinition template = null;
            RarityTierMasteryNodes = new List<MasteryNodeInfo>();
            if (GameDataStore.Instance.MasteriesTemplateMap.TryGetValue(FighterDefinition.MasteriesTemplateId, out template))
            {
                List<int> rarityTiers = template.MasteryIds.Select(id => Convert.ToInt32(id)).ToList();
                List<MasteryNodeDefinition> masteryNodeDefinitions = GameDataStore.Instance.MasteryNodeMap.Values.ToList();
                for (int i = 0; i < masteryNodeDefinitions.Count; ++i)
                {
                    MasteryNodeDefinition definition = masteryNodeDefinitions[i];
                    for (int j = 0; j < template.MasteryIds.Count; ++j)
                    {
                        if (rarityTiers[j] == definition.Id)
                        {
                            // This mastery id is related to the builtin rarity tier definition
                            RarityTierMasteryNodes.Add(new MasteryNodeInfo(definition));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Projects each node to name, category, math and value, then serializes them as a JSON
        /// array. Newtonsoft writes each tuple as an object with Item1 to Item4.
        /// </summary>
        private string SerializeNodeCollection(List<MasteryNodeInfo> nodes)
        {
            List<MasteryNodeInfo> collection = nodes;
            List<Tuple<string, MasteryNodeDefinition.eEffectCategory, MasteryNodeDefinition.eEffectMath, float>> serializeableInfo =
                collection.Select(node => new Tuple<string, MasteryNodeDefinition.eEffectCategory, MasteryNodeDefinition.eEffectMath, float>(
                    node.Definition.Name,
                    node.Definition.EffectCategory,
                    node.Definition.EffectMath,
                    node.Definition.EffectValue)).ToList();
            return JsonConvert.SerializeObject(serializeableInfo);
        }

        /// <summary>
        /// Only player fighters are processed, and regen is skipped while the knockout timer still
        /// runs. After regen, the knocked-out flag is set again from the resulting HP.
        /// </summary>
        public void ProcessCurrentHP()
        {
            if (IsPlayerFighter && !EvaluateKnockedOutState())
            {
                SetCalculatedCurrentHP();
                FighterKnockedOut = (FighterHPCurrent <= 0);
            }
        }

        /// <summary>
        /// KnockedOutTime is in seconds and is converted to milliseconds. A time of 300 s with
        /// 120,000 ms elapsed leaves 180,000 ms. When the time runs out, the timestamp moves
        /// forward by the full knockout length to the moment of recovery, so regen counts from
        /// there.
        /// </summary>
        private bool EvaluateKnockedOutState()
        {
            if (FighterKnockedOut)
            {
                int unlockTime = GameDataStore.Instance.FighterRarityMap[FighterDefinition.Rarity].KnockedOutTime * 1000;
                KnockedOutTimeLeft = (float)(DateTimeHelper.GetUnixTimeInMilliseconds(DateTime.UtcNow) - FighterTimeStamp);
                KnockedOutTimeLeft = unlockTime - KnockedOutTimeLeft;

                if (KnockedOutTimeLeft <= 0)
                {
                    FighterTimeStamp += unlockTime;
                    FighterKnockedOut = false;
                }
            }
            return FighterKnockedOut;
        }

        /// <summary>
        /// Grants one regen tick per whole minute since the timestamp. With the timestamp 150,000
        /// ms ago and a rate of 5, floor(2.5) = 2 ticks add 10, capped at the max and at least 1.
        /// The timestamp moves to now only when HP was added, which drops the leftover 30 s. A
        /// clock earlier than the timestamp gives negative ticks, clamped to 0.
        /// </summary>
        private void SetCalculatedCurrentHP()
        {
            if (FighterHPCurrent < FighterHPMax)
            {
                float recoveryTimeMS = 60000f;

                double currentTime = DateTimeHelper.GetUnixTimeInMilliseconds(DateTime.UtcNow);
                int numElapsedHpRegen = (int)Math.Floor((currentTime - FighterTimeStamp) / recoveryTimeMS);

                int toAdd = Math.Max((numElapsedHpRegen * FighterHpRegenRate), 0);
                int hp = Math.Max(1, Math.Min(FighterHPCurrent + toAdd, FighterHPMax));

                if (FighterHPCurrent != hp)
                {
                    FighterHPCurrent = hp;
                }

                FighterTimeStamp = (toAdd <= 0) ? FighterTimeStamp : currentTime;
            }
        }

        /// <summary>
        /// Rebuilds the level nodes from the raw field value. A level missing from FighterLevelsMap
        /// leaves the list empty.
        /// </summary>
        private void OnLevelSet()
        {
            LevelMasteryNodes = new List<MasteryNodeInfo>();
            GameDataStore dataStore = GameDataStore.Instance;
            FighterLevelsDefinition def = null;
            if (GameDataStore.Instance.FighterLevelsMap.TryGetValue(fighterLevel, out def))
            {
                AddLevelMasteryNode(def.BasicAttackMasteryId);
                AddLevelMasteryNode(def.WazaAttackMasteryId);
                AddLevelMasteryNode(def.RageDamageMasteryId);
            }
        }

        /// <summary>
        /// Uses the map indexer, so each mastery id in the level definition must exist in
        /// MasteryNodeMap.
        /// </summary>
        private void AddLevelMasteryNode(int nodeId)
        {
            LevelMasteryNodes.Add(new MasteryNodeInfo(GameDataStore.Instance.MasteryNodeMap[nodeId]));
        }

#endregion Private Methods

#region IRewardSummary

        /// <summary>
        /// Spawns the character widget under the anchor. Passing false to SetParent keeps the
        /// prefab's local layout relative to the anchor. The fragment, lock, image, count and card
        /// visuals are hidden so only the fighter shows.
        /// </summary>
        public void InitializeSummaryItem(RewardSummaryItem itemView)
        {
            itemView.CharacterWidget = GameObject.Instantiate(itemView.CharacterPrefab);
            itemView.CharacterWidget.transform.SetParent(itemView.CharacterAnchor, false);
            itemView.CharacterWidget.FighterInfo = this;
            itemView.CharacterWidget.FragmentContainer.gameObject.SetActiveSafe(false);
            itemView.CharacterWidget.LockImageBackground.gameObject.SetActiveSafe(false);
            itemView.ItemName.text = "UNLOCKED";
            itemView.ItemImage.gameObject.SetActiveSafe(false);
            itemView.ItemCount.gameObject.SetActiveSafe(false);
            itemView.CardView.gameObject.SetActiveSafe(false);
        }

#endregion

#region IRewardDisplay

        /// <summary>
        /// RarityStrings needs an entry for every rarity index. Hidden mode shows a generic label
        /// and a reveal prompt. Revealed mode shows the fighter and uses the current call-to-action
        /// text as the format string, so calling it twice formats text that was already formatted.
        /// The sound plays in both modes.
        /// </summary>
        public void InitializeRewardDisplay(RewardItemInfoSubView display)
        {
            display.RarityContainer.SetActiveSafe(true);
            display.RarityText.text = display.RarityStrings[FighterRarity];

            display.RewardCountContainer.SetActiveSafe(true);

            if (display.HideInfo)
            {
                display.NameContainer.SetActiveSafe(true);
                display.ItemName.text = "FIGHTER";
                display.ItemCountContainer.SetActiveSafe(false);
                display.CharacterScrollView.gameObject.SetActiveSafe(false);

                display.DuplicateText.gameObject.SetActive(false);
                display.CallToActionText.text = "TAP TO REVEAL";
            }
            else
            {
                display.NameContainer.SetActiveSafe(false);
                display.ItemCountContainer.SetActiveSafe(false);
                display.CharacterScrollView.gameObject.SetActiveSafe(true);
                display.CharacterScrollView.FighterInfo = this;

                display.CallToActionText.text = string.Format(display.CallToActionText.text, "WAZA");
                display.DuplicateText.text = "DUPLICATE FIGHTER";
            }

            AudioService.Instance.PlaySystemSE("resrv_01");
        }

#endregion

    }
}
