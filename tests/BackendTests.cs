using System;
using System.Collections.Generic;
using System.IO;
using GameBackend;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Startup;
using Jalrivia.GameSystem.Store;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.WalletAPI;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Threading;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BackendTests
{
	internal static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "backend-" + Path.GetRandomFileName());
		PlayFab.Internal.PlayFabServer.DataPath = EngineHost.PersistentDataPath + "-server";
		ServiceLocator.Clear();
		// What another test left in the game's statics: its queued requests would replay first.
		GameStart.NewProcess();
	}

	// The backend as the boot chain joins it ("Init Backend"): PlayfabService initialised with
	// the title's configuration, then the account check (which a debug start skips). The same
	// persistent folder is a second start of the same device.
	internal static void Start(bool debugStart = false)
	{
		EngineHost.Reset();
		ServiceLocator.Clear();
		GameStart.NewProcess();
		KeyValueStorage.Init(Application.persistentDataPath);
		new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
		var playfab = new GameObject("Backend").AddComponent<PlayfabService>();
		var config = new PlayfabService.PlayfabAPIConfiguration
		{
			TitleId = "T", MetadataEnvironment = "local", AppVersion = "1.0",
			AugmentedDispatcher = new AugmentedResponseService(),
			InventoryUpdater = (IInventoryUpdater)Activator.CreateInstance(typeof(InventoryExchange).Assembly.GetType("Jalrivia.GameSystem.Store.InventoryUpdateResponseListener"), true),
		};
		bool online = false, accountChecked = false;
		playfab.Initialize(config, null, ok => online = ok);
		Assert.True(GameStart.Until(() => online, 10));
		new AccountController().AccountCheck(debugStart, () => accountChecked = true, e => Assert.Fail(e));
		Assert.True(GameStart.Until(() => accountChecked, 20));
		// The game loads the catalog before the inventory, whose items refer to its products.
		Await<ICatalog>(done => ServiceLocator.Get<IStoreAPI>().GetCatalog(done, e => Assert.Fail(e.ErrorMessage), NoRetry));
	}

	// The game's own backend as "Initialize custom backend" joins it: at the settings' address,
	// logged in with the session ticket.
	internal static BeService LogInToCustomBackend()
	{
		var system = new GameObject("System");
		var appInfo = system.AddComponent<ElbeToApplicationInfoService>();
		appInfo.LoadFromResource();
		ServiceLocator.Add(appInfo);
		var be = system.AddComponent<BeService>();
		ServiceLocator.Add(be);
		be.Setup(appInfo.CustomBackendUrlPrefix, new AugmentedResponseService());
		bool loggedIn = false;
		be.Login(ServiceLocator.Get<IPlayer>().SessionTicket, () => loggedIn = true, again => false);
		Assert.True(GameStart.Until(() => loggedIn, 10));
		return be;
	}

	// A new device as the boot chain joins it, without a boot: the backend (Start) and its custom
	// backend, the game data in the local mode, then the services of "Init Services" and the
	// player's data that FightingService loads. The game's backend stand-in must be running.
	internal static FightingService StartServices()
	{
		DataTests.Fresh();
		Fresh();
		Start();
		Assert.True(DataTests.LoadLocal());
		LogInToCustomBackend();

		var game = new GameObject("Game");
		foreach (var type in new[] { typeof(TaskService), typeof(StoryService), typeof(LiveEventsService), typeof(DojoService), typeof(DeckService), typeof(SocialService), typeof(AttackService), typeof(AchievementService), typeof(UserAccountService), typeof(FightingService), typeof(MasteryTreeService), typeof(FighterProgressionService), typeof(ZalviDor.GameSystem.FighterCloning.FighterCloningService) })
			typeof(ServiceLocator).GetMethod("Add").MakeGenericMethod(type).Invoke(null, new object[] { game.AddComponent(type) });
		ServiceLocator.AddRaw<IInventoryExchange>(new InventoryExchange());
		var clyde = game.AddComponent<Jalrivia.GameSystem.Analytics.CLYDE>();
		clyde.InitializeCLYDE(ElbeToApplicationInfoService.Instance.AnalyticsUrl, true);
		ServiceLocator.Add(clyde);
		FightingService.Instance.Initialize(false);
		MasteryTreeService.Instance.Initialize();
		FighterProgressionService.Instance.Initialize();
		Assert.True(GameStart.Until(() => FightingService.Instance.PlayerInfo.PlayerDataInitializationComplete.Value, 60));
		return FightingService.Instance;
	}

	internal static Func<GameApiError, Action, bool> NoRetry = (e, again) => { Assert.Fail(e.ErrorMessage); return false; };

	internal static T Await<T>(Action<Action<T>> call) where T : class
	{
		T result = null;
		call(r => result = r);
		Assert.True(GameStart.Until(() => result != null, 10));
		return result;
	}

	// A cloud-script call as the game's services make it, its answer read into the game's class.
	internal static T CloudScript<T>(string function, object args = null)
	{
		var answer = Await<object>(done => ServiceLocator.Get<IRemoteCode>().Execute(new PlayfabCloudScript.ExecuteParams(function, args), done, e => Assert.Fail(e.ErrorMessage), NoRetry));
		return JsonConvert.DeserializeObject<T>(answer.ToString());
	}

	internal static Inventory PlayerInventory()
	{
		return Await<Inventory>(done => ServiceLocator.Get<IInventoryAPI>().GetPlayerInventory(done, e => Assert.Fail(e.ErrorMessage), NoRetry));
	}

	static Dictionary<string, uint> Wallet()
	{
		return new Dictionary<string, uint>(Await<Dictionary<string, uint>>(done => ServiceLocator.Get<IWallet>().GetCurrencyBalance(null, done, e => Assert.Fail(e.ErrorMessage), NoRetry)));
	}

	// A store offer as GetOffers makes it (the store's price); reading the store costs a read of
	// the rate limiter's budget (5 in 5 seconds), which the jobs here stay within.
	static Offer OfferOf(string productId, string currency, uint price)
	{
		return new Offer(ServiceLocator.Get<ICatalog>().FindProductWithId<Jalrivia.Shared.GameAPIService.StoreAPI.Product>(productId), new Pricepoints(new Dictionary<string, uint> { { currency, price } }));
	}

	public static List<PurchaseResponse> Buy(string productId, string currency, uint price)
	{
		var offer = OfferOf(productId, currency, price);
		return Await<List<PurchaseResponse>>(done => ServiceLocator.Get<IStoreAPI>().Purchase(offer, currency, done, e => Assert.Fail(e.ErrorMessage), NoRetry));
	}

	[Fact]
	public void FirstStartMakesAnAccountAndLogsIn()
	{
		Fresh();
		Start();
		Assert.False(string.IsNullOrEmpty(ServiceLocator.Get<IPlayer>().UserId));
		Assert.Equal(1, ServiceLocator.Get<IAnalyticsInfo>().SessionCount);
		Assert.Equal("main", ServiceLocator.Get<IMetadata>().CatalogVersion);
	}

	[Fact]
	public void BuyingWithVirtualCurrencyTakesThePriceAndAddsTheItem()
	{
		Fresh();
		Start();
		// A new account starts with 1000 SC (title data).
		var bought = Assert.Single(Buy("POW-1", "SC", 100));
		Assert.Equal(900u, Wallet()["SC"]);
		Assert.Equal("POW-1", PlayerInventory().FindByInstanceId(bought.InstanceId).ProductId);
	}

	[Fact]
	public void RealMoneyPurchaseIsRefusedUnpaidAndAPaidOneFailsReceiptValidation()
	{
		Fresh();
		Start();
		var iap = ServiceLocator.Get<IInAppPurchaseAPI>();
		iap.InitializeStore(new List<string> { "BNDL-HC-100" }, new GameObject("Tasks").AddComponent<TaskService>().Task);
		string failure = null;
		iap.PurchaseProductID("BNDL-HC-100", id => Assert.Fail("paid"), f => failure = f);
		Assert.Contains("PaymentDeclined", failure);

		UnityPurchasing.PurchasesSucceed = true;
		try
		{
			failure = null;
			iap.PurchaseProductID("BNDL-HC-100", id => Assert.Fail("validated"), f => failure = f);
			Assert.True(EngineHost.RunUntil(() => failure != null, 10));
			Assert.Contains("Receipt validation failed", failure);
		}
		finally { UnityPurchasing.PurchasesSucceed = false; }
		Assert.Equal(100u, Wallet()["HC"]);
	}

	[Fact]
	public void OpeningAChestUsesItsKeyAndGrantsItsContents()
	{
		Fresh();
		Start();
		string chest = Assert.Single(Buy("CHEST-1", "SC", 200)).InstanceId;
		var inventory = ServiceLocator.Get<IInventoryAPI>();
		var missingKey = Await<GameApiError>(failed => inventory.OpenContainer(chest, r => Assert.Fail("opened"), e => Assert.Fail(e.ErrorMessage), (e, again) => { failed(e); return false; }));
		Assert.Contains("KEY-1", missingKey.ErrorMessage);

		Buy("KEY-1", "HC", 20);
		var granted = Await<List<GrantResponse>>(done => inventory.OpenContainer(chest, done, e => Assert.Fail(e.ErrorMessage), NoRetry));
		Assert.Contains(granted, g => g.ItemId == "CARD-1");
		// 1000 SC, less 200 for the chest, plus the 100 it holds.
		Assert.Equal(900u, Wallet()["SC"]);
		var after = PlayerInventory();
		Assert.False(after.HasInstance(chest));
		Assert.Empty(after.FindByType<KeyContainerInventoryItem>());
	}

	// The rate limiter as PlayfabService adds it.
	static PlayfabRateLimitedClientAPI RateLimiter()
	{
		return new GameObject("Backend").AddComponent<PlayfabRateLimitedClientAPI>();
	}

	static void LogIn()
	{
		bool loggedIn = false;
		PlayfabRateLimitedClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { TitleId = "T", CustomId = "device", CreateAccount = true },
			r => loggedIn = true, e => { }, null);
		Assert.True(EngineHost.RunUntil(() => loggedIn, 5));
	}

	[Fact]
	public void RateLimiterQueuesACloudScriptCallWhileOneIsInFlightAndReplaysItAtTheNextSecond()
	{
		Fresh();
		var waits = new List<string>();
		RateLimiter().RegisterNotification((name, ms) => waits.Add(name));
		LogIn();
		var answered = new List<string>();
		var request = new ExecuteCloudScriptRequest { FunctionName = "getAccountInfo" };
		PlayfabRateLimitedClientAPI.ExecuteCloudScript(request, r => answered.Add("first"), e => { }, null);
		PlayfabRateLimitedClientAPI.ExecuteCloudScript(request, r => answered.Add("second"), e => { }, null);

		EngineHost.Frames(2);
		Assert.Equal(new[] { "first" }, answered);
		Assert.Empty(waits);
		// The queue is replayed once a second (60 frames).
		Assert.True(EngineHost.RunUntil(() => answered.Count == 2, 70));
		Assert.True(Time.frameCount > 55);
		Assert.Equal(new[] { "ExecuteCloudScript.getAccountInfo" }, waits);
	}

	[Fact]
	public void RateLimiterLetsFiveReadsThroughInFiveSecondsAndHoldsTheSixth()
	{
		Fresh();
		RateLimiter();
		LogIn();
		int answers = 0;
		for (int i = 0; i < 5; i++)
			PlayfabRateLimitedClientAPI.GetUserData(new GetUserDataRequest(), r => answers++, e => { }, null);
		// The login was the first read of the window; the sixth read waits for the window to pass.
		EngineHost.Frames(70);
		Assert.Equal(4, answers);
	}

	[Fact]
	public void RateLimiterHandsAnErrorToTheRetryHookInsteadOfOnFailAndTheHookResendsTheRequest()
	{
		Fresh();
		RateLimiter();
		// Not logged in yet: the service refuses.
		PlayFabError failed = null, retried = null;
		Action resend = null;
		int answers = 0;
		PlayfabRateLimitedClientAPI.GetUserData(new GetUserDataRequest(), r => answers++, e => failed = e, (e, again) => { retried = e; resend = again; return true; });
		EngineHost.Frames(2);
		Assert.Null(failed);
		Assert.Equal(400, retried.HttpCode);
		Assert.Equal(PlayFabErrorCode.NotAuthenticated, retried.Error);

		// Without a hook the error goes to OnFail.
		PlayfabRateLimitedClientAPI.GetUserData(new GetUserDataRequest(), r => answers++, e => failed = e, null);
		EngineHost.Frames(2);
		Assert.Equal(PlayFabErrorCode.NotAuthenticated, failed.Error);

		LogIn();
		resend();
		EngineHost.Frames(2);
		Assert.Equal(0, answers);
		Assert.True(EngineHost.RunUntil(() => answers == 1, 70));
	}

	[Fact]
	public void BeServiceLogsInToTheCustomBackendWithTheSessionTicketAndThenSendsItsSessionKey()
	{
		Fresh();
		GameBackendServer.Start(5080);
		try
		{
			RateLimiter();
			var player = new PlayfabPlayer("T");
			bool loggedIn = false;
			player.AuthenticateCustomId("device", isNew => loggedIn = true, e => { }, (e, again) => false);
			Assert.True(EngineHost.RunUntil(() => loggedIn, 5));

			var be = new GameObject("Be").AddComponent<BeService>();
			be.Setup("http://127.0.0.1:5080", null);
			BeResponse refused = null;
			be.TypedRequest<BeAchievementsResponse>(BeMethod.GET, "/client/achievements/list", onError: r => refused = r);
			Assert.True(EngineHost.RunUntil(() => refused != null, 60));
			Assert.Equal(401, refused.ResponseCode);

			bool done = false;
			be.Login(player.SessionTicket, () => done = true, again => false);
			Assert.True(EngineHost.RunUntil(() => done, 60));
			TypedBeResponse<BeAchievementsResponse> list = null;
			be.TypedRequest<BeAchievementsResponse>(BeMethod.GET, "client/achievements/list", onSuccess: r => list = r);
			Assert.True(EngineHost.RunUntil(() => list != null, 60));
			Assert.Empty(list.Content.Response.Achievements);
		}
		finally { GameBackendServer.Stop(); }
	}
}
