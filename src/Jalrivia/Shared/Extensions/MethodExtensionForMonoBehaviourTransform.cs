using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalrivia.Shared.Extensions
{
	/// <summary>
	/// Helpers on GameObjects, components and transforms.
	/// </summary>
	public static class MethodExtensionForMonoBehaviourTransform
	{
		/// <summary>
		/// SetActive that skips a null object and leaves an object already in that state alone.
		/// </summary>
		public static void SetActiveSafe(this GameObject go, bool active)
		{
			if (go != null && go.activeSelf != active)
			{
				go.SetActive(active);
			}
		}

		public static T GetOrAddComponent<T>(this GameObject go) where T : Component
		{
			T component = go.GetComponent<T>();
			return component != null ? component : go.AddComponent<T>();
		}

		public static T GetOrAddComponent<T>(this Component owner) where T : Component
		{
			return owner.gameObject.GetOrAddComponent<T>();
		}

		/// <summary>
		/// Instantiates prefab as a child of parent, named name. A null prefab spawns nothing.
		/// </summary>
		public static GameObject SpawnPrefab(this GameObject parent, string name, GameObject prefab)
		{
			if (prefab == null)
			{
				return null;
			}
			GameObject instance = Object.Instantiate(prefab, parent.transform, false);
			instance.name = name;
			return instance;
		}

		/// <summary>
		/// Destroys every child GameObject (at the end of the frame, as Destroy does).
		/// </summary>
		public static void DestroyChildren(this Transform parent)
		{
			foreach (Transform child in parent)
			{
				Object.Destroy(child.gameObject);
			}
		}

		public static float GetPositionX(this Transform t)
		{
			return t.position.x;
		}

		public static float GetPositionZ(this Transform t)
		{
			return t.position.z;
		}

		/// <summary>
		/// The rect's pivot in the local space of canvasRect, as seen through camera.
		/// </summary>
		public static Vector2 ScreenPositionOfRectTransform(this RectTransform rect, RectTransform canvasRect, Camera camera)
		{
			Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, rect.position);
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, camera, out local);
			return local;
		}

		/// <summary>
		/// True when a UI element is under the screen position.
		/// </summary>
		public static bool RayPassesThroughUI(this Vector2 screenPosition)
		{
			if (UnityEngine.EventSystems.EventSystem.current == null)
			{
				return false;
			}
			var pointer = new PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = screenPosition };
			var results = new List<RaycastResult>();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, results);
			return results.Count > 0;
		}
	}
}
