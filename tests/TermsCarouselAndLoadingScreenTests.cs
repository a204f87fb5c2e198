/*
 * Runs three front-end pieces on a reset engine host: the terms panel with its saved acceptance
 * and storage permission, the page carousel's auto-scroll, and the loading screen's fade. Each
 * test builds only the objects it needs. Fresh points every run at a new random persistent-data
 * folder, so keys saved by an earlier run cannot be read.
 */
using System.Collections.Generic;
using System.IO;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.APIService;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TermsCarouselAndLoadingScreenTests
{
	static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "terms-carousel-loading-" + Path.GetRandomFileName());
	}

	static void Click(GameObject panel, string button)
	{
		// Invokes the button's click handlers directly, finding the button by child name under the
		// panel.
		panel.transform.Find(button).GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void TermsOfServiceAreAcceptedThroughTheAcceptButtonAndStayAccepted()
	{
		Fresh();
		// With no permission granted by the host, the storage permission starts refused.
		AndroidPermissionsManager.GrantedByHost.Clear();
		// The saved values are kept for the main thread, which the dispatcher marks.
		new GameObject("Dispatcher").AddComponent<Jalrivia.Shared.Threading.MainThreadDispatcher>();
		Jalrivia.Shared.Storage.KeyValueStorage.Init(Application.persistentDataPath);
		// Deleting the key makes the panel start unaccepted.
		Jalrivia.Shared.Storage.KeyValueStorage.DeleteKeyValue("TOS.TERMSACCEPTED");
		var prefab = Resources.Load<GameObject>(PanelsConstants.PanelsPath + PanelsConstants.TermsOfServicePanel);
		var panel = Object.Instantiate(prefab).GetComponent<TermsOfServicePanel>();
		// The panel is hidden before Initialize, so the check that follows shows Initialize itself
		// showing it again.
		panel.gameObject.SetActive(false);
		panel.Initialize();
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal("ACCEPT", panel.AcceptText.text);

		// The button labelled TERMS opens the terms; the panel stays up and nothing is accepted.
		string opened = null;
		// The host logs each URL open with this prefix, so the log is the only way to see that the
		// terms were opened.
		Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("Application.OpenURL: ")) opened = text; };
		Application.logMessageReceived += log;
		Click(panel.gameObject, "DeclineButton");
		Application.logMessageReceived -= log;
		Assert.Equal("TERMS", panel.DeclineText.text);
		Assert.Equal("Application.OpenURL: http://publisher.example/mobiletou", opened);
		// Sixty frames later the panel is still up and nothing has been accepted.
		EngineHost.Frames(60);
		Assert.True(panel.gameObject.activeSelf);
		Assert.False(panel.IsAccepted.Value);

		// The acceptance is kept even when the storage permission is then refused; the panel comes back.
		Click(panel.gameObject, "AcceptButton");
		EngineHost.Frames(60);
		Assert.True(panel.IsAccepted.Value);
		Assert.True(panel.gameObject.activeSelf);
		Assert.False(panel.IsAndroidPermissionAccepted);

		AndroidPermissionsManager.GrantedByHost.Add(AndroidPermissionsHandler.STORAGE_PERMISSION);
		Click(panel.gameObject, "AcceptButton");
		// Once the permission is granted, a second accept hides the panel within sixty frames.
		Assert.True(EngineHost.RunUntil(() => !panel.gameObject.activeSelf, 60));
		Assert.True(panel.IsAndroidPermissionAccepted);

		// A panel spawned later reads the saved acceptance and stays hidden.
		var again = Object.Instantiate(prefab).GetComponent<TermsOfServicePanel>();
		again.gameObject.SetActive(false);
		again.Initialize();
		Assert.True(again.IsAccepted.Value);
		Assert.False(again.gameObject.activeSelf);
	}

	[Fact]
	public void CarouselPagesAreSpreadEvenlyAndAutoScrollWrapsToTheFirstPage()
	{
		Fresh();
		var go = new GameObject("Carousel", typeof(RectTransform));
		// The object stays inactive while fields are set, so the component starts with its content
		// and dot prefab in place; activation then makes one dot per page.
		go.SetActive(false);
		var pages = new GameObject("Pages", typeof(RectTransform)).GetComponent<RectTransform>();
		pages.SetParent(go.transform, false);
		for (int i = 0; i < 3; i++) new GameObject("Page" + i, typeof(RectTransform)).transform.SetParent(pages, false);
		var toggleParent = new GameObject("Dots", typeof(RectTransform)).GetComponent<RectTransform>();
		toggleParent.SetParent(go.transform, false);
		var carousel = go.AddComponent<ScrollRectCenterOnChild>();
		carousel.content = pages;
		carousel.Toggles = new List<Toggle>();
		carousel.ToggleParent = toggleParent;
		carousel.TogglePrefab = new GameObject("Dot", typeof(RectTransform)).AddComponent<Toggle>();
		// One auto step every second, each scroll lasting a tenth of a second.
		carousel.TimeBetweenAutoScroll = 1f;
		carousel.ScrollDuration = 0.1f;
		go.SetActive(true);
		Assert.Equal(3, carousel.Toggles.Count);

		// An auto step a second moves one page on (positions 0, 0.5, 1) and lights the page's dot.
		var seen = new List<float>();
		EngineHost.Frames(30);
		seen.Add(carousel.horizontalNormalizedPosition);
		for (int step = 0; step < 2; step++)
		{
			EngineHost.Frames(60);
			seen.Add(carousel.horizontalNormalizedPosition);
		}
		// Three pages sit at positions 0, 0.5 and 1, that is index divided by two. The third step
		// wraps from 1 to 0, which lights page 0's dot again.
		Assert.Equal(new[] { 0.5f, 1f, 0f }, seen);
		Assert.True(carousel.Toggles[0].isOn);
		Assert.False(carousel.Toggles[2].isOn);
	}

	[Fact]
	public void LoadingScreenFadesInOverTwoFightersAndHidesItselfWhenTheLoadIsComplete()
	{
		DataTests.Fresh();
		// Game data is loaded locally, and the model, UI resource and bundle services are
		// registered because the loading screen's panel uses them.
		Assert.True(DataTests.LoadLocal());
		var system = GameAPIService.Instance.gameObject;
		ServiceLocator.Add(system.AddComponent<ModelService>());
		ServiceLocator.Add(system.AddComponent<ZalviDor.Common.UIResourceService>());
		var bundles = system.AddComponent<Jalrivia.Shared.AssetBundleAPI.AssetBundleService>();
		ServiceLocator.Add(bundles);
		bundles.InitializeLocal(() => { }, () => { }, error => { }, (name, done, count) => { }, (name, done, count) => { });
		// The UI canvas the panels go under.
		var ui = new GameObject("UI", typeof(RectTransform));
		// The canvas stays inactive until its Canvas and panel parent are set.
		ui.SetActive(false);
		var canvas = ui.AddComponent<UICanvas>();
		canvas.Canvas = ui.AddComponent<Canvas>();
		canvas.PanelParent = ui.transform;
		ui.SetActive(true);

		// Without fighters the screen is up at once and the caller goes on.
		LoadingScreenController controller = null;
		int faded = 0;
		// The controller is used on the next line, so this test relies on the show callback
		// running before ShowPanel returns.
		ViewManager.Instance.ShowPanel(PanelsConstants.LoadingScreenPanel, true, panel => controller = panel.GetComponent<LoadingScreenController>());
		// With no fighters the callback runs at once and the screen is fully shown with no
		// portraits.
		controller.SetParameters(null, null, false, () => faded++);
		Assert.Equal(1, faded);
		Assert.Equal(1f, controller.View.FadeCanvas.alpha);
		Assert.False(controller.View.Fighter1Widget.gameObject.activeSelf);

		// Two fighters show their portraits; the screen fades in and, once loaded, out and away.
		var fighters = new List<FighterDefinition>(GameDataStore.Instance.FighterMap.Values);
		controller.SetParameters(new FighterInfo(fighters[0]), new FighterInfo(fighters[1]), false, () => faded++);
		Assert.True(controller.View.Fighter2Widget.gameObject.activeSelf);
		// With fighters the screen starts transparent and reaches full alpha within thirty frames,
		// with the callback still not run again.
		Assert.Equal(0f, controller.View.FadeCanvas.alpha);
		EngineHost.Frames(30);
		Assert.Equal(1f, controller.View.FadeCanvas.alpha);
		Assert.Equal(1, faded);
		controller.LoadComplete();
		// LoadComplete starts the fade out; the callback's second run comes when the panel is
		// hidden.
		Assert.True(EngineHost.RunUntil(() => faded == 2, 600));
		Assert.False(ViewManager.Instance.IsPanelVisible(PanelsConstants.LoadingScreenPanel));
	}
}
