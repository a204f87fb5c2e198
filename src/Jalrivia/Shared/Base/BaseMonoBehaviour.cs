using UnityEngine;

namespace Jalrivia.Shared.Base
{
	/// <summary>
	/// Base of the game's behaviours: the engine's enable, disable and destroy messages as virtual
	/// methods, so subclasses override them and call base.
	/// </summary>
	public class BaseMonoBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}
	}
}
