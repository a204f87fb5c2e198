/*
 * Static helpers that broadcast server activity start and end through Messenger under these two
 * event names, passing an optional message that defaults to null.
 */
#region

using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Threading;
using UnityEngine;

#endregion

namespace Jalrivia.Shared.GameAPIService
{
	public class NotificationService
	{
		// Server activity messages
		public static string RequestStartString = "RequestStart";
		public static string RequestEndString = "RequestEnd";

		public static void RequestStart(string msg = null)
		{
			Messenger.Broadcast(RequestStartString, msg);
		}

		public static void RequestEnd(string msg = null)
		{
			Messenger.Broadcast(RequestEndString, msg);
		}
	}
}
