using System.Collections.Generic;
using System.Diagnostics;

namespace Jalrivia.Benchmark
{
	/// <summary>
	/// Named wall-clock timings. Begin starts a named timer and End adds the time since to that
	/// name's total, so a name begun and ended several times sums its spans. Nothing is timed while
	/// IsEnabled is false.
	/// </summary>
	public static class Benchmarker
	{
		public static bool IsEnabled { get; set; }

		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static readonly Dictionary<string, double> started = new Dictionary<string, double>();
		private static readonly Dictionary<string, double> totals = new Dictionary<string, double>();

		/// <summary>
		/// log writes a line when the timer starts.
		/// </summary>
		public static void Begin(string name, bool log = false)
		{
			if (!IsEnabled) return;
			started[name] = clock.Elapsed.TotalMilliseconds;
			if (log) D.Log("[Benchmark] Begin {0}", name);
		}

		/// <summary>
		/// An End without a matching Begin is ignored.
		/// </summary>
		public static void End(string name)
		{
			double begin;
			if (!IsEnabled || !started.TryGetValue(name, out begin)) return;
			started.Remove(name);
			double total;
			totals.TryGetValue(name, out total);
			totals[name] = total + clock.Elapsed.TotalMilliseconds - begin;
		}

		/// <summary>
		/// Returns a new map of every finished timing in whole milliseconds.
		/// </summary>
		public static Dictionary<string, int> ExportBenchies()
		{
			var result = new Dictionary<string, int>();
			foreach (var pair in totals)
			{
				result[pair.Key] = (int)pair.Value;
			}
			return result;
		}

		/// <summary>
		/// Logs every finished timing, then forgets all timings.
		/// </summary>
		public static void PrintAndClear()
		{
			foreach (var pair in totals)
			{
				D.Log("[Benchmark] {0}: {1:0.0} ms", pair.Key, pair.Value);
			}
			totals.Clear();
			started.Clear();
		}
	}
}
