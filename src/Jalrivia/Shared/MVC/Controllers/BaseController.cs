/*
 * Base component for controllers, which announce themselves to the controller registry through
 * Messenger. On enable it makes sure the ControllerManager singleton is initialized, then
 * broadcasts a register message carrying its GameObject; on disable it broadcasts an unregister
 * message. Initialize repeats the registration, and the registry ignores duplicates. The load
 * hooks broadcast start and done messages that carry the concrete type name.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using UnityEngine;

namespace Jalrivia.Shared.MVC.Controllers
{
	public class BaseController : BaseMonoBehaviour
	{
		protected override void OnEnable()
		{
			Singleton<ControllerManager>.Instance.Init();
			useGUILayout = false;
			Messenger.Broadcast("RegisterController", gameObject);
		}

		protected override void OnDisable()
		{
			Messenger.Broadcast("UnRegisterController", gameObject);
			base.OnDisable();
		}

		public virtual void Initialize()
		{
			Messenger.Broadcast("RegisterController", gameObject);
		}

		public virtual void Activate(bool wasInActive)
		{
		}

		public virtual void Deactivate(bool wasActive)
		{
		}

		public virtual void UpdateController()
		{
		}

		protected virtual void InitializeLoad()
		{
			Messenger.Broadcast("LoadControllerStartMsg", GetType().ToString());
		}

		protected virtual void LoadCompleted()
		{
			Messenger.Broadcast("LoadControllerDoneMsg", GetType().ToString());
		}
	}
}
