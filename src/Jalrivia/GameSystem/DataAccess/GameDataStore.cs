/*
 * Holds all loaded game definitions as one process-wide store. There is one public dictionary per
 * metadata table, plus named fields for specific formula types. GameAPIService fills the
 * dictionaries directly and later passes formulas to SetFormulas. SetFormulas uses reflection to
 * drop each formula into the field whose name matches its class name, then indexes every formula
 * by id. Instance creates the store on first access and returns that same object afterwards. Reset
 * empties only the fighter and card maps, so the other tables keep their entries across loads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Jalrivia.GameSystem.Base;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Formulas;
using Jalrivia.GameSystem.Model;

namespace Jalrivia.GameSystem.DataAccess
{
    public class GameDataStore
    {
        // Manual loads
        public AdventuresBaseXPFormula AdventuresBaseXPFormula;
        public AdventuresAdditionalXPFormula AdventuresAdditionalXPFormula;

        /// <summary>
        /// Backing field for Instance; null until first access.
        /// </summary>
        static GameDataStore instance;
        // Autoload
        public Dictionary<int, FighterDefinition> FighterMap = new Dictionary<int, FighterDefinition>();
        public Dictionary<int, FighterLevelsDefinition> FighterLevelsMap = new Dictionary<int, FighterLevelsDefinition>();
        public Dictionary<int, FighterRarityDefinition> FighterRarityMap = new Dictionary<int, FighterRarityDefinition>();
        public Dictionary<int, CardDefinition> CardMap = new Dictionary<int, CardDefinition>();
        public Dictionary<int, ConsumableDefinition> ConsumableMap = new Dictionary<int, ConsumableDefinition>();
        public Dictionary<int, ActDefinition> ActMap = new Dictionary<int, ActDefinition>();
        public Dictionary<int, ChapterDefinition> ChapterMap = new Dictionary<int, ChapterDefinition>();
        public Dictionary<int, MapNodeDefinition> MapNodeMap = new Dictionary<int, MapNodeDefinition>();
        public Dictionary<int, StageDefinition> StageMap = new Dictionary<int, StageDefinition>();
        public Dictionary<int, DeckTemplateDefinition> DeckTemplateMap = new Dictionary<int, DeckTemplateDefinition>();
        public Dictionary<int, MasteriesTemplateDefinition> MasteriesTemplateMap = new Dictionary<int, MasteriesTemplateDefinition>();
        public Dictionary<int, LevelDefinition> LevelsMap = new Dictionary<int, LevelDefinition>();
        public Dictionary<int, LiveEventDefinition> LiveEventsMap = new Dictionary<int, LiveEventDefinition>();
        public Dictionary<int, LiveEventDetailsDefinition> LiveEventDetailsMap = new Dictionary<int, LiveEventDetailsDefinition>();
        public Dictionary<int, ElementDefinition> ElementMap = new Dictionary<int, ElementDefinition>();
        public Dictionary<int, MasteryNodeDefinition> MasteryNodeMap = new Dictionary<int, MasteryNodeDefinition>();
        public Dictionary<int, AchievementDefinition> AchievementMap = new Dictionary<int, AchievementDefinition>();
        public Dictionary<String, InboxMessageDefinition> InboxMap = new Dictionary<string, InboxMessageDefinition>();
        public Dictionary<int, LoadingScreenTipsDefinition> LoadingScreenTipsMap = new Dictionary<int, LoadingScreenTipsDefinition>();
        public Dictionary<int, StoryDifficultyDefinition> StoryDifficultyMap = new Dictionary<int, StoryDifficultyDefinition>();
        public Dictionary<String, FragmentDefinition> FragmentMap = new Dictionary<String, FragmentDefinition>();
        public Dictionary<int, DojoChallengeTeamDefinition> DojoChallengeTeamMap = new Dictionary<int, DojoChallengeTeamDefinition>();
        public Dictionary<int, DojoChallengeRewardsDefinition> DojoChallengeRewardsMap = new Dictionary<int, DojoChallengeRewardsDefinition>();
        public Dictionary<int, DojoChallengeRankDefinition> DojoChallengeRankMap = new Dictionary<int, DojoChallengeRankDefinition>();
        public Dictionary<String, CatalogMetadataDefinition> CatalogMetaMap = new Dictionary<String, CatalogMetadataDefinition>();
        public Dictionary<int, FeaturedStoresDefinition> FeaturedStoreMap = new Dictionary<int, FeaturedStoresDefinition>();
        /// <summary>
        /// Unlike the other maps, this one is filled by SetFormulasMap here; Reset does not clear
        /// it, so adding an id that is already present throws.
        /// </summary>
        public Dictionary<int, Formula> FormulaMap = new Dictionary<int, Formula>();
        public Dictionary<int, AssetBundleConfigDefinition> AssetBundleConfigMap = new Dictionary<int, AssetBundleConfigDefinition>();
        public Dictionary<String, AssetBundleSectionsDefinition> AssetBundleSectionsMap = new Dictionary<string, AssetBundleSectionsDefinition>();
        public Dictionary<String, ConstantsDefinition<float>> ConstantsFloatMap = new Dictionary<string, ConstantsDefinition<float>>();
        public Dictionary<String, ConstantsDefinition<string>> ConstantsStringMap = new Dictionary<string, ConstantsDefinition<string>>();
        public Dictionary<int, AIActionDBDefinition> AIActionDBMap = new Dictionary<int, AIActionDBDefinition>();
        public Dictionary<int, AICommandDBDefinition> AICommandDBMap = new Dictionary<int, AICommandDBDefinition>();
        public Dictionary<int, AIManagementDBDefinition> AIManagementDBMap = new Dictionary<int, AIManagementDBDefinition>();

        public GameDataStore() { }
        public static GameDataStore Instance
        {
            // Lazy creation with a plain null check: the first caller creates the store and every
            // later call gets that same object.
            get
            {
                // Check out if it's null
                if (instance == null)
                {
                    instance = new GameDataStore();
                }

                return instance;
            }
        }

        /// <summary>
        /// Clears the fighter and card definitions before a new load.
        /// </summary>
        public void Reset()
        {
            FighterMap.Clear();
            CardMap.Clear();
        }

        public void InitializeModels()
        {
            GameModel model = new GameModel(this);
        }

        public void SetFormulas(Formula[] formulas)
        {
            foreach (Formula formula in formulas)
            {
                if (formula != null)
                {
                    // Example: a formula of class AdventuresBaseXPFormula yields that name,
                    // matches the public field of the same name and is assigned to it. A class
                    // with no such field is skipped here but still reaches FormulaMap. If two
                    // formulas share a class, the later one in the array wins.
                    var type = formula.GetType().Name;
                    // Looks on the runtime type of this store, so public instance fields declared
                    // on a subclass match too; static and non-public fields are never matched.
                    FieldInfo info = this.GetType().GetField(type, BindingFlags.Public | BindingFlags.Instance);
                    if (info != null)
                    {
                        info.SetValue(this, formula);
                    }
                }

            }
            // Runs after all field assignments, so if it throws on a duplicate id the fields have
            // already been set.
            SetFormulasMap(formulas);
        }

        public void SetFormulasMap(Formula[] formulas)
        {
            foreach (Formula formula in formulas)
            {
                if (formula != null)
                {
                    // Ids must be unique within the array and against what the map already holds.
                    // The first repeat throws, and formulas earlier in this array stay added.
                    if (!FormulaMap.ContainsKey(formula.id))
                    {
                        FormulaMap.Add(formula.id, formula);
                    }
                    else
                    {
                        throw new Exception(string.Format("Formula with id {0} already added in FormulaMap, please check Formula worksheet", formula.id));
                    }
                }
            }
        }
    }
}
