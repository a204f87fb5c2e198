/*
 * Models one analytics event in the JSON shape that AnalyticsService serializes into batches. The
 * default constructor fills the user, app, platform and OS fields from ServiceLocator services and
 * Unity's SystemInfo. AnalyticsService builds one such template at startup and copies it for each
 * event, then sets the name, parameters, priority and timestamp.
 */
using UnityEngine;

using Jalrivia.Shared;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// Event to send to back end.
    /// </summary>
    public class AnalyticsBaseEvent
    {
        public string user_id;
        public string game_id;
        public string platform_id;
        public string os_version;
        public long timestamp;
        public string game_version;
        public string event_name;
        public int session_count;
        /// <summary>
        /// Used for event parameter, in CSV string format with ';' as delimiter
        /// </summary>
        /// <example>adunit_id;119;appid;hello</example>
        public string parameters;
        public int priority;
        
        /// <summary>
        /// IPlayer, ApplicationInfoService and IAnalyticsInfo must be registered in ServiceLocator
        /// first. timestamp stays 0 until RefreshData runs.
        /// </summary>
        public AnalyticsBaseEvent()
        {
            user_id = ServiceLocator.Get<IPlayer>().UserId;
            game_id = ServiceLocator.Get<ApplicationInfoService>().GetAppName();
            platform_id = ServiceLocator.Get<ApplicationInfoService>().GetAppPlatform();
            os_version = SystemInfo.operatingSystem;
            game_version = ServiceLocator.Get<ApplicationInfoService>().GetAppVersion();
            session_count = ServiceLocator.Get<IAnalyticsInfo>().SessionCount;
            parameters = string.Empty;
            priority = (int)EventPriority.Priority5;
        }

        /// <summary>
        /// Copies every field except timestamp and event_name, which the caller sets afterwards.
        /// </summary>
        public AnalyticsBaseEvent(AnalyticsBaseEvent baseEvent)
        {
            user_id = baseEvent.user_id;
            game_id = baseEvent.game_id;
            platform_id = baseEvent.platform_id;
            os_version = baseEvent.os_version;
            game_version = baseEvent.game_version;
            session_count = baseEvent.session_count;
            parameters = baseEvent.parameters;
            priority = baseEvent.priority;
        }

        public void RefreshData()
        {
            // Seconds since the Unix epoch for the current UTC time, via DateTimeHelper.
            timestamp = DateTimeHelper.ConvertToUnixTime(System.DateTime.UtcNow);
        }

        /// <summary>
        /// Reads the Android advertising ID through JNI and returns "OPTED_OUT" when
        /// limit-ad-tracking is on. Any exception, such as running off Android, leaves the result
        /// as an empty string.
        /// </summary>
        string GetGoogleAdvertisingId()
        {
            string advertisingId = string.Empty;
            try
            {
                bool isTrackingEnabled = false;
                AndroidJavaClass client = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = client.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaClass adIdClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject adInfo = adIdClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                advertisingId = adInfo.Call<string>("getId").ToString();
                isTrackingEnabled = adInfo.Call<bool>("isLimitAdTrackingEnabled");

                if (isTrackingEnabled)
                {
                    advertisingId = "OPTED_OUT";
                }
            }
            catch (System.Exception)
            {

            }

            return advertisingId;
        }
    }
}
