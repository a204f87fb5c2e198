using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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

	/// <summary>A device's start; devices given the same server folder (by default the device's own) meet on one server.</summary>
	public static void Boot(string device, string server = null)
	{
		// A device starts the game in a new process; these statics of the game's (the sound flag,
		// the listeners of an earlier start's controllers) would outlive it in this test process.
		typeof(ZalviDor.Common.CriWareComponentControl).GetField("isInstantiated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		((System.Collections.IDictionary)typeof(Messenger).GetField("eventTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		EngineHost.Reset();
		EngineHost.RealTime = true;
		EngineHost.PersistentDataPath = device;
		PlayFab.Internal.PlayFabServer.DataPath = server ?? device + "-server";
		AndroidPermissionsManager.GrantedByHost.Add("android.permission.WRITE_EXTERNAL_STORAGE");
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot/SystemStartup")).name = "SystemStartup";
	}

	public static GameObject WaitFor(string path, int seconds)
	{
		GameObject found = null;
		EngineHost.RunUntil(() => (found = GameObject.Find(path)) != null, seconds * 60);
		return found;
	}

	public static void Click(GameObject target)
	{
		var button = target.GetComponent<Button>();
		Assert.True(EngineHost.RunUntil(() => button.interactable && button.isActiveAndEnabled, 5 * 60));
		button.onClick.Invoke();
	}

	public static string Texts(GameObject root)
	{
		return string.Join("|", root.GetComponentsInChildren<Text>().Select(t => t.text));
	}
}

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
			GameStart.Boot(device);
			GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
			GameStart.Click(GameStart.WaitFor(Panels + "Intro", 60));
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

	[Fact]
	public void WithTheCustomBackendNotAnsweringTheBootShowsTheRetryDialog()
	{
		GameStart.Boot(GameStart.NewDevice());
		GameStart.Click(GameStart.WaitFor(Panels + "pTermsOfServicePanel/AcceptButton", 5));
		Assert.True(EngineHost.RunUntil(() => ViewManager.Instance.GetActiveDialogs().Any(d => GameStart.Texts(d.gameObject).Contains("Check network and try again")), 20 * 60));
		Assert.Null(GameObject.Find(Panels + "pMainMenu"));
	}
}
