// Stand-in for the Unity engine: Debug (log lines go to standard output).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        // True in a development build: the host sets it (the engine's build option).
        public static bool isDebugBuild { get; set; }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string line = type switch
            {
                LogType.Log => text,
                LogType.Warning => "Warning: " + text,
                _ => "Error: " + text,
            };
            lock (Console.Out) Console.Out.WriteLine(line);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        /// <summary>
        /// Unity compiles Debug.Assert calls only when UNITY_ASSERTIONS is defined, so in a release
        /// build neither the condition nor the message is evaluated. In this stub every Assert
        /// overload always runs.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }
    }
}
