namespace ZalviDor.ElbeTo
{
	public class EventLog
	{
		/// <summary>
		/// Stored option values are cast to this enum, so order matters: 0 is None, 1 is All, 2 is
		/// Game.
		/// </summary>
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
			// Logs only when the option is All or equals the given type.
			enEventType enEventType = GetCurrentLogType();
			bool flag = false;
			if (enEventType == enEventType.All)
			{
				flag = true;
			}
			else if (type == enEventType)
			{
				flag = true;
			}
			if (flag)
			{
				UnityEngine.Debug.Log(strLog);
			}
		}

		private static enEventType GetCurrentLogType()
		{
			return (enEventType)ZalviDor.BattleCore.EngineEvent.GetDebugOption().battle_output_eventlog;
		}
	}
}
