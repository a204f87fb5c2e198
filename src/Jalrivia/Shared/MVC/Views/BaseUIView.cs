/*
 * Base component for UI views. On enable it makes sure the ViewManager singleton is initialized
 * and registers its GameObject through Messenger; on disable it unregisters. Subclasses override
 * DialogCallback and _InternalHandleInput, and the hidden fields hold per-view state such as the
 * active panel set by ActivePanel.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalrivia.Shared.MVC.Views
{
	public class BaseUIView : BaseMonoBehaviour
	{
		[HideInInspector]
		public GameObject activePanel;

		[HideInInspector]
		public bool handledEvent;

		[HideInInspector]
		public GameObject activeGO;

		[HideInInspector]
		public string activeClick = string.Empty;

		protected override void OnEnable()
		{
			base.OnEnable();
			Singleton<ViewManager>.Instance.Init();

			Messenger.Broadcast("RegisterView", gameObject);
		}

		protected override void OnDisable()
		{
			Messenger.Broadcast("UnRegisterView", gameObject);
			base.OnDisable();
		}

		public virtual void DialogCallback(MessageCallback callback)
		{
		}

		protected virtual void _InternalHandleInput()
		{
		}

		public void ActivePanel(GameObject go)
		{
			activePanel = go;
		}
	}
}
