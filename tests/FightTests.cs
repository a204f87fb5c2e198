using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.AssetBundleAPI;
using Jalrivia.GameSystem.Startup;
using Jalrivia.GameSystem.Store;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ZalviDor.BattleCore;
using ZalviDor.Common;
using ZalviDor.ElbeTo;
using ZalviDor.GameSystem.FighterCloning;

public class FightTests
{
	static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "fight-" + Path.GetRandomFileName());
		ServiceLocator.Clear();
		GameDataStore.Instance.FormulaMap.Clear();
	}

	// The metadata step of the boot, in the local mode.
	static void LoadGameData()
	{
		var system = new GameObject("System");
		var localization = system.AddComponent<LocalizationService>();
		localization.Init(Languages.GetLanguageEntries());
		ServiceLocator.Add(localization);
		ServiceLocator.Add(system.AddComponent<GameAPIService>());
		bool loaded = false;
		Action onLoaded = () => loaded = true;
		Messenger.AddListener("LoadComplete:Metadata", onLoaded);
		GameAPIService.Instance.Initialize(JsonAPIService.DataMode.LocalOnly);
		Assert.True(EngineHost.RunUntil(() => loaded, 30));
		Messenger.RemoveListener("LoadComplete:Metadata", onLoaded);
	}

	static BattleContext TwoFighters(int player, int opponent)
	{
		var context = new BattleContext();
		foreach (int id in new[] { player, opponent })
		{
			context.Fighters.Add(new FighterContext { Fighter = new FighterInfo(GameDataStore.Instance.FighterMap[id]) });
		}
		return context;
	}

	// The backend as the boot joins it: the title's configuration, then the account check.
	static void StartBackend()
	{
		var queue = typeof(PlayfabRateLimitedClientAPI).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		queue.GetType().GetMethod("Clear").Invoke(queue, null);
		var playfab = new GameObject("Backend").AddComponent<PlayfabService>();
		var config = new PlayfabService.PlayfabAPIConfiguration
		{
			TitleId = "T", MetadataEnvironment = "local", AppVersion = "1.0",
			AugmentedDispatcher = new AugmentedResponseService(),
			InventoryUpdater = (IInventoryUpdater)Activator.CreateInstance(typeof(InventoryExchange).Assembly.GetType("Jalrivia.GameSystem.Store.InventoryUpdateResponseListener"), true),
		};
		bool online = false, accountChecked = false;
		playfab.Initialize(config, null, ok => online = ok);
		Assert.True(EngineHost.RunUntil(() => online, 10));
		new AccountController().AccountCheck(false, () => accountChecked = true, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => accountChecked, 20));
	}

	// Frames until the backend has answered; its rate limits count wall-clock seconds.
	static bool Answered(Func<bool> done)
	{
		return EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(20); return done(); }, 600);
	}

	[Fact]
	public void AFightOfTwoDataFightersRunsToItsEndAndItsResultReachesTheBattleUIAndFightingService()
	{
		Fresh();
		KeyValueStorage.Init(Application.persistentDataPath);
		new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
		StartBackend();
		LoadGameData();
		// The sound device and the services the fight goes through, added as the boot adds them.
		typeof(CriWareComponentControl).GetField("isInstantiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		CriWareComponentControl.SetupComponents();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CriWare/BGMController"));
		EngineHost.Frame();
		AudioService.Instance.Initialize();
		new GameObject("UICamera").AddComponent<Camera>();
		var canvas = new GameObject("UICanvas");
		canvas.SetActive(false);
		var ui = canvas.AddComponent<UICanvas>();
		ui.Canvas = canvas.AddComponent<Canvas>();
		ui.PanelParent = canvas.transform;
		canvas.SetActive(true);
		var game = new GameObject("GameController");
		ServiceLocator.Add(game.AddComponent<ModelService>());
		GameDataStore.Instance.InitializeModels();
		foreach (var type in new[] { typeof(SceneLoaderService), typeof(UIResourceService), typeof(StoryService), typeof(LiveEventsService),
			typeof(DojoService), typeof(DeckService), typeof(AIDatabaseService), typeof(UserAccountService),
			typeof(FighterCloningService), typeof(FighterPreviewService), typeof(ThirdDimensionUIService), typeof(BindingService), typeof(FightingService) })
		{
			ServiceLocator.Add((object)game.AddComponent(type));
		}
		ThirdDimensionUIService.Instance.ThirdDimensionCamera = new GameObject("3D Camera").AddComponent<Camera>();
		var fighting = FightingService.Instance;
		var binding = BindingService.Instance;
		fighting.Initialize(true);
		bool accountRead = false, inventoryRead = false;
		UserAccountService.Instance.Initialize(fighting.PlayerInfo, () => accountRead = true, e => Assert.Fail(e));
		Assert.True(Answered(() => accountRead));
		ServiceLocator.Get<IStoreAPI>().GetCatalog(catalog => fighting.PlayerInfo.Catalog = catalog, e => Assert.Fail(e.ErrorMessage), (e, again) => false);
		Assert.True(Answered(() => fighting.PlayerInfo.Catalog != null));
		fighting.UpdateInventory(() => inventoryRead = true, e => Assert.Fail(e));
		Assert.True(Answered(() => inventoryRead));
		var bundles = game.AddComponent<AssetBundleService>();
		ServiceLocator.Add(bundles);
		bundles.InitializeLocal(() => { }, () => { }, error => { }, (name, loaded, requested) => { }, (name, loaded, requested) => { });
		ViewManager.Instance.PreloadPanels(new List<string> { "pBattleUI" }, false, success => Assert.True(success));
		ViewManager.Instance.InitializePanels();
		// The battle scene's objects, as the engine builds them when the scene loads (the engine
		// stand-in's scenes have none).
		Action<Scene, LoadSceneMode> onSceneLoaded = (scene, mode) =>
		{
			if (scene.name == "GameModeBattle" && BattleCoreMain.instance == null)
				UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/GameModeBattle"));
		};
		SceneManager.sceneLoaded += onSceneLoaded;

		// The player's starter fighter against the other fighter of the game data with its starter
		// deck, set up as LoadInGameTask does.
		var player = Assert.Single(fighting.PlayerInfo.Fighters);
		bool playerRead = false;
		fighting.UpdateFighterFromBackend(player, f => playerRead = true, e => Assert.Fail(e));
		Assert.True(Answered(() => playerRead));
		Assert.NotEmpty(player.ActiveDeck.Cards);
		var opponent = GameDataStore.Instance.FighterMap.Values.First(d => d.Id != player.FighterId);
		var context = new BattleContext { BattleType = BattleContext.FightType.Regular, Origin = (int)BattleContext.FightOrigin.None, StageName = "s001", BattleDuration = 99 };
		context.Fighters.Add(new FighterContext { Fighter = player });
		context.Fighters.Add(new FighterContext { Fighter = FighterInfo.CreateFighterAI(opponent, GameDataStore.Instance.DeckTemplateMap.Values.First(t => t.FighterId == opponent.Id).Id) });
		context.Fighters[0].Opponent = context.Fighters[1];
		context.Fighters[1].Opponent = context.Fighters[0];
		binding.Context = context;
		for (int i = 0; i < 2; i++)
		{
			context.Fighters[i].FighterIndex = i;
			context.Fighters[i].Deck = context.Fighters[i].Fighter.ActiveDeck;
			context.Fighters[i].Initialize();
		}
		BattleResults published = null;
		bool rewarded = false;
		Action<BattleContext, BattleResults> onPublished = (c, r) => published = r;
		Action<RewardInfo, int, Dictionary<string, int>, int> onRewards = (reward, origin, currency, xp) => rewarded = true;
		Messenger.AddListener("MatchResultsPublishedMsg", onPublished);
		Messenger.AddListener("MatchRewardsPublishedMsg", onRewards);
		try
		{
			binding.LoadFightScene();
			Assert.True(EngineHost.RunUntil(() => BattleCoreMain.instance != null && context.FightActive, 600));
			var damages = new List<int>();
			BattleCoreMain.instance.DamageRegistered += (no, damage) => damages.Add(damage);
			var view = ViewManager.Instance.GetPanel("pBattleUI").GetComponent<BattleUIView>();

			// The player stands still while the engine's CPU fights: its hits show in the damage
			// pool and its cards leave the rival deck.
			Func<bool> cardUsed = () => view.RivalWazaCardDeck.GetComponentsInChildren<Animator>(true).Any(card => card.GetBool("Vanish"));
			Assert.True(EngineHost.RunUntil(cardUsed, 60 * 30));
			Assert.Contains(view.Battle.DamagePool.GetComponentsInChildren<UI_ImageDigit>(true), digit => digit.value > 0);
			Assert.NotEmpty(damages);

			// KO: the result is the player's loss, and after its countdown it goes to FightingService,
			// which announces it and has the backend arbitrate it.
			Assert.True(EngineHost.RunUntil(() => binding.Results != null, 60 * 100));
			Assert.Equal(BattleResults.ResultType.Loss, binding.Results.TypeOfResult);
			Assert.True(context.Fighters[1].Fighter.FighterHPCurrent > 0);
			Assert.True(Answered(() => rewarded));
			Assert.Same(binding.Results, published);
			Assert.Equal(0, player.FighterHPCurrent);
			Assert.True(player.FighterKnockedOut);
			Assert.Equal(BindingService.States.MainMenu, binding.State);
		}
		finally
		{
			SceneManager.sceneLoaded -= onSceneLoaded;
			Messenger.RemoveListener("MatchResultsPublishedMsg", onPublished);
			Messenger.RemoveListener("MatchRewardsPublishedMsg", onRewards);
		}
	}

	[Fact]
	public void TheResultGoesToTheHealthierFighterUnlessTheContextForcesOne()
	{
		Fresh();
		LoadGameData();
		var context = TwoFighters(1, 2);
		var results = new BattleResults(context, new GamePlayLog());

		context.Fighters[0].Fighter.FighterHPCurrent = 100;
		context.Fighters[1].Fighter.FighterHPCurrent = 300;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Loss, results.TypeOfResult);

		context.Fighters[0].Fighter.FighterHPCurrent = 400;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Win, results.TypeOfResult);

		context.ForcedResultType = BattleResults.ResultType.Draw;
		results.CalculateResults();
		Assert.Equal(BattleResults.ResultType.Draw, results.TypeOfResult);
		Assert.Equal((int)BattleResults.ResultType.Draw, results.ResultAsInt);
	}

	[Fact]
	public void PersistentHealthIsKeptUnlessADojoFightHasNoChallengeAndResetKeepsTheFightsSettings()
	{
		Fresh();
		LoadGameData();
		var context = TwoFighters(1, 2);
		var fighter = context.Fighters[0].Fighter;

		context.Origin = (int)BattleContext.FightOrigin.DojoChallenge;
		context.SetPersistentHealth(0, 10);
		Assert.Equal(fighter.FighterHPMax, fighter.FighterHPCurrent);

		context.Origin = (int)BattleContext.FightOrigin.Story;
		context.SetPersistentHealth(0, 0);
		Assert.Equal(0, fighter.FighterHPCurrent);
		Assert.True(fighter.FighterKnockedOut);
		Assert.True(fighter.FighterTimeStamp > 0);

		context.ForcedResultType = BattleResults.ResultType.Win;
		context.BattleDuration = 42;
		context.PublishResultsToBackend = false;
		context.Reset();
		Assert.Empty(context.Fighters);
		Assert.Equal(BattleResults.ResultType.None, context.ForcedResultType);
		Assert.Equal(0, context.BattleDuration);
		Assert.Equal((int)BattleContext.FightOrigin.Story, context.Origin);
		Assert.False(context.PublishResultsToBackend);
	}

	[Fact]
	public void FightingServiceOnlyAnnouncesATutorialResultAndAsksTheBackendNothing()
	{
		Fresh();
		LoadGameData();
		var fighting = new GameObject("Fighting").AddComponent<FightingService>();
		var context = TwoFighters(1, 2);
		context.BattleType = BattleContext.FightType.Tutorial;
		var results = new BattleResults(context, new GamePlayLog());
		BattleResults announced = null;
		Action<BattleContext, BattleResults> onPublished = (c, r) => announced = r;
		Messenger.AddListener("MatchResultsPublishedMsg", onPublished);
		// Without its backend services any server call would throw.
		fighting.PublishMatchResults(results, () => Assert.Fail("arbitrated"), e => Assert.Fail(e));
		Messenger.RemoveListener("MatchResultsPublishedMsg", onPublished);
		Assert.Same(results, announced);
	}
}
