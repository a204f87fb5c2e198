// Stand-in for the backend service's client SDK: settings, errors and the push-messaging plug-ins.
using System;

namespace PlayFab
{
    public static partial class PlayFabSettings
    {
        public static string TitleId;
    }

    public enum PlayFabErrorCode
    {
        Unknown = 1,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InsufficientFunds = 1059,
        ItemNotFound = 1047,
        StoreNotFound = 1071,
        NotAuthenticated = 1074,
        WrongVirtualCurrency = 1076,
        WrongPrice = 1077,
        NoRemainingUses = 1079,
        InvalidReceipt = 1080,
        NameNotAvailable = 1058,
        FacebookAPIError = 1143,
        AccountNotLinked = 1014,
        ContainerNotOwned = 1190,
        KeyNotOwned = 1191,
    }

    public partial class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    /// <summary>The device's cloud-messaging plug-in: this machine has no push service.</summary>
    public static partial class PlayFabGoogleCloudMessaging
    {
        public static event Action<string, string> _RegistrationCallback;
        public static event Action<bool> _RegistrationReadyCallback;

        internal static void RaiseReady(bool status) { if (_RegistrationReadyCallback != null) _RegistrationReadyCallback(status); }

        public static void GetToken()
        {
            if (_RegistrationCallback != null) _RegistrationCallback(null, "No push messaging service on this device");
        }
    }

    public static partial class PlayFabAndroidPlugin
    {
        /// <summary>Reports the messaging service unavailable, as on a device without it.</summary>
        public static void Init(string senderId) { PlayFabGoogleCloudMessaging.RaiseReady(false); }

        /// <summary>No notification area to route to here.</summary>
        public static void UpdateRouting(bool routeToNotificationArea) { }
    }
}
