using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameBackend;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Startup;
using Jalrivia.GameSystem.Store;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Threading;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using Xunit;
using ZalviDor.Common;

public class SoundAndAnalyticsTests
{
	static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "sound-" + Path.GetRandomFileName());
		ServiceLocator.Clear();
		KeyValueStorage.Init(Application.persistentDataPath);
		new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
	}

	// As the boot chain does: the sound device's objects, then the BGM controller prefab (started
	// at the next frame), then the audio service.
	static void BootSound()
	{
		// CriWareComponentControl creates its objects once a process; each test has a new scene.
		typeof(CriWareComponentControl).GetField("isInstantiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		CriWareComponentControl.SetupComponents();
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CriWare/BGMController"));
		EngineHost.Frame();
		AudioService.Instance.Initialize();
	}

	static CriAtomExPlayback[] Playing(string cueSheet)
	{
		return CriAtomExPlayback.Playing.Where(p => p.cueSheet == cueSheet).ToArray();
	}

	[Fact]
	public void MenuMusicAndAButtonsClickSoundPlayThroughTheAudioService()
	{
		Fresh();
		BootSound();
		Assert.Single(Playing("rm_Bgm_menu"));

		var go = new GameObject("OkButton");
		go.SetActive(false);
		var button = go.AddComponent<Button>();
		go.AddComponent<AudioButtonComponent>().AudioOption = BaseAudioComponent.TapAudioOptions.PositiveTap;
		go.SetActive(true);
		button.onClick.Invoke();

		Assert.Equal(new[] { "ps_tap_01" }, Playing("se_Aly_Basic").Select(p => p.cueName));
		Assert.Single(Playing("rm_Bgm_menu"));
	}

	[Fact]
	public void TheSameMusicGoesOnAndOtherMusicReplacesItsCueSheet()
	{
		Fresh();
		BootSound();
		var menu = Playing("rm_Bgm_menu").Single();

		AudioService.Instance.PlayMusic("menu");
		Assert.Equal(menu.id, Playing("rm_Bgm_menu").Single().id);

		AudioService.Instance.PlayMusic("shop");
		Assert.Empty(Playing("rm_Bgm_menu"));
		Assert.Null(CriAtom.GetCueSheet("rm_Bgm_menu"));
		Assert.Single(Playing("rm_Bgm_shop"));
	}

	const string AnalyticsUrl = "http://127.0.0.1:5080/analytics/";

	// The player's side as the boot chain builds it before CLYDE: the backend logged in ("Init
	// Backend"), the local game data ("Init Metadata"), then the services of "Init Services" that
	// the events read, with the player's account loaded; then CLYDE, as "Init Services" adds it.
	static void StartAnalytics()
	{
		Fresh();
		// The backend rate limiter's queue is static: requests left by another test would replay first.
		var queue = typeof(PlayfabRateLimitedClientAPI).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		queue.GetType().GetMethod("Clear").Invoke(queue, null);
		GameBackendServer.Start(5080);
		var system = new GameObject("System");
		ServiceLocator.Add(system.AddComponent<TaskService>());
		ServiceLocator.Add(system.AddComponent<ElbeToApplicationInfoService>());
		var localization = system.AddComponent<LocalizationService>();
		localization.Init(Languages.GetLanguageEntries());
		ServiceLocator.Add(localization);
		var playfab = system.AddComponent<PlayfabService>();
		var config = new PlayfabService.PlayfabAPIConfiguration
		{
			TitleId = "T", MetadataEnvironment = "local", AppVersion = "1.0",
			AugmentedDispatcher = new AugmentedResponseService(),
			InventoryUpdater = (IInventoryUpdater)Activator.CreateInstance(typeof(InventoryExchange).Assembly.GetType("Jalrivia.GameSystem.Store.InventoryUpdateResponseListener"), true),
		};
		bool online = false, accountChecked = false, loaded = false;
		playfab.Initialize(config, null, ok => online = ok);
		Assert.True(EngineHost.RunUntil(() => online, 10));
		new AccountController().AccountCheck(false, () => accountChecked = true, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => accountChecked, 20));
		var be = system.AddComponent<BeService>();
		ServiceLocator.Add(be);
		be.Setup("http://127.0.0.1:5080", ServiceLocator.Get<IAugmentedResponseDispatcher>());
		bool beReady = false;
		be.Login(ServiceLocator.Get<IPlayer>().SessionTicket, () => beReady = true, again => false);
		Assert.True(EngineHost.RunUntil(() => beReady, 60));
		ServiceLocator.Add(system.AddComponent<GameAPIService>());
		Action onLoaded = () => loaded = true;
		Messenger.AddListener("LoadComplete:Metadata", onLoaded);
		GameAPIService.Instance.Initialize(JsonAPIService.DataMode.LocalOnly);
		Assert.True(EngineHost.RunUntil(() => loaded, 30));
		Messenger.RemoveListener("LoadComplete:Metadata", onLoaded);

		var game = new GameObject("GameController");
		ServiceLocator.Add(game.AddComponent<ModelService>());
		ServiceLocator.Add(game.AddComponent<StoryService>());
		ServiceLocator.Add(game.AddComponent<LiveEventsService>());
		ServiceLocator.Add(game.AddComponent<DojoService>());
		ServiceLocator.Add(game.AddComponent<DeckService>());
		ServiceLocator.Add(game.AddComponent<AttackService>());
		ServiceLocator.Add(game.AddComponent<AchievementService>());
		ServiceLocator.Add(game.AddComponent<UserAccountService>());
		var fighting = game.AddComponent<FightingService>();
		ServiceLocator.Add(fighting);
		// The account and the store's offers as FightingService loads them at its full start.
		fighting.Initialize(true);
		bool account = false;
		UserAccountService.Instance.Initialize(fighting.PlayerInfo, () => account = true, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => account, 60));
		var store = ServiceLocator.Get<IStoreAPI>();
		store.GetCatalog(catalog => store.GetOffers(offers => fighting.PlayerInfo.Offers = offers, e => Assert.Fail(e.ErrorMessage), null), e => Assert.Fail(e.ErrorMessage), null);
		Assert.True(EngineHost.RunUntil(() => fighting.PlayerInfo.Offers != null, 60));
		fighting.IntializeIAPStore(fighting.PlayerInfo.Offers);

		var clyde = game.AddComponent<CLYDE>();
		clyde.InitializeCLYDE(AnalyticsUrl, true);
		ServiceLocator.Add(clyde);
	}

	static JObject Sent(string eventName)
	{
		JObject sent = null;
		// The events go over HTTP on other threads: frames with a little real time between them.
		EngineHost.RunUntil(() => { System.Threading.Thread.Sleep(2); return (sent = AnalyticsKeeper.Events.LastOrDefault(e => (string)e["event_name"] == eventName)) != null; }, 600);
		Assert.NotNull(sent);
		return JObject.Parse((string)sent["parameters"]);
	}

	[Fact]
	public void APurchaseEventReachesTheAnalyticsStandInWithTheFieldsOfThePurchase()
	{
		StartAnalytics();
		UnityPurchasing.PurchasesSucceed = true;
		try
		{
			ServiceLocator.Get<IInAppPurchaseAPI>().PurchaseProductID("BNDL-HC-100", id => { }, failure => { });
			var purchase = Sent("purchase");
			Assert.Equal("BNDL-HC-100", (string)purchase["item_id"]);
			Assert.Equal(100, (int)purchase["amount"]);
			Assert.False(string.IsNullOrEmpty((string)purchase["transaction_id"]));
		}
		finally { UnityPurchasing.PurchasesSucceed = false; GameBackendServer.Stop(); }
	}

	[Fact]
	public void CurrencyInEventsGoByCurrencyCodeAndAnEmptySourceSendsNone()
	{
		StartAnalytics();
		try
		{
			var wallet = UserAccountService.Instance.Wallet;
			ClydeEventBuilder.CurrencyInSendEventCLYDE("COINS-NO-SOURCE", "Coins", "SC", 7, "");
			ClydeEventBuilder.CurrencyInSendEventCLYDE("SHARDS", "Shards", "FC", 5, "fight");
			ClydeEventBuilder.CurrencyInSendEventCLYDE("GEMS", "Gems", "HC", 100, "store");

			var gems = Sent("gems_in");
			Assert.Equal("GEMS", (string)gems["item_id"]);
			Assert.Equal(100, (int)gems["amount"]);
			Assert.Equal("store", (string)gems["source"]);
			Assert.Equal((int)wallet.HardCurrency, (int)gems["gems_wallet"]);
			// The shards wallet is the four shard currencies together, with the amount added.
			var shards = Sent("shards_in");
			Assert.Equal((int)(wallet.EarthCurrency + wallet.FireCurrency + wallet.WaterCurrency + wallet.LightningCurrency) + 5, (int)shards["shards_wallet"]);
			Assert.DoesNotContain(AnalyticsKeeper.Events, e => ((string)e["parameters"]).Contains("COINS-NO-SOURCE"));
		}
		finally { GameBackendServer.Stop(); }
	}
}
