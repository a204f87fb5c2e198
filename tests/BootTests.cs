using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalrivia.GameSystem;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalviDor.Common;

/// <summary>
/// The game started as the example starts it: the boot object from Resources, the backend
/// stand-ins, the user allowing storage when the system asks.
/// </summary>
public static class GameStart
{
	public const int BackendPort = 5080;

	public static string NewDevice()
	{
		return Path.Combine(Path.GetTempPath(), "boot-" + Path.GetRandomFileName());
	}

	/// <summary>
	/// A device starts the game in a new process; these statics of the game's (the sound flag, the
	/// listeners of an earlier start's controllers, the requests the rate limiter queued) would
	/// outlive it in this test process.
	/// </summary>
	public static void NewProcess()
	{
		typeof(ZalviDor.Common.CriWareComponentControl).GetField("isInstantiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		((System.Collections.IDictionary)typeof(Messenger).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		var queue = RateLimiterQueue();
		queue.GetType().GetMethod("Clear").Invoke(queue, null);
	}

	static System.Collections.ICollection RateLimiterQueue()
	{
		return (System.Collections.ICollection)typeof(PlayfabRateLimitedClientAPI).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	/// <summary>A device's start; devices given the same server folder (by default the device's own) meet on one server.</summary>
	public static void Boot(string device, string server = null)
	{
		NewProcess();
		EngineHost.Reset();
		EngineHost.RealTime = false;
		EngineHost.PersistentDataPath = device;
		PlayFab.Internal.PlayFabServer.DataPath = server ?? device + "-server";
		AndroidPermissionsManager.GrantedByHost.Add("android.permission.WRITE_EXTERNAL_STORAGE");
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/SystemStartup")).name = "SystemStartup";
	}

	/// <summary>A device's first start, to the main menu: the terms of service accepted, the intro seen.</summary>
	public static void FirstStart(string device)
	{
		Boot(device);
		Click(WaitFor(MainMenuGame.Panels + "pTermsOfServicePanel/AcceptButton", 5));
		Click(WaitFor(MainMenuGame.Panels + "Intro", 60));
	}

	/// <summary>The boot's sound (the sound device's and the music's objects, then the audio service), for a test that shows panels without a boot: their buttons play tap sounds.</summary>
	public static void Sound()
	{
		// What the boot has set up before it: the main-thread dispatcher and the device's storage.
		if (GameObject.Find("MainThreadDispatcher") == null) new GameObject("MainThreadDispatcher").AddComponent<Jalrivia.Shared.Threading.MainThreadDispatcher>();
		Jalrivia.Shared.Storage.KeyValueStorage.Init(Application.persistentDataPath);
		foreach (var name in new[] { "CriAtom", "BGMController" })
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/CriWare/" + name)).name = name;
		EngineHost.Frame();
		AudioService.Instance.Initialize();
	}

	/// <summary>
	/// Runs frames, without real time, until the condition holds or that many seconds have passed
	/// on the clock. The game's own rate limiter paces its backend calls by the clock: rather than
	/// wait out its windows, a request it has queued finds fresh budgets once its replay is due, as
	/// the time a phone spends on those frames would give it (a re-enabled limiter starts afresh).
	/// </summary>
	public static bool Until(Func<bool> condition, int seconds)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		var queue = RateLimiterQueue();
		int refreshed = Time.frameCount;
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds) return false;
			if (queue.Count > 0 && Time.frameCount - refreshed > 90)
			{
				refreshed = Time.frameCount;
				foreach (var limiter in UnityEngine.Object.FindObjectsOfType<PlayfabRateLimitedClientAPI>()) { limiter.enabled = false; limiter.enabled = true; }
			}
			EngineHost.Frame();
		}
		return true;
	}

	public static GameObject WaitFor(string path, int seconds)
	{
		GameObject found = null;
		Until(() => (found = GameObject.Find(path)) != null, seconds);
		return found;
	}

	public static void Click(GameObject target)
	{
		var button = target.GetComponent<Button>();
		Assert.True(Until(() => button.interactable && button.isActiveAndEnabled, 5));
		button.onClick.Invoke();
	}

	public static string Texts(GameObject root)
	{
		return string.Join("|", root.GetComponentsInChildren<Text>().Select(t => t.text));
	}

	/// <summary>
	/// From the main menu to a story fight as the player goes there: the map, story mode, the act,
	/// its first chapter, a team of the player's fighter (or the team select's taps given, under
	/// its SelectTeamView), begin, then the tap on the chapter map's first node and the fight
	/// button of its fighter selection. Returns once the fight runs.
	/// </summary>
	public static BindingService StoryFight(params string[] team)
	{
		const string Panels = MainMenuGame.Panels, Story = Panels + "pMap/StoryParent/StoryView(Clone)/", Team = Story + "SelectTeamView/";
		foreach (var path in new[] { Panels + "pNavigation/MapButton", Panels + "pMap/StoryButton",
			Story + "ActView/ActGrid/GridTransform/GridItemPrefab(Clone)/SelectItemButton",
			Story + "ActView/ChapterGrid/GridTransform/ChapterTile(Clone)/SelectItemButton" })
		{
			Click(WaitFor(path, 15));
		}
		// The team's grids fill once the friends who may lend a fighter are known.
		Assert.NotNull(WaitFor(Team + "LocalFightersGrid/GridTransform/SelectFighterWidget_0", 15));
		foreach (var path in new[] { "SelectedFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton" }
			.Concat(team.Length > 0 ? team : new[] { "LocalFightersGrid/GridTransform/SelectFighterWidget_0/SelectItemButton" }).Concat(new[] { "BeginChapterButton" }))
		{
			Click(WaitFor(Team + path, 15));
		}
		WaitFor("ThirdDPrefab(Clone)/NodeParent/ChapterNode(Clone)_0", 10).SendMessage("OnMouseUpAsButton");
		Click(WaitFor(Story + "SelectFighterView/FightButton", 5));
		var binding = BindingService.Instance;
		Assert.True(Until(() => ZalviDor.ElbeTo.BattleCoreMain.instance != null && binding.Context.FightActive, 10));
		return binding;
	}
}

