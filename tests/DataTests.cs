/*
 * Checks that the local-mode metadata load fills every GameDataStore map from the JSON tables
 * shipped under Resources/Data and announces completion. Each test first calls Fresh, which resets
 * the engine host, the service locator and the shared formula map, because GameDataStore is one
 * static instance whose contents outlive a test. LoadLocal then builds the services on a new
 * GameObject, starts the load and pumps the engine until the metadata message arrives. Expected
 * sizes come straight from the shipped files, counted by Rows, and are compared with map sizes
 * read through reflection by Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.EventSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
	static readonly string ShippedResources = Path.Combine(AppContext.BaseDirectory, "Resources");

	internal static void Fresh(string resourcesRoot = null)
	{
		EngineHost.Reset();
		// A new random folder on every call keeps data saved by an earlier test out of this one.
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "data-" + Path.GetRandomFileName());
		EngineHost.ResourcesRoot = resourcesRoot;
		ServiceLocator.Clear();
		// The store is one static instance and a second load of the same formulas throws (by design).
		GameDataStore.Instance.FormulaMap.Clear();
	}

	// The metadata step of the boot as GameLoadController does it, in the local mode.
	internal static bool LoadLocal()
	{
		var system = new GameObject("System");
		var localization = system.AddComponent<LocalizationService>();
		localization.Init(Languages.GetLanguageEntries());
		ServiceLocator.Add(localization);
		ServiceLocator.Add(system.AddComponent<GameAPIService>());
		bool loaded = false;
		Action onLoaded = () => loaded = true;
		// The listener is added before Initialize, so a load that completes during that call is
		// still seen.
		Messenger.AddListener("LoadComplete:Metadata", onLoaded);
		GameAPIService.Instance.Initialize(JsonAPIService.DataMode.LocalOnly);
		// This is false when the flag is still unset after the limit given to RunUntil, and the
		// caller's assert then fails.
		bool done = EngineHost.RunUntil(() => loaded, 30);
		// The listener is removed so that a load in a later test cannot set this test's captured
		// flag.
		Messenger.RemoveListener("LoadComplete:Metadata", onLoaded);
		return done;
	}

	static int Rows(string table)
	{
		// This counts the top-level array entries, so each table file must be a JSON array; a
		// missing file throws.
		return JArray.Parse(File.ReadAllText(Path.Combine(ShippedResources, "Data", table + ".json"))).Count;
	}

	static int Count(string map)
	{
		// This reads the public store field named by map through reflection; a misspelt name makes
		// GetField return null, and the call then throws.
		return ((ICollection)typeof(GameDataStore).GetField(map).GetValue(GameDataStore.Instance)).Count;
	}

	[Fact]
	public void LocalLoadFillsEachMapFromItsFileAndBroadcastsLoadComplete()
	{
		Fresh();
		Assert.True(LoadLocal());

		var oneTable = new Dictionary<string, string> {
			{ "FighterMap", "Fighters" }, { "FighterLevelsMap", "FighterLevels" }, { "FighterRarityMap", "FighterRarity" },
			{ "CardMap", "Cards" }, { "AchievementMap", "Achievements" }, { "ConsumableMap", "Consumables" },
			{ "ActMap", "Acts" }, { "ChapterMap", "Chapters" }, { "MapNodeMap", "MapNodes" }, { "StageMap", "Stages" },
			{ "DeckTemplateMap", "DeckTemplates" }, { "MasteriesTemplateMap", "MasteriesTemplates" }, { "LevelsMap", "Levels" },
			{ "LiveEventsMap", "LiveEvents" }, { "LiveEventDetailsMap", "LiveEventDetails" }, { "ElementMap", "Elements" },
			{ "CatalogMetaMap", "CatalogClientMetadata" }, { "FragmentMap", "Fragments" }, { "DojoChallengeTeamMap", "DojoChallengeTeam" },
			{ "DojoChallengeRewardsMap", "DojoChallengeRewards" }, { "DojoChallengeRankMap", "DojoChallengeRank" },
			{ "AssetBundleConfigMap", "AssetBundleConfig" }, { "AssetBundleSectionsMap", "AssetBundleSections" }, { "InboxMap", "InboxMsg" },
			{ "LoadingScreenTipsMap", "LoadingScreenTips" }, { "StoryDifficultyMap", "StoryDifficulty" }, { "FeaturedStoreMap", "FeaturedStores" },
			{ "AIActionDBMap", "AIActionDB" }, { "AICommandDBMap", "AICommandDB" }, { "AIManagementDBMap", "AIManagementDB" },
			{ "FormulaMap", "Formulas" } };
		foreach (var pair in oneTable)
		{
			// The map name is the failure message, so a mismatch says which map is wrong.
			Assert.True(Rows(pair.Value) == Count(pair.Key), pair.Key);
		}
		// Two sheets fill one map; one sheet splits into two maps by each row's type.
		Assert.Equal(Rows("MasteryNodes") + Rows("FighterTierMasteryNodes"), Count("MasteryNodeMap"));
		// Every Constants row lands in exactly one of the two maps, so their sizes add up to the
		// row count.
		Assert.Equal(Rows("Constants"), Count("ConstantsFloatMap") + Count("ConstantsStringMap"));

		var gds = GameDataStore.Instance;
		Assert.Equal("Aiko", gds.FighterMap[1].Name);
		Assert.Equal(3f, gds.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value);
		Assert.Equal("HEALTH-1000", gds.ConstantsStringMap["HEALTH_SLOT_PRODUCT_ID"].Value);
		// This expects 30 for input 3 from the formula loaded out of the Formulas table.
		Assert.Equal(30f, gds.AdventuresBaseXPFormula.Calculate(3));
		// The localization table comes through the same data cache.
		Assert.Equal("Error", Jalrivia.Shared.Localization.Localization.Get("ERROR_ALERT_TITLE"));
	}

	[Fact]
	public void AMissingOrBrokenTableIsLoggedAndLeftEmptyWhileTheRestLoads()
	{
		// A copied resources folder lets the test break files without touching the shipped ones.
		string root = Path.Combine(Path.GetTempPath(), "data-res-" + Path.GetRandomFileName());
		Fresh(root);
		var errors = new List<string>();
		Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
		try
		{
			Directory.CreateDirectory(Path.Combine(root, "Data"));
			foreach (var file in Directory.GetFiles(Path.Combine(ShippedResources, "Data")))
			{
				File.Copy(file, Path.Combine(root, "Data", Path.GetFileName(file)));
			}
			File.Delete(Path.Combine(root, "Data", "Stages.json"));
			// The JSON is cut off, so Cards exists but cannot be parsed.
			File.WriteAllText(Path.Combine(root, "Data", "Cards.json"), "[ { \"_id\": 1, ");
			// The hook is attached only around the load, so the errors list holds that load's
			// messages alone.
			Application.logMessageReceived += onLog;
			Assert.True(LoadLocal());
		}
		finally
		{
			Application.logMessageReceived -= onLog;
			// This is reset in finally so later tests read the shipped resources even if this one
			// fails.
			EngineHost.ResourcesRoot = null;
		}

		Assert.Contains(errors, e => e.Contains("Cards could not be read"));
		Assert.Contains(errors, e => e.Contains("Stages not found"));
		Assert.Empty(GameDataStore.Instance.StageMap);
		Assert.Empty(GameDataStore.Instance.CardMap);
		// Fighters is untouched and still loads every row, so one bad table does not stop the
		// others.
		Assert.Equal(Rows("Fighters"), GameDataStore.Instance.FighterMap.Count);
	}

	[Fact]
	public void AConstantsRowBecomesAFloatOrAStringDefinitionByItsType()
	{
		Fresh();
		// GOOGLEFU_ID becomes the definition's Id, and _type picks the value type.
		var row = JsonConvert.DeserializeObject<Constants_DAL>("{ \"GOOGLEFU_ID\": \"K\", \"_type\": \"float\", \"_value\": [\"1.5\", \"x\", \"2\"] }");
		var floats = Assert.IsType<ConstantsDefinition<float>>(((DALObject)row).Instantiate());
		// Cells that don't parse are left out.
		Assert.Equal(new List<float> { 1.5f, 2f }, floats.Values);
		Assert.Equal("K", ((DALObject)row).Id());

		row._type = "string";
		Assert.Equal(new List<string> { "1.5", "x", "2" }, Assert.IsType<ConstantsDefinition<string>>(((DALObject)row).Instantiate()).Values);
		// The type match is case-sensitive: "Float" yields no definition at all.
		row._type = "Float";
		Assert.Null(((DALObject)row).Instantiate());
	}
}
