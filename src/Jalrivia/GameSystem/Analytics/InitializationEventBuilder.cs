/*
 * Merges exported benchmark timings with backend counts. When the root load timing is present, it
 * sends them all as one JSON "init" event.
 */
using System.Collections.Generic;
using ZalviDor.Common;
using Jalrivia.Benchmark;
using Jalrivia.Shared.Client;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Analytics
{
	public class InitializationEventBuilder
	{
		public static void InitializationEventCLYDE(Dictionary<string, int> backendBenchies)
		{
			var root = Benchmarker.ExportBenchies();

			// Backend entries are added under their own keys and also summed, so {"A":3,"B":5}
			// adds A, B and Backend_RateLimiter = 8.
			int backendRateTotal = 0;
			foreach (var backendEntry in backendBenchies)
			{
				root.Add(backendEntry.Key, backendEntry.Value);
				backendRateTotal += backendEntry.Value;
			}
			root.Add("Backend_RateLimiter", backendRateTotal);

			// Without this entry no event is sent. When it is present, its value becomes the event
			// duration.
			if (root.ContainsKey("GameLoadController_Root"))
			{
				int total = root["GameLoadController_Root"];

				var json = JsonConvert.SerializeObject(root);

				var clyde = new Event_Initialization
				{
					category = "init",
					details = json,
					duration = total
				};

				ClientSideAnalytics.Instance.CreateEvent(clyde);
			}
		}
	}

}
