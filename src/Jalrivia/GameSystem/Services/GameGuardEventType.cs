/*
 * Integer codes that AppGuardService compares with parsed callback data, split into auth results
 * and detections.
 */
namespace Jalrivia.GameSystem.Services
{
	public class GameGuardEventType
	{
		public class S2Auth
		{
			public const int S2AUTH_RESULT_SUCCESS = 1;
			public const int S2AUTH_RESULT_RETRY = 2;
			public const int S2AUTH_RESULT_FAIL = 3;
		}
		public class Detect
		{
			public const int DETECT_RUNNING_BAD_APPLICATION = 21;
		}
	}
}
