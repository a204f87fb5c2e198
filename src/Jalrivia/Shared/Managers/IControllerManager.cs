using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.Shared.Interfaces
{
	/// <summary>
	/// Lookup of the registered controller GameObjects (see ControllerManager).
	/// </summary>
	public interface IControllerManager
	{
		GameObject FindController(string controllerName);
		T FindControllerOfType<T>() where T : Component;
		List<T> FindControllersOfType<T>() where T : Component;
	}
}
