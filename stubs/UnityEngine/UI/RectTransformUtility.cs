// Stand-in for the Unity engine: RectTransformUtility (screen points onto a rectangle's plane).
namespace UnityEngine
{
	public static partial class RectTransformUtility
	{
		// Without a camera (an overlay canvas) screen points are world points.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		// Where the ray through the screen point meets the rectangle's plane; false if it runs parallel.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, -100f), direction = Vector3.forward;
			if (cam != null)
			{
				var ray = cam.ScreenPointToRay(screenPoint);
				origin = ray.origin;
				direction = ray.direction;
			}
			Vector3 normal = rect.rotation * Vector3.back;
			float along = Vector3.Dot(direction, normal);
			if (Mathf.Abs(along) < 1e-6f) return false;
			worldPoint = origin + direction * (Vector3.Dot(rect.position - origin, normal) / along);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
