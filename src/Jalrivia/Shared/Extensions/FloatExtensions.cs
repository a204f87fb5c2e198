using UnityEngine;

namespace Jalrivia.Shared.Extensions
{
	public static class FloatExtensions
	{
		public static bool CompareEqual(this float a, float b, float epsilon)
		{
			return Mathf.Abs(a - b) <= epsilon;
		}

		public static bool IsZero(this float a)
		{
			return Mathf.Approximately(a, 0f);
		}

		/// <summary>
		/// Where value lies on min..max as 0..1 (not clamped); 0.5 when the range is a point.
		/// </summary>
		public static float Normalize(this float value, float min, float max)
		{
			return Mathf.Approximately(min, max) ? 0.5f : (value - min) / (max - min);
		}
	}
}
