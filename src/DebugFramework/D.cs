// Most game files call D without importing its namespace, so it is imported for the whole assembly.
global using DebugFramework;

using UnityEngine;

namespace DebugFramework
{
	/// <summary>
	/// The game's log front end: writes through the engine's Debug log. With format arguments the
	/// message is a string.Format pattern; without them it is written as given.
	/// </summary>
	public static class D
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		public static void Log(string format, params object[] args)
		{
			Debug.Log(Format(format, args));
		}

		public static void Warn(object message)
		{
			Debug.LogWarning(message);
		}

		public static void Warn(string format, params object[] args)
		{
			Debug.LogWarning(Format(format, args));
		}

		public static void Error(object message)
		{
			Debug.LogError(message);
		}

		public static void Error(string format, params object[] args)
		{
			Debug.LogError(Format(format, args));
		}

		private static string Format(string format, object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(format, args);
		}
	}
}
