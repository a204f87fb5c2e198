using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Managers;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugToolsTests
{
	static string SavedTutorial()
	{
		return BackendTests.Await<string>(done => ServiceLocator.Get<IRemoteStorage>().GetUserData("Tutorial", done, e => Assert.Fail(e.ErrorMessage), BackendTests.NoRetry));
	}

	// The backend of a debug start and the tutorial service as the boot chain joins them
	// (TutorialService on the object holding the tutorial's blackboard), then the debug
	// user-data panel as a debug start shows it.
	[Fact]
	public void TheDebugPanelsTutorialToggleChangesTheSavedTutorialState()
	{
		BackendTests.Fresh();
		BackendTests.Start(debugStart: true);
		GameStart.Sound();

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
