/*
 * Sends one analytics segment event for each segment the player entered and each segment exited,
 * tagged "entered" or "exited".
 */
using ZalviDor.Core.Interfaces;
using ZalviDor.Common;
using Jalrivia.Shared.Client;
using Jalrivia.Shared.GameAPIService;

namespace Jalrivia.GameSystem.Analytics
{
	public class SegmentEventBuilder
	{
		private const string ENTER_ACTION = "entered";
		private const string EXIT_ACTION = "exited";

		public static void SegmentEventCLYDE(ISegments info)
		{
			// All entered events are created before any exited ones, and an empty list creates
			// none.
			foreach (SegmentInfo segment in info.Segments.Entered)
			{
				Event_Segment clyde = new Event_Segment
				{
					segment_id = segment.Id,
					segment_name = segment.Name,
					action_name = ENTER_ACTION
				};
				ClientSideAnalytics.Instance.CreateEvent(clyde);
			}

			foreach (SegmentInfo segment in info.Segments.Exited)
			{
				Event_Segment clyde = new Event_Segment
				{
					segment_id = segment.Id,
					segment_name = segment.Name,
					action_name = EXIT_ACTION
				};
				ClientSideAnalytics.Instance.CreateEvent(clyde);
			}
		}
	}

}
