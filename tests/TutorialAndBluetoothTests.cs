using System.IO;
using System.Reflection;
using Bluetooth;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Threading;
using Jalrivia.Shared.Views.Components;
using NodeCanvas.StateMachines;
using PlayFab.ClientModels;
using UnityEngine;
using ZalviDor.Common;
using Xunit;

public partial class TutorialAndBluetoothTests
{
	static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "tutorial-" + Path.GetRandomFileName());
		ServiceLocator.Clear();
		KeyValueStorage.Init(Application.persistentDataPath);
		BluetoothRadio.Reset();
		new GameObject("MainThreadDispatcher").AddComponent<MainThreadDispatcher>();
		ServiceLocator.Add(new GameObject("Game").AddComponent<ModelService>());
	}

	// As the boot chain does: logged in at the backend, player data kept remotely, the sound up.
	static void Backend()
	{
		new GameObject("Backend").AddComponent<PlayfabRateLimitedClientAPI>();
		bool loggedIn = false;
		PlayfabRateLimitedClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { TitleId = "T", CustomId = "device", CreateAccount = true },
			r => loggedIn = true, e => { }, null);
		Assert.True(EngineHost.RunUntil(() => loggedIn, 5));
		ServiceLocator.AddRaw<IRemoteStorage>(new PlayfabPlayerData());
		typeof(CriWareComponentControl).GetField("isInstantiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		CriWareComponentControl.SetupComponents();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/CriWare/BGMController"));
		EngineHost.Frame();
		AudioService.Instance.Initialize();
	}

	// The boot object (its tutorial blackboard and graph) with the services GameLoadController adds.
	static FSMOwner BootTutorial(string savedState)
	{
		if (savedState != null)
		{
			bool saved = false;
			ServiceLocator.Get<IRemoteStorage>().SetUserData("Tutorial", savedState, () => saved = true, e => { }, null);
			Assert.True(EngineHost.RunUntil(() => saved, 5));
		}
		var root = Object.Instantiate(Resources.Load<GameObject>("F/GameRoot"));
		ServiceLocator.Add(root.AddComponent<FightingService>());
		ServiceLocator.Add(root.AddComponent<TutorialService>());
		TutorialService.Instance.Initialize();
		EngineHost.Frames(3);
		ViewManager.Instance.ShowPanel("pTutorialPanel");
		return root.GetComponent<FSMOwner>();
	}

	static string SavedState()
	{
		string state = null;
		TutorialService.Instance.DeserializeTutorialState(s => state = s, e => { });
		Assert.True(EngineHost.RunUntil(() => state != null, 5));
		return state;
	}

	[Fact]
	public void TheFirstTutorialStepShowsItsDialogAndAdvancesWhenItIsDismissed()
	{
		Fresh();
		Backend();
		var fsm = BootTutorial(null);
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetDialog("Dialogs/Tutorial/Intro") != null, 10));
		var dialog = (DismissablePanel)ViewManager.Instance.GetDialog("Dialogs/Tutorial/Intro");
		Assert.Equal("Welcome", dialog.GetComponent<ScrimDialog>().Title.text);
		Assert.Equal("Intro", fsm.graph.currentStateName);
		Assert.False(dialog.DismissButton.interactable);

		EngineHost.Frames(40);
		Assert.True(dialog.DismissButton.interactable);
		dialog.DismissButton.onClick.Invoke();
		Assert.True(EngineHost.RunUntil(() => fsm.graph.currentStateName == "Done", 120));
		Assert.True(dialog == null);
		Assert.Equal("{\"IntroComplete\":true}", SavedState());
	}

	[Fact]
	public void SavedProgressSkipsTheIntroAndUnreadableProgressIsClearedSoTheIntroShows()
	{
		Fresh();
		Backend();
		var fsm = BootTutorial("{\"IntroComplete\":true}");
		EngineHost.Frames(30);
		Assert.Equal("Check Intro", fsm.graph.currentStateName);
		Assert.Null(ViewManager.Instance.GetDialog("Dialogs/Tutorial/Intro"));

		Fresh();
		Backend();
		fsm = BootTutorial("not json");
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetDialog("Dialogs/Tutorial/Intro") != null, 10));
		Assert.Equal("", SavedState());
	}
}
