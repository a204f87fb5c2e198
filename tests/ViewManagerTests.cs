/*
 * Checks ViewManager's panel lifecycle with a prefab whose controller only records calls. The
 * first show loads, initializes and activates the panel, and hiding deactivates it. Showing it
 * again reuses the same object and initializes it only once.
 */
using System.Collections.Generic;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using UnityEngine;
using Xunit;

/// <summary>
/// The controller of the test panel prefab Resources/Prefabs/UIPanels/pFrameworkTestPanel: counts
/// the calls ViewManager makes through the panel's PanelInfo.
/// </summary>
public class FrameworkTestPanelController : BaseController
{
	public int Initialized;
	/// <summary>
	/// Each entry is the flag ViewManager passed on that call.
	/// </summary>
	public List<bool> Activated = new List<bool>();
	public List<bool> Deactivated = new List<bool>();

	/// <summary>
	/// base.Initialize is still called, so the base controller's own setup runs.
	/// </summary>
	public override void Initialize() { base.Initialize(); Initialized++; }
	public override void Activate(bool wasInActive) { Activated.Add(wasInActive); }
	public override void Deactivate(bool wasActive) { Deactivated.Add(wasActive); }
}

public class ViewManagerTests
{
	[Fact]
	public void ViewManagerLoadsAPanelByNameShowsItAndDrivesItsController()
	{
		EngineHost.Reset();
		bool initialized = false;
		System.Action<bool> onInitialized = ready => initialized = ready;
		// The listener is added before the instance is first touched, so the message sent during
		// the next frame is caught.
		Messenger.AddListener("ViewManager:Initialized", onInitialized);
		var viewManager = ViewManager.Instance;
		EngineHost.Frame();
		Messenger.RemoveListener("ViewManager:Initialized", onInitialized);
		Assert.True(initialized);

		viewManager.ShowPanel("pFrameworkTestPanel");
		var panel = viewManager.GetPanel("pFrameworkTestPanel");
		Assert.NotNull(panel);
		Assert.True(panel.activeInHierarchy);
		Assert.True(viewManager.IsPanelVisible("pFrameworkTestPanel"));
		var controller = panel.GetComponent<FrameworkTestPanelController>();
		Assert.Equal(1, controller.Initialized);
		Assert.Equal(new[] { true }, controller.Activated);

		viewManager.HideAllPanels();
		Assert.False(panel.activeSelf);
		Assert.Equal(new[] { true }, controller.Deactivated);

		// A second show must return the same object and activate it again without a second
		// Initialize.
		viewManager.ShowPanel("pFrameworkTestPanel", true);
		Assert.Same(panel, viewManager.GetPanel("pFrameworkTestPanel"));
		Assert.Equal(1, controller.Initialized);
		Assert.Equal(new[] { true, true }, controller.Activated);
	}
}
