using UnityEngine;

namespace Jalrivia.Shared.Base
{
	/// <summary>
	/// One behaviour of type T for the whole game. Instance returns the live one, else finds one
	/// in the scene, else creates a GameObject named after T with a T on it, kept across scene
	/// loads.
	/// </summary>
	public class Singleton<T> : BaseMonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						var go = new GameObject(typeof(T).Name);
						DontDestroyOnLoad(go);
						instance = go.AddComponent<T>();
					}
				}
				return instance;
			}
		}
	}
}
