using System;
using System.Collections;
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Core.Models;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.Shared.Managers
{
	/// <summary>
	/// Shows and hides the UI panels and dialogs. A panel is a prefab loaded by name from
	/// Resources under model.uiPanelPrefabPathBase (e.g. "pMainMenu" or "Debug/DebugClydePanel"),
	/// instantiated once into the UI canvas and kept, named after its file name. A shown panel's
	/// PanelInfo activates its controller, a hidden one's deactivates it. Dialogs ("Dialogs/...")
	/// are instantiated for each show and live until dismissed. The RegisterPanel, RegisterView
	/// broadcasts and their UnRegister pairs keep model.panels and model.views.
	/// </summary>
	public class ViewManager : Singleton<ViewManager>
	{
		public ViewManagerDataModel model = new ViewManagerDataModel();

		/// <summary>
		/// While false the back key does nothing (a tutorial step may lock it).
		/// </summary>
		public bool SendMessageOnBackPressed = true;

		/// <summary>
		/// Called on the back key when no screen listens for BackPressedMsg.
		/// </summary>
		public Action DidRequestApplicationQuit;

		private readonly HashSet<GameObject> initializedPanels = new HashSet<GameObject>();

		public Camera GUICamera
		{
			get
			{
				if (model.cameraUI == null)
				{
					var go = GameObject.Find(model.uiCameraName);
					if (go != null) model.cameraUI = go.GetComponent<Camera>();
				}
				return model.cameraUI;
			}
		}

		public Canvas RootCanvas
		{
			get
			{
				var uiCanvas = Jalrivia.GameSystem.UI.UICanvas.Instance;
				if (uiCanvas != null) return uiCanvas.Canvas;
				var parent = PanelParent();
				return parent != null ? parent.GetComponentInParent<Canvas>() : null;
			}
		}

		public void Init()
		{
			// Views call this on every enable, so only the first call clears the registries.
			if (!model.Initialized)
				model.Init();
		}

		private void Awake()
		{
			Init();

			Messenger.AddListener<GameObject>("RegisterPanel", RegisterPanel);
			Messenger.AddListener<GameObject>("UnRegisterPanel", UnRegisterPanel);
			Messenger.AddListener<GameObject>("RegisterView", RegisterView);
			Messenger.AddListener<GameObject>("UnRegisterView", UnRegisterView);
			Messenger.MarkAsPermanent("RegisterPanel");
			Messenger.MarkAsPermanent("UnRegisterPanel");
			Messenger.MarkAsPermanent("RegisterView");
			Messenger.MarkAsPermanent("UnRegisterView");
		}

		/// <summary>
		/// In Start, so the UI objects spawned with this manager have all woken before listeners
		/// use them.
		/// </summary>
		private void Start()
		{
			Messenger.Broadcast("ViewManager:Initialized", true);
		}

		protected override void OnDestroy()
		{
			Messenger.RemoveListener<GameObject>("RegisterPanel", RegisterPanel);
			Messenger.RemoveListener<GameObject>("UnRegisterPanel", UnRegisterPanel);
			Messenger.RemoveListener<GameObject>("RegisterView", RegisterView);
			Messenger.RemoveListener<GameObject>("UnRegisterView", UnRegisterView);
			base.OnDestroy();
		}

		/// <summary>
		/// Each frame the shown panels update through their controllers. The back key: screens
		/// listening for BackPressedMsg get it; with none, the quit request handler runs.
		/// </summary>
		private void Update()
		{
			foreach (var info in model.activePanels.ToArray())
				if (info != null) info.UpdatePanel();

			if (!Input.GetKeyDown(KeyCode.Escape) || !SendMessageOnBackPressed) return;

			if (Messenger.ListenerCount(MessengerType.BackPressedMsg.ToString()) > 0)
				Messenger.Broadcast(MessengerType.BackPressedMsg.ToString());
			else if (DidRequestApplicationQuit != null)
				DidRequestApplicationQuit();
		}

		#region Panels

		/// <summary>
		/// Loads and instantiates the panels not loaded yet, hidden and not initialized, then calls
		/// onComplete with false when any failed to load. async spreads the loads over frames.
		/// </summary>
		public void PreloadPanels(List<string> panelNames, bool async, Action<bool> onComplete)
		{
			if (async)
			{
				StartCoroutine(PreloadPanelsAsync(panelNames, onComplete));
				return;
			}

			bool success = true;
			foreach (var panelName in panelNames)
			{
				success &= GetPanel(panelName) != null || AddPanel(panelName, Resources.Load<GameObject>(PanelPath(panelName))) != null;
			}
			if (onComplete != null) onComplete(success);
		}

		private IEnumerator PreloadPanelsAsync(List<string> panelNames, Action<bool> onComplete)
		{
			bool success = true;
			foreach (var panelName in panelNames)
			{
				if (GetPanel(panelName) != null) continue;
				var request = Resources.LoadAsync<GameObject>(PanelPath(panelName));
				while (!request.isDone) yield return null;
				success &= GetPanel(panelName) != null || AddPanel(panelName, request.asset as GameObject) != null;
			}
			if (onComplete != null) onComplete(success);
		}

		/// <summary>
		/// Initializes the controllers of the loaded panels that were not initialized yet.
		/// </summary>
		public void InitializePanels()
		{
			foreach (var panel in model.panels.ToArray())
			{
				InitializePanel(panel);
			}
		}

		public void ShowPanel(string panelName)
		{
			ShowPanel(panelName, false, null);
		}

		public void ShowPanel(string panelName, bool hideOtherPanels)
		{
			ShowPanel(panelName, hideOtherPanels, null);
		}

		public void ShowPanel(string panelName, Action<GameObject> onShown)
		{
			ShowPanel(panelName, false, onShown);
		}

		/// <summary>
		/// Loads the panel if needed, hides the other panels when asked, then shows it and calls
		/// onShown with it. Showing a visible panel activates its controller again with
		/// stateChanged false.
		/// </summary>
		public void ShowPanel(string panelName, bool hideOtherPanels, Action<GameObject> onShown)
		{
			var panel = GetPanel(panelName);
			if (panel == null)
			{
				panel = AddPanel(panelName, Resources.Load<GameObject>(PanelPath(panelName)));
				if (panel == null) return;
			}
			InitializePanel(panel);

			if (hideOtherPanels)
			{
				HideAllPanelsExcept(panel.name);
			}

			var info = panel.GetComponent<PanelInfo>();
			bool stateChanged = !panel.activeSelf;
			panel.SetActive(true);
			panel.transform.SetAsLastSibling();
			if (!model.activePanels.Contains(info)) model.activePanels.Add(info);
			info.ActivatePanel(stateChanged);

			if (onShown != null) onShown(panel);
		}

		public void HidePanel(string panelName)
		{
			var panel = GetPanel(panelName);
			if (panel != null) HidePanel(panel);
		}

		public void HidePanel(GameObject panel)
		{
			var info = panel.GetComponent<PanelInfo>();
			model.activePanels.Remove(info);
			if (!panel.activeSelf) return;

			if (info != null) info.DeactivatePanel(true);
			panel.SetActive(false);
		}

		public void HideAllPanels()
		{
			HideAllPanelsExcept(null);
		}

		public void HideAllPanelsExcept(string panelName)
		{
			string keep = LastSegment(panelName);
			foreach (var panel in model.panels.ToArray())
			{
				if (panel != null && panel.name != keep && panel.activeSelf)
				{
					HidePanel(panel);
				}
			}
		}

		/// <summary>
		/// The loaded panel of that name (or path), null when it isn't loaded.
		/// </summary>
		public GameObject GetPanel(string panelName)
		{
			string name = LastSegment(panelName);
			model.panels.RemoveAll(p => p == null);
			return model.panels.Find(p => p.name == name);
		}

		public bool IsPanelVisible(string panelName)
		{
			var panel = GetPanel(panelName);
			return panel != null && panel.activeInHierarchy;
		}

		/// <summary>
		/// Spawns a panel the manager doesn't show or hide (an overlay) into the UI canvas, active.
		/// </summary>
		public static GameObject ForceSpawnPanel(string basePath, string panelName)
		{
			var prefab = Resources.Load<GameObject>(basePath + panelName);
			if (prefab == null)
			{
				D.Error("ViewManager: no panel prefab at {0}{1}", basePath, panelName);
				return null;
			}
			var panel = Instantiate(prefab, Instance.PanelParent(), false);
			panel.name = LastSegment(panelName);
			return panel;
		}

		private GameObject AddPanel(string panelName, GameObject prefab)
		{
			if (prefab == null)
			{
				D.Error("ViewManager: no panel prefab at {0}", PanelPath(panelName));
				return null;
			}

			var panel = Instantiate(prefab);
			panel.name = LastSegment(panelName);
			var uiCanvas = Jalrivia.GameSystem.UI.UICanvas.Instance;
			if (uiCanvas != null)
				uiCanvas.AddPanel(panel.transform);
			else
				panel.transform.SetParent(PanelParent(), false);

			panel.GetOrAddComponent<PanelInfo>();
			RegisterPanel(panel);
			panel.SetActive(false);
			return panel;
		}

		private void InitializePanel(GameObject panel)
		{
			if (panel == null || !initializedPanels.Add(panel)) return;
			panel.GetOrAddComponent<PanelInfo>().Initialize();
		}

		private Transform PanelParent()
		{
			var uiCanvas = Jalrivia.GameSystem.UI.UICanvas.Instance;
			if (uiCanvas != null) return uiCanvas.PanelParent;
			if (model.panelParentTransform == null)
			{
				var go = GameObject.Find(model.uiPanelParentName);
				if (go != null) model.panelParentTransform = go.transform;
			}
			return model.panelParentTransform;
		}

		private string PanelPath(string panelName)
		{
			return model.uiPanelPrefabPathBase + "/" + panelName;
		}

		private static string LastSegment(string path)
		{
			return path == null ? null : path.Substring(path.LastIndexOf('/') + 1);
		}

		private void RegisterPanel(GameObject panel)
		{
			if (!model.panels.Contains(panel)) model.panels.Add(panel);
		}

		private void UnRegisterPanel(GameObject panel)
		{
			model.panels.Remove(panel);
			initializedPanels.Remove(panel);
		}

		private void RegisterView(GameObject view)
		{
			if (!model.views.Contains(view)) model.views.Add(view);
		}

		private void UnRegisterView(GameObject view)
		{
			model.views.Remove(view);
		}

		#endregion

		#region Dialogs

		/// <summary>
		/// Loads the dialog prefab over the next frame, instantiates it and calls onCreated with it.
		/// </summary>
		public void ShowDialog(string dialogPath, Action<Dialog> onCreated)
		{
			StartCoroutine(ShowDialogAsync(dialogPath, onCreated));
		}

		private IEnumerator ShowDialogAsync(string dialogPath, Action<Dialog> onCreated)
		{
			var request = Resources.LoadAsync<GameObject>(PanelPath(dialogPath));
			while (!request.isDone) yield return null;
			CreateDialog(dialogPath, request.asset as GameObject, onCreated);
		}

		/// <summary>
		/// As ShowDialog, loading and calling onCreated at once.
		/// </summary>
		public void ShowDialogImmediate(string dialogPath, Action<Dialog> onCreated)
		{
			CreateDialog(dialogPath, Resources.Load<GameObject>(PanelPath(dialogPath)), onCreated);
		}

		/// <summary>
		/// Shows config.prefabName as a MessageDialog set up from config.
		/// </summary>
		public void ShowMessageBox(MessageDialogConfig config)
		{
			ShowDialogImmediate(config.prefabName, dialog =>
			{
				dialog.gameObject.SetActive(true);
				var messageDialog = dialog.GetComponent<MessageDialog>();
				if (messageDialog != null) messageDialog.SetConfig(config);
			});
		}

		/// <summary>
		/// The shown, not dismissed dialog of that path, or null.
		/// </summary>
		public Dialog GetDialog(string dialogPath)
		{
			string name = LastSegment(dialogPath);
			return GetActiveDialogs().Find(d => d.name == name);
		}

		/// <summary>
		/// A copy, so callers may dismiss dialogs while going through it.
		/// </summary>
		public List<Dialog> GetActiveDialogs()
		{
			model.activeDialogs.RemoveAll(d => d == null);
			return new List<Dialog>(model.activeDialogs);
		}

		private void CreateDialog(string dialogPath, GameObject prefab, Action<Dialog> onCreated)
		{
			if (prefab == null)
			{
				D.Error("ViewManager: no dialog prefab at {0}", PanelPath(dialogPath));
				return;
			}

			var parent = model.dialogParentTransform;
			if (parent == null)
			{
				var go = GameObject.Find(model.uiDialogParentName);
				parent = go != null ? go.transform : PanelParent();
			}
			var dialogObject = Instantiate(prefab, parent, false);
			dialogObject.name = LastSegment(dialogPath);
			dialogObject.transform.SetAsLastSibling();

			var dialog = dialogObject.GetOrAddComponent<Dialog>();
			model.activeDialogs.Add(dialog);
			dialog.OnDismiss += d => model.activeDialogs.Remove(d);

			if (onCreated != null) onCreated(dialog);
		}

		#endregion
	}
}
