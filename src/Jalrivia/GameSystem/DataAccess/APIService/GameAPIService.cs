/*
 * Loads every game metadata table into the shared GameDataStore, then starts the localization
 * load. QueueMetadataLoad resets the store and issues one LoadMetadataResource call per sheet
 * name. Each call pairs a DAL row type with a key type, a definition type and a target dictionary.
 * It then waits on the queued tasks and appends a CompletedLoad step to the given schedule. That
 * step moves the collected formulas into the store and gives this service's cache to the
 * LocalizationService. The index and base endpoints the base class asks for come only from
 * SetEndpoints and are null until it is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Formulas;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.TaskSystem;

namespace Jalrivia.GameSystem.DataAccess.APIService
{
    public class GameAPIService : JsonAPIService
    {
        private string metadataIndexEndpoint;
        private string metadataBaseURL;

        public GameAPIService() { }

        /// <summary>
        /// Resolved through ServiceLocator on every access, so an instance must be registered there
        /// for this property to return it.
        /// </summary>
        public static GameAPIService Instance
        {
            get { return ServiceLocator.Get<GameAPIService>(); }
        }

        public override string GetIndexAPIEndpoint()
        {
            return metadataIndexEndpoint;
        }

        public override string GetBaseAPIEndpoint()
        {
            return metadataBaseURL;
        }

        /// <summary>
        /// Stores both strings as given, with no checks; the getters above return them unchanged,
        /// so a null or empty value passes straight through.
        /// </summary>
        public void SetEndpoints(string metaIndex, string metaBase)
        {
            metadataIndexEndpoint = metaIndex;
            metadataBaseURL = metaBase;
        }

        protected override void QueueMetadataLoad(Task schedule)
        {
            GameDataStore gds = GameDataStore.Instance;
            // Only FighterMap and CardMap are emptied here, so the other maps, including the
            // store's own FormulaMap, keep any entries from an earlier load.
            gds.Reset();
            // Formulas go into this local map, not a store map; the closure below reads it when
            // CompletedLoad runs and passes its values to SetFormulas.
            var FormulaMap = new Dictionary<int, Formula>();
            // manual loads
            LoadMetadataResource<Formula_DAL, int, Formula>(FormulaMap, "Formulas");
			// auto loads
			LoadMetadataResource<Fighter_DAL, int, FighterDefinition>(gds.FighterMap, "Fighters");
            LoadMetadataResource<FighterLevels_DAL, int, FighterLevelsDefinition>(gds.FighterLevelsMap, "FighterLevels");
            LoadMetadataResource<FighterRarity_DAL, int, FighterRarityDefinition>(gds.FighterRarityMap, "FighterRarity");
            LoadMetadataResource<Card_DAL, int, CardDefinition>(gds.CardMap, "Cards");
            LoadMetadataResource<Achievement_DAL, int, AchievementDefinition>(gds.AchievementMap, "Achievements");
            LoadMetadataResource<Consumable_DAL, int, ConsumableDefinition>(gds.ConsumableMap, "Consumables");
            LoadMetadataResource<Act_DAL, int, ActDefinition>(gds.ActMap, "Acts");
            LoadMetadataResource<Chapter_DAL, int, ChapterDefinition>(gds.ChapterMap, "Chapters");
            LoadMetadataResource<MapNode_DAL, int, MapNodeDefinition>(gds.MapNodeMap, "MapNodes");
            LoadMetadataResource<Stage_DAL, int, StageDefinition>(gds.StageMap, "Stages");
            LoadMetadataResource<DeckTemplate_DAL, int, DeckTemplateDefinition>(gds.DeckTemplateMap, "DeckTemplates");
            LoadMetadataResource<MasteriesTemplate_DAL, int, MasteriesTemplateDefinition>(gds.MasteriesTemplateMap, "MasteriesTemplates");
            LoadMetadataResource<Level_DAL, int, LevelDefinition>(gds.LevelsMap, "Levels");
            LoadMetadataResource<LiveEvent_DAL, int, LiveEventDefinition>(gds.LiveEventsMap, "LiveEvents");
            LoadMetadataResource<LiveEventDetails_DAL, int, LiveEventDetailsDefinition>(gds.LiveEventDetailsMap, "LiveEventDetails");
            LoadMetadataResource<Element_DAL, int, ElementDefinition>(gds.ElementMap, "Elements");			
            LoadMetadataResource<MasteryNode_DAL, int, MasteryNodeDefinition>(gds.MasteryNodeMap, "MasteryNodes");
            // A second sheet feeds the same MasteryNodeMap as the line above, passing an extra
            // false argument that the other calls leave at its default.
            LoadMetadataResource<MasteryNode_DAL, int, MasteryNodeDefinition>(gds.MasteryNodeMap, "FighterTierMasteryNodes", false);
            LoadMetadataResource<CatalogClientMetadata_DAL, String, CatalogMetadataDefinition>(gds.CatalogMetaMap, "CatalogClientMetadata");
            LoadMetadataResource<Fragment_DAL, String, FragmentDefinition>(gds.FragmentMap, "Fragments");
            LoadMetadataResource<DojoChallengeTeam_DAL, int, DojoChallengeTeamDefinition>(gds.DojoChallengeTeamMap, "DojoChallengeTeam");
            LoadMetadataResource<DojoChallengeRewards_DAL, int, DojoChallengeRewardsDefinition>(gds.DojoChallengeRewardsMap, "DojoChallengeRewards");
            LoadMetadataResource<DojoChallengeRank_DAL, int, DojoChallengeRankDefinition>(gds.DojoChallengeRankMap, "DojoChallengeRank");
            LoadMetadataResource<AssetBundleConfig_DAL, int, AssetBundleConfigDefinition>(gds.AssetBundleConfigMap, "AssetBundleConfig");
            LoadMetadataResource<AssetBundleSections_DAL, String, AssetBundleSectionsDefinition>(gds.AssetBundleSectionsMap, "AssetBundleSections");
            LoadMetadataResource<InboxMessage_DAL, String, InboxMessageDefinition>(gds.InboxMap, "InboxMsg");
            LoadMetadataResource<LoadingScreenTips_DAL, int, LoadingScreenTipsDefinition>(gds.LoadingScreenTipsMap, "LoadingScreenTips");
            LoadMetadataResource<StoryDifficulty_DAL, int, StoryDifficultyDefinition>(gds.StoryDifficultyMap, "StoryDifficulty");
            // The Constants sheet is requested twice with the same DAL type: once as string-valued
            // definitions and once as float-valued ones, each into its own String-keyed map.
            LoadMetadataResource<Constants_DAL, String, ConstantsDefinition<String>>(gds.ConstantsStringMap, "Constants");
            LoadMetadataResource<Constants_DAL, String, ConstantsDefinition<float>>(gds.ConstantsFloatMap, "Constants");
            LoadMetadataResource<FeaturedStores_DAL, int, FeaturedStoresDefinition>(gds.FeaturedStoreMap, "FeaturedStores");
            LoadMetadataResource<AIActionDB_DAL, int, AIActionDBDefinition>(gds.AIActionDBMap, "AIActionDB");
            LoadMetadataResource<AICommandDB_DAL, int, AICommandDBDefinition>(gds.AICommandDBMap, "AICommandDB");
            LoadMetadataResource<AIManagementDB_DAL, int, AIManagementDBDefinition>(gds.AIManagementDBMap, "AIManagementDB");
            // Called before the then step, so the completion handler is appended after the wait on
            // the load tasks.
            QueueWaitForFinishedTasks();
            schedule
                .then("CompletedLoad", delegate
                {
                    // SetFormulas skips null entries and throws on the first id that is already in
                    // the store's FormulaMap.
                    gds.SetFormulas(FormulaMap.Values.ToArray());
                    var loc = ServiceLocator.Get<LocalizationService>();
                    // Assigned before LoadLanguage is called, so that call sees this service's
                    // cache.
                    loc.CacheService = cacheService;
                    loc.LoadLanguage("Localization");
                    return true;
                });
        }
    }
}
