/*
 * Serializable state for the view manager. It holds lists of panels, active panels, active dialogs
 * and views, the UI camera and parent transforms, and default name and path strings. Init empties
 * the panels and views lists and sets Initialized, but leaves activePanels and activeDialogs
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.Shared.Core.Models
{
	[Serializable]
	public class ViewManagerDataModel
	{
		public List<PanelInfo> activePanels = new List<PanelInfo>();
		public List<GameObject> panels = new List<GameObject>();

		public List<Dialog> activeDialogs = new List<Dialog>();

		public List<GameObject> views = new List<GameObject>();

		[Tooltip("All panels will be assigned as children to this Transform")]
		public Transform panelParentTransform;
		public Camera cameraUI;
		[Tooltip("All dialogs will be assigned as children to this Transform")]
		public Transform dialogParentTransform;
		public GameObject localController;

		public string uiPanelPrefabPathBase = "Prefabs/UIPanels";
		public string uiCameraName = "UICamera";
		[Tooltip("Name of GameObject that will be assigned to Panel Parent Transform")]
		public string uiPanelParentName = "UICamera";
		public string uiDialogParentName = "Dialogs";

		public bool Initialized;
		public bool _isPaused;

		public void Init()
		{
			panels.Clear();
			views.Clear();

			Initialized = true;
		}
	}
}
