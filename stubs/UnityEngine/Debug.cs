// Stand-in for the Unity engine: Debug (log lines go to standard output).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        // True in a development build: the host sets it (the engine's build option).
        public static bool isDebugBuild { get; set; }
        public static ILogger unityLogger { get; } = new Logger();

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
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message); }

        // Drawing helpers of the editor's scene view: nothing to draw here.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }

        sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
            public LogType filterLogType { get; set; } = LogType.Log;
            public void Log(LogType logType, object message) { if (logEnabled) Write(logType, message); }
            public void Log(object message) { if (logEnabled) Write(LogType.Log, message); }
            public void LogError(string tag, object message) { if (logEnabled) Write(LogType.Error, tag + ": " + message); }
            public void LogWarning(string tag, object message) { if (logEnabled) Write(LogType.Warning, tag + ": " + message); }
            public void LogException(Exception exception) { if (logEnabled) Write(LogType.Exception, exception); }
        }
    }

    public partial interface ILogger
    {
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void LogError(string tag, object message);
        void LogWarning(string tag, object message);
        void LogException(Exception exception);
    }
}