/// <summary>
/// One device's first start, brought once to the main menu (terms accepted, intro seen), for the
/// jobs a player starts from there; each test comes back to the main menu through Home.
/// </summary>
public sealed class MainMenuGame : IDisposable
{
	public const string Panels = "SystemStartup/UI/UICanvas/Panels/";
	public readonly string Device = GameStart.NewDevice();

	public MainMenuGame()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		GameStart.FirstStart(Device);
		Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu/StoreButton", 15));
	}

	/// <summary>Back to the main menu as the player goes there: dialogs an earlier job left open go, then the top bar's Home button.</summary>
	public void Home()
	{
		foreach (var dialog in ViewManager.Instance.GetActiveDialogs()) dialog.Dismiss();
		if (!ViewManager.Instance.IsPanelVisible("pMainMenu")) GameStart.Click(GameStart.WaitFor(Panels + "pAccountInfo/HomeButton", 5));
		Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu/StoreButton", 5));
	}

	public void Dispose()
	{
		GameBackend.GameBackendServer.Stop();
	}
}

[CollectionDefinition("Main menu")]
public class MainMenuCollection : ICollectionFixture<MainMenuGame> { }

public class BootTests
{
	const string Panels = "SystemStartup/UI/UICanvas/Panels/";

	[Fact]
	public void TheBootChainEndsOnTheMainMenuAndASecondStartSkipsTheTermsOfService()
	{
		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			string device = GameStart.NewDevice();
			GameStart.FirstStart(device);
			var mainMenu = GameStart.WaitFor(Panels + "pMainMenu/LiveEventCarousel/Events/LiveEventCarouselItem(Clone)", 15);
			Assert.NotNull(mainMenu);
			Assert.True(ViewManager.Instance.IsPanelVisible("pMainMenu"));
			// The featured fighter is drawn at random among the unlockable ones.
			Assert.Matches("AIKO|BRANN", GameStart.Texts(GameObject.Find(Panels + "pMainMenu/FeaturedFighter")));
			Assert.Contains("Harbor Rumble", GameStart.Texts(mainMenu));
			Assert.Null(GameObject.Find("pBootPanel"));

			GameStart.Boot(device);
			Assert.NotNull(GameStart.WaitFor(Panels + "pMainMenu", 60));
			Assert.Null(GameObject.Find(Panels + "pTermsOfServicePanel"));
			Assert.Null(GameObject.Find(Panels + "Intro"));
		}
		finally
		{
			GameBackend.GameBackendServer.Stop();
		}
	}

	static GameObject RetryDialog()
	{
		MessageDialog dialog = null;
		Assert.True(GameStart.Until(() => (dialog = ViewManager.Instance.GetActiveDialogs().OfType<MessageDialog>().FirstOrDefault(d => d.message.text == "Check network and try again")) != null, 20));
		return dialog.gameObject;
	}

	[Fact]
	public void WithTheCustomBackendNotAnsweringTheBootShowsTheRetryDialogWhoseRetryLogsInOnceItAnswers()
	{
		GameStart.Boot(GameStart.NewDevice());
		GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
		var dialog = RetryDialog();
		Assert.Null(GameObject.Find(Panels + "pMainMenu"));

		// The sound is not loaded yet: the dialog's Retry tries the login again, refused again.
		GameStart.Click(dialog.transform.Find("Ok").gameObject);
		EngineHost.Frame();
		Assert.True(dialog == null);
		dialog = RetryDialog();

		GameBackend.GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.Click(dialog.transform.Find("Ok").gameObject);
			Assert.NotNull(GameStart.WaitFor(Panels + "Intro", 60));
		}
		finally { GameBackend.GameBackendServer.Stop(); }
	}

	// A retried request that fails again at once, while Retry runs the queued retries, shows the
	// dialog again.
	[Fact]
	public void ARetryThatFailsAgainAtOnceShowsTheRetryDialogAgain()
	{
		EngineHost.Reset();
		EngineHost.RealTime = false;
		int tries = 0;
		Action retry = null;
		retry = () => { if (++tries == 1) DialogModel.ShowTryAgainDialog("refused", retry); };
		DialogModel.ShowTryAgainDialog("refused", retry);
		GameStart.Click(RetryDialog().transform.Find("Ok").gameObject);
		EngineHost.Frame();
		GameStart.Click(RetryDialog().transform.Find("Ok").gameObject);
		Assert.Equal(2, tries);
	}
}
