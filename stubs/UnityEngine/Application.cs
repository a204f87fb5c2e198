// Stand-in for the Unity engine: Application (paths, platform, quit).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32,
    }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; } }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static string unityVersion => "2018.4.0f1";
        public static string version { get; set; } = "1.0.0";
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the URL; Unity hands it to the system to open in a browser or the app
        /// registered for it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            if (EngineHost.QuitRequested) return;
            EngineHost.QuitRequested = true;
            EngineHost.SendQuit();
            try { quitting?.Invoke(); } catch (Exception e) { EngineHost.Report(e); }
            EngineHost.DestroyAll();
            PlayerPrefs.Save();
        }
        /// <summary>
        /// The exit code is dropped in this stub; Unity passes it to the process as it exits.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        internal static void RaiseLog(string text, LogType type)
        {
            logMessageReceived?.Invoke(text, "", type);
            logMessageReceivedThreaded?.Invoke(text, "", type);
        }
    }
}
