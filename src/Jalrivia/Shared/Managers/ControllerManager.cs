/*
 * Keeps the list of registered controller GameObjects and lets other code find them by name or by
 * component type. Awake initializes the model once and subscribes to the register and unregister
 * messages that BaseController broadcasts. It marks those messages permanent and then announces
 * that it is initialized. Every lookup scans the list in registration order.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Core.Models;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Interfaces;
using UnityEngine;

namespace Jalrivia.Shared.Managers
{
	public class ControllerManager : Singleton<ControllerManager>, IControllerManager
	{
		public ControllerManagerDataModel model = new ControllerManagerDataModel();

		protected ControllerManager() { }

		public void Init()
		{
			if (!model.Initialized)
				model.Init();
		}

		private void Awake()
		{
			Init();

			useGUILayout = false;

			Messenger.AddListener<GameObject>("RegisterController", Register);
			Messenger.AddListener<GameObject>("UnRegisterController", UnRegister);
			Messenger.MarkAsPermanent("RegisterController");
			Messenger.MarkAsPermanent("UnRegisterController");

			Messenger.Broadcast("ControllerManager:Initialized", true);
		}

		private void Register(GameObject caller)
		{
			// Duplicates are ignored, so a controller can register from both OnEnable and
			// Initialize and still appear only once.
			if (!model.controllers.Contains(caller))
			{
				model.controllers.Add(caller);
			}
		}

		private void UnRegister(GameObject caller)
		{
			// Unity's overloaded equality is false once this component has been destroyed, so an
			// unregister message that arrives late leaves the model alone.
			if (this != null)
			{
				model.controllers.Remove(caller);
			}
		}

		public GameObject FindController(string controllerName)
		{
			foreach (var controller in model.controllers)
			{
				// Returns the first match; later controllers with the same name are never reached.
				if (controllerName == controller.name)
				{
					return controller;
				}
			}

			return null;
		}

		public T FindControllerOfType<T>() where T : Component
		{
			for (int i = 0; i < model.controllers.Count; i++)
			{
				var go = model.controllers[i];
				if (go.GetComponent<T>() != null)
				{
					return go.GetComponent<T>();
				}
			}

			return null;
		}

		public List<T> FindControllersOfType<T>() where T : Component
		{
			var foundObjs = new List<T>();

			foreach (var go in model.controllers)
			{
				if (go.GetComponent<T>() != null)
				{
					foundObjs.Add(go.GetComponent<T>());
				}
			}

			return foundObjs;
		}
	}
}
