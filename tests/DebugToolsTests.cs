using System;
using System.IO;
using System.Reflection;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Startup;
using Jalrivia.GameSystem.Store;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Storage;
using Jalrivia.Shared.Threading;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolsTests
{
	static string SavedTutorial()
	{
		string state = null;
		ServiceLocator.Get<IRemoteStorage>().GetUserData("Tutorial", s => state = s, e => state = "error: " + e.ErrorMessage, null);
		Assert.True(EngineHost.RunUntil(() => state != null, 10 * 60));
		return state;
	}

	// The backend and the tutorial service as the boot chain joins them (PlayfabService, the
	// account check, TutorialService on the object holding the tutorial's blackboard), then the
	// debug user-data panel as a debug start shows it.
	[Fact]
	public void TheDebugPanelsTutorialToggleChangesTheSavedTutorialState()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "debug-" + Path.GetRandomFileName());
		PlayFab.Internal.PlayFabServer.DataPath = EngineHost.PersistentDataPath + "-server";
		ServiceLocator.Clear();
		var queue = typeof(PlayfabRateLimitedClientAPI).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		queue.GetType().GetMethod("Clear").Invoke(queue, null);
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
		Assert.True(EngineHost.RunUntil(() => online, 10));
		new AccountController().AccountCheck(true, () => accountChecked = true, e => Assert.Fail(e));
		Assert.True(EngineHost.RunUntil(() => accountChecked, 20));

		var game = new GameObject("SystemStartup");
		game.AddComponent<Blackboard>().SetValue("IntroComplete", false);
		var tutorial = game.AddComponent<TutorialService>();
		ServiceLocator.Add(tutorial);
		tutorial.Initialize();
		// A first start has no saved state: the service clears it to "".
		EngineHost.Frames(60);

		ViewManager.Instance.ShowPanel("Debug/DebugUserDataManipulationPanel");
		var panel = ViewManager.Instance.GetPanel("Debug/DebugUserDataManipulationPanel");
		panel.transform.Find("TutorialButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetDialog("Dialogs/Debug/TutorialDialog") != null, 10));
		var dialog = ViewManager.Instance.GetDialog("Dialogs/Debug/TutorialDialog").transform;
		EngineHost.Frame();
		var item = dialog.Find("Toggles/TutorialToggle(Clone)");
		Assert.Equal("IntroComplete", item.Find("Name").GetComponent<Text>().text);
		var toggle = item.Find("CompletedToggle").GetComponent<Toggle>();
		Assert.False(toggle.isOn);

		// A tap on the toggle, then Save.
		toggle.isOn = true;
		dialog.Find("SaveButton").GetComponent<Button>().onClick.Invoke();
		Assert.Equal("{\"IntroComplete\":true}", SavedTutorial());
	}
}
