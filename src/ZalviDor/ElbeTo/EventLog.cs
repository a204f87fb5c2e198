/*
 * Prints event messages to the Unity console, filtered by the battle_output_eventlog debug option.
 * All prints everything. Any other value prints only messages of that same type.
 */
namespace ZalviDor.ElbeTo
{
	public class EventLog
	{
		public enum enEventType
		{
			None,
			All,
			Game,
			Effect,
			Sound,
			Camera,
			Facial,
			Finger
		}

		public static void Log(string strLog, enEventType type)
		{
			enEventType currentType = GetCurrentLogType();
			bool shouldLog = false;
			if (currentType == enEventType.All)
			{
				shouldLog = true;
			}
			else if (type == currentType)
			{
				shouldLog = true;
			}
			if (shouldLog)
			{
				UnityEngine.Debug.Log(strLog);
			}
		}

		private static enEventType GetCurrentLogType()
		{
			// The numeric option is cast straight to enEventType, so its values must follow the
			// enum order (0 None, 1 All, …).
			return (enEventType)ZalviDor.BattleCore.EngineEvent.GetDebugOption().battle_output_eventlog;
		}
	}
}
