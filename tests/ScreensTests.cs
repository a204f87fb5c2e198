/*
 * Unity UI tests run under xUnit on an engine host that steps frames only when a test asks. They
 * cover panels opened by name from PanelsConstants, a FillableGrid that fills over frames, a
 * GraphCanvas that lays nodes out by depth and pans on drag, an AnimatablePanelChoreographer that
 * moves panels between anchors, and the generic OK dialog. Most tests call Reset first. The first
 * test instead boots the game through GameStart against a local GameBackendServer, which it stops
 * in a finally block. StoreTabsTests joins the shared "Main menu" collection, whose Home call puts
 * the game on its main menu before each test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameBackend;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// A graph node that shows the IGraphNode bound to it.
/// </summary>
public class ScreensTestGraphNode : GraphCanvasNode
{
	/// <summary>
	/// The cast throws InvalidCastException if the bound object is not null and not an IGraphNode.
	/// </summary>
	public override IGraphNode GraphObject { get { return (IGraphNode)NodeObject; } }
}

public class ScreensTests
{
	/// <summary>
	/// Resets the engine host, turns off real time so frames advance only through Frames or
	/// RunUntil, and points persistent data at a new temp folder, so saved data from one test is
	/// not read by the next.
	/// </summary>
	static void Reset()
	{
		EngineHost.Reset();
		EngineHost.RealTime = false;
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "screens-" + Path.GetRandomFileName());
	}

	[Fact]
	public void EveryPanelOfPanelsConstantsOpensByNameWithItsControllerRunAndBackClosesIt()
	{
		// Stopped in the finally block so the port is freed even when an assert fails.
		GameBackendServer.Start(GameStart.BackendPort);
		try
		{
			GameStart.FirstStart(GameStart.NewDevice());
			var views = ViewManager.Instance;
			// Until polls the condition with a limit of 5 and returns whether it came true.
			Assert.True(GameStart.Until(() => views.IsPanelVisible(PanelsConstants.MainMenuPanel), 5));

			var shown = new List<string>();
			var faults = new List<System.Exception>();
			// These listeners record every shown panel name and every exception the host reports
			// while the loop runs.
			Messenger.AddListener<string>(PanelInfo.PanelShown, name => shown.Add(name));
			EngineHost.OnException += faults.Add;
			views.HideAllPanels();
			// Reflection collects each field value of PanelsConstants that is a string; values
			// holding a slash are path-style names rather than plain panel names and are left out.
			var panels = typeof(PanelsConstants).GetFields().Select(f => f.GetValue(null) as string).Where(n => n != null && !n.Contains("/"));
			foreach (var name in panels)
			{
				views.ShowPanel(name, true);
				// Two frames let the panel's controller initialize and activate before the checks.
				EngineHost.Frames(2);
				var panel = views.GetPanel(name);
				Assert.True(panel.activeInHierarchy, name);
				// PanelInfo announces the panel once its controller's Initialize and Activate ran.
				if (panel.GetComponent<BaseController>() != null) Assert.Contains(name, shown);
			}
			// Detached before the assert so the handler does not stay on the host if the assert
			// throws.
			EngineHost.OnException -= faults.Add;
			Assert.Empty(faults);

			// The top bar shows the player's level; its back button takes the screen back to the menu.
			views.HideAllPanels();
			views.ShowPanel(PanelsConstants.AchievementPanel, true);
			// The achievement panel brings the account info bar with it; its controller holds the
			// level text and the back button.
			var bar = views.GetPanel(PanelsConstants.AccountInfoPanel).GetComponent<AccountInfoController>();
			Assert.Equal(UserAccountService.Instance.Level.Value.ToString(), bar.View.UserLevelText.text);
			bar.BackButtonPressed();
			Assert.False(views.IsPanelVisible(PanelsConstants.AchievementPanel));
			Assert.True(views.IsPanelVisible(PanelsConstants.MainMenuPanel));
		}
		finally { GameBackendServer.Stop(); }
	}

	/// <summary>
	/// An item prefab and a grid on new objects; the grid clones the prefab under GridTransform.
	/// </summary>
	[Fact]
	public void FillableGridFillsOneItemAFrameToFillCountDropsARefreshWhileBusyAndKeepsOneSelected()
	{
		Reset();
		var itemPrefab = new GameObject("Item", typeof(RectTransform), typeof(CanvasGroup)).AddComponent<FillableGridItem>();
		var gridObject = new GameObject("Grid", typeof(RectTransform));
		var grid = gridObject.AddComponent<FillableGrid<FillableGridItem>>();
		grid.GridItemPrefab = itemPrefab;
		grid.GridTransform = gridObject.transform;
		grid.ExclusiveSelection = true;
		grid.AlwaysSelected = true;

		int done = 0, dropped = 0;
		// Fill count 3 with two items gives three cells, the last with a null object; the fill
		// runs one item per frame.
		grid.RefreshList(new List<string> { "a", "b" }, () => done++, null, 3);
		// This refresh arrives while the first is still filling, so it is dropped and its callback
		// never runs.
		grid.RefreshList(new List<string> { "c" }, () => dropped++);
		// Right after the call only one item exists, because the fill adds one item each frame.
		Assert.Single(grid.GridItems);
		Assert.True(EngineHost.RunUntil(() => done == 1, 10));

		Assert.Equal(new object[] { "a", "b", null }, grid.GridItems.ConvertAll(i => i.GridObject));
		Assert.Equal(new[] { 0, 1, 2 }, grid.GridItems.ConvertAll(i => i.ItemIndex));
		Assert.Equal(0, dropped);
		// AlwaysSelected selects the first item; a click on another moves the one selection.
		Assert.Equal(new[] { true, false, false }, grid.GridItems.ConvertAll(i => i.Selected.Value));
		// The second click on an already selected item leaves it selected, since AlwaysSelected
		// keeps one selection at all times.
		grid.GridItems[2].ItemSelected();
		grid.GridItems[2].ItemSelected();
		Assert.Equal(new[] { false, false, true }, grid.GridItems.ConvertAll(i => i.Selected.Value));

		// A drag-and-drop grid refreshed while inactive fills at once, each item draggable.
		grid.CanDragDrop = true;
		// While the grid object is inactive, the refresh fills synchronously, so done goes from 1
		// to 2 with no frames stepped.
		gridObject.SetActive(false);
		grid.RefreshList(new List<string> { "d", "e" }, () => done++);
		Assert.Equal(2, done);
		Assert.Equal(new object[] { "d", "e" }, grid.GridItems.ConvertAll(i => i.GridObject));
		Assert.All(grid.GridItems, i => Assert.NotNull(i.GetComponent<Jalrivia.Shared.Base.DraggableObject>()));
	}

	[Fact]
	public void GraphCanvasLaysNodesOutByDepthLinksChildrenSelectsOneAndKeepsTheViewCovered()
	{
		Reset();
		// A four-node tree: root over left and right, and leaf under left; depth 2 is the deepest
		// row.
		var root = new DebugGraphNodeObject { Depth = 0 };
		var left = new DebugGraphNodeObject { Depth = 1 };
		var right = new DebugGraphNodeObject { Depth = 1 };
		var leaf = new DebugGraphNodeObject { Depth = 2 };
		root.Children.AddRange(new IGraphNode[] { left, right });
		left.Children.Add(leaf);

		var canvasObject = new GameObject("Canvas", typeof(RectTransform));
		var graph = canvasObject.AddComponent<GraphCanvas<ScreensTestGraphNode, GraphCanvasEdge>>();
		graph.GraphTransform = new GameObject("Graph", typeof(RectTransform)).GetComponent<RectTransform>();
		graph.GraphTransform.SetParent(canvasObject.transform, false);
		// The graph spans three view heights, y from -1 to 2, so dragging it has room before it
		// stops.
		graph.GraphTransform.anchorMin = new Vector2(0f, -1f);
		graph.GraphTransform.anchorMax = new Vector2(1f, 2f);
		graph.NodePrefab = new GameObject("Node", typeof(RectTransform)).AddComponent<ScreensTestGraphNode>();
		graph.EdgePrefab = new GameObject("Edge", typeof(RectTransform)).AddComponent<GraphCanvasEdge>();
		graph.ExclusiveSelection = true;

		graph.RefreshList(new List<IGraphNode> { root, left, right, leaf });
		// Forty frames let the canvas build its nodes and edges and lay them out.
		EngineHost.Frames(40);

		var nodes = graph.Nodes;
		Assert.Equal(2, graph.Depth);
		Assert.Equal(new[] { nodes[0] }, graph.Roots);
		// Three edges: root to left, root to right and left to leaf.
		Assert.Equal(3, graph.Edges.Count);
		Assert.Equal(new GraphCanvasNode[] { nodes[1], nodes[2] }, nodes[0].Children);
		Assert.Equal(new GraphCanvasNode[] { nodes[1] }, nodes[3].Parents);
		// Rows by depth from bottom to top, the nodes of a row spread evenly across it.
		Assert.Equal(new Vector2(0.5f, 0f), nodes[0].RectTransform.anchorMin);
		Assert.Equal(new Vector2(0.25f, 0.5f), nodes[1].RectTransform.anchorMin);
		Assert.Equal(new Vector2(0.75f, 0.5f), nodes[2].RectTransform.anchorMin);
		Assert.Equal(new Vector2(0.5f, 1f), nodes[3].RectTransform.anchorMin);

		GraphCanvasNode picked = null;
		graph.ItemSelected += n => picked = n;
		// With ExclusiveSelection, selecting node 2 clears node 1 and raises ItemSelected with
		// node 2.
		nodes[1].Selected.Value = true;
		nodes[2].ItemSelected();
		Assert.Same(nodes[2], picked);
		Assert.False(nodes[1].Selected.Value);

		// A drag pans by its share of the screen times the drag speed; one upward past the bottom
		// edge stops where the graph still covers the view; the locked x axis stays.
		graph.OnDrag(new PointerEventData(null) { delta = new Vector2(3f, 36f) });
		Assert.Equal(-0.5f, graph.GraphTransform.anchorMin.y, 4);
		// This drag would move the anchors by 1.0, but they stop at anchorMin.y 0 after 0.5 more,
		// so anchorMax goes from 2.5 to 3.
		graph.OnDrag(new PointerEventData(null) { delta = new Vector2(3f, 72f) });
		Assert.Equal(new Vector2(0f, 0f), graph.GraphTransform.anchorMin);
		Assert.Equal(new Vector2(1f, 3f), graph.GraphTransform.anchorMax);
	}

	[Fact]
	public void ChoreographerMovesEveryPanelToItsEndAndBackAndReportsOnceWhenAllAreDone()
	{
		Reset();
		// Built inactive, as a loaded prefab: the choreographer maps its panels when it wakes.
		var choreographerObject = new GameObject("Choreographer", typeof(RectTransform));
		// The object is made inactive before the component is added, so the choreographer wakes
		// only on SetActive(true), after its panels exist.
		choreographerObject.SetActive(false);
		var choreographer = choreographerObject.AddComponent<AnimatablePanelChoreographer>();
		choreographer.PanelParams = new List<AnimatablePanelParameters>();
		var panels = new List<AnimatablePanel>();
		for (int i = 0; i < 2; i++)
		{
			var panelObject = new GameObject("Panel" + i, typeof(RectTransform));
			panelObject.transform.SetParent(choreographer.transform, false);
			var parameters = panelObject.AddComponent<AnimatablePanelParameters>();
			parameters.FromCurrentPosition = false;
			parameters.AnimationAxis = AnimatablePanel.eAnimationAxis.Both;
			parameters.StartAnchorMin = new Vector2(-1f, 0f);
			parameters.StartAnchorMax = new Vector2(0f, 1f);
			parameters.EndAnchorMin = new Vector2(0f, 0f);
			parameters.EndAnchorMax = new Vector2(1f, 1f);
			// Durations are 0.2 and 0.4, so the first panel ends while the second still moves.
			parameters.PositionDuration = 0.2f * (i + 1);
			parameters.TargetPanel = panelObject.AddComponent<AnimatablePanel>();
			choreographer.PanelParams.Add(parameters);
			panels.Add(parameters.TargetPanel);
		}
		choreographerObject.SetActive(true);

		int done = 0;
		choreographer.Animate(false, () => done++);
		// After 15 frames the 0.2 panel is at its end but the callback has not run, because it
		// waits for the slower panel.
		EngineHost.Frames(15);
		Assert.Equal(0, done);
		Assert.Equal(new Vector2(1f, 1f), panels[0].RectTransform.anchorMax);
		EngineHost.Frames(15);
		Assert.Equal(1, done);
		Assert.Equal(new Vector2(0f, 0f), panels[1].RectTransform.anchorMin);

		// Reversed, both panels go back to their start anchors and the callback runs once more, to
		// 2.
		choreographer.Animate(true, () => done++);
		EngineHost.Frames(60);
		Assert.Equal(2, done);
		Assert.All(panels, p => Assert.Equal(new Vector2(-1f, 0f), p.RectTransform.anchorMin));

		// A panel added with no parameters of its own stays where it is; its new parameters go
		// under the choreographer.
		var added = new GameObject("Added", typeof(RectTransform)).AddComponent<AnimatablePanel>();
		// AddAnimation returns the new parameters, which are parented under the choreographer
		// while the added panel keeps no parent.
		Assert.Same(choreographer.transform, choreographer.AddAnimation(added).transform.parent);
		Assert.Null(added.transform.parent);
	}

	[Fact]
	public void GenericOkDialogShowsOnlyItsOkButtonAndItsClickDismissesItAndCallsBackOnce()
	{
		Reset();
		GameStart.Sound();
		int calls = 0;
		DialogModel.ShowGenericOkDialog("Title", "Text", "Fine", () => calls++);
		var dialog = ViewManager.Instance.GetDialog("Dialogs/pGenericDialog");
		var box = (MessageDialog)dialog;
		Assert.Equal("Text", box.message.text);
		// The dialog has three buttons; a generic OK dialog shows only the third.
		Assert.Equal(new[] { false, false, true }, box.buttons.ConvertAll(b => b.gameObject.activeSelf));
		Assert.Equal("Fine", box.buttons[2].ButtonLabel.text);

		// Clicked twice before a frame, yet the callback runs once.
		box.buttons[2].Button.onClick.Invoke();
		box.buttons[2].Button.onClick.Invoke();
		EngineHost.Frame();
		Assert.Equal(1, calls);
		// Unity's == on a destroyed object compares true to null, so this checks that the dialog
		// was destroyed.
		Assert.True(dialog == null);
		Assert.Empty(ViewManager.Instance.GetActiveDialogs());
	}
}

[Collection("Main menu")]
public class StoreTabsTests
{
	/// <summary>
	/// The store panel's path under the shared game's panels; children are found by appending
	/// names.
	/// </summary>
	const string Store = MainMenuGame.Panels + "pStorePanel/";

	public StoreTabsTests(MainMenuGame game)
	{
		game.Home();
	}

	[Fact]
	public void EachStoreTabIsReachedByATapOnItsToggleAndShowsItsOffers()
	{
		GameStart.Click(GameStart.WaitFor(MainMenuGame.Panels + "pMainMenu/StoreButton", 5));
		var view = GameStart.WaitFor(Store, 5).GetComponent<StoreView>();
		// Each entry is the toggle name, the cell prefab name and the expected item name; Split
		// with a count of 3 keeps "Chest Bundle" whole as the third part.
		foreach (var tab in new[] { "BundleToggle PackBundleItemPrefab Chest Bundle", "PackToggle BundleItemPrefab Card Pack", "GemToggle PremiumItemPrefab 100 Gems" })
		{
			var words = tab.Split(' ', 3);
			// The toggles take taps again once the grid has refilled.
			GameStart.Click(GameStart.WaitFor(Store + words[0], 5));
			// The gem toggle's enabled flag marks that the toggles accept taps again after the
			// grid refills.
			Assert.True(GameStart.Until(() => view.GemToggle.enabled, 5));
			var cell = GameStart.WaitFor(Store + "ItemGrid/GridTransform/" + words[1] + "(Clone)", 5);
			Assert.Equal(words[2], cell.GetComponent<StoreItem>().ItemName.text);
		}
		// The feature toggle shows the feature view and hides the item grid.
		GameStart.Click(GameStart.WaitFor(Store + "FeatureToggle", 5));
		Assert.True(GameStart.WaitFor(Store + "StoreFeature", 5).activeInHierarchy);
		Assert.False(view.ItemGrid.gameObject.activeInHierarchy);
	}
}
