// Stand-in for the Unity engine: Screen, SystemInfo and device orientation (a fixed virtual display).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Reports a fixed 1280 by 720 display and constant hardware values; the device identifier is a
    /// new random GUID for each persistent data path, kept only while the process runs.
    /// </summary>
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() => SetResolution(1280, 720, true);
    }

    public static partial class SystemInfo
    {
        // A device is its persistent data folder: each has an identifier of its own.
        static readonly System.Collections.Generic.Dictionary<string, string> s_deviceIds = new System.Collections.Generic.Dictionary<string, string>();
        public static string deviceUniqueIdentifier => s_deviceIds.TryGetValue(Application.persistentDataPath ?? "", out var id) ? id : s_deviceIds[Application.persistentDataPath ?? ""] = Guid.NewGuid().ToString("N");
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "Linux PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "x86_64";
        public static int systemMemorySize => 8192;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "None";
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 8192;
        public static bool supportsShadows => true;
        public static bool supportsImageEffects => true;
        public static bool supports3DTextures => true;
        public static bool supportsRawShadowDepthSampling => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}
