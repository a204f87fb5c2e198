using System;
using System.Collections.Generic;

namespace Jalrivia.Shared.Utilities
{
	/// <summary>
	/// Unix time conversions (UTC) and countdown text.
	/// </summary>
	public static class DateTimeHelper
	{
		public enum TimeComponent
		{
			Days,
			Hours,
			Minutes,
			Seconds
		}

		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Whole seconds since the Unix epoch.
		/// </summary>
		public static long ConvertToUnixTime(DateTime time)
		{
			return (long)(time.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		public static long GetUnixTimeInMilliseconds(DateTime time)
		{
			return (long)(time.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
		}

		public static DateTime UnixTimeMillToDateTime(long milliseconds)
		{
			return UnixEpoch.AddMilliseconds(milliseconds);
		}

		public static DateTime UnixTimeToDateTimeFromSeconds(long seconds)
		{
			return UnixEpoch.AddSeconds(seconds);
		}

		/// <summary>
		/// The span as "1d 2h 5m", from its largest non-zero part down to smallest; a negative span
		/// counts as zero. E.g. 1:05:30 down to Minutes gives "1h 5m".
		/// </summary>
		public static string GetFormatedTime(TimeSpan span, TimeComponent smallest)
		{
			if (span < TimeSpan.Zero) span = TimeSpan.Zero;
			int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
			string[] units = { "d", "h", "m", "s" };

			var parts = new List<string>();
			for (int i = 0; i <= (int)smallest; i++)
			{
				if (parts.Count > 0 || values[i] > 0 || i == (int)smallest)
				{
					parts.Add(values[i] + units[i]);
				}
			}
			return string.Join(" ", parts);
		}
	}
}
