/*
 * Base class for the services that report application identity: name, version, studio, platform,
 * store and user ID, plus a settable game time. Subclasses override the virtual getters and must
 * supply GetAppVersionShort. Analytics events read the name, platform and version from it, and
 * AnalyticsAPIService sets GameTime from the server after each login.
 */
using System;

using UnityEngine;

using Jalrivia.Shared.Base;

namespace Jalrivia.Shared.Services
{
    /// <summary>
    /// This service holds information about the application,
    /// name, studio, versions etc
    /// </summary>
    public abstract class ApplicationInfoService : BaseMonoBehaviour
    {
        #region FIELDS
        /// <summary>
        /// Starts as the local clock when the service is constructed; AnalyticsAPIService
        /// overwrites it with the server time after each successful login.
        /// </summary>
        protected DateTime CURRENT_GAME_TIME = DateTime.Now;

        protected string USER_ID = string.Empty;
        /// <summary>
        /// Default values returned by the virtual getters unless a subclass assigns or overrides
        /// them.
        /// </summary>
        protected string APP_NAME = "Common Game Framework";
        protected string GAME_ID = string.Empty;
        protected string APP_STUDIO_NAME = "Example Studios Inc";
        protected string APP_VERSION = string.Empty;
        protected string APP_PLATFORM = "Android";
        protected string APP_API_VERSION = "1";
        #endregion

        #region ACCESSORS
        public static ApplicationInfoService Instance
        {
            get
            {
                return ServiceLocator.Get<ApplicationInfoService>();
            }
        }
        #endregion

        public bool GetIsDebugBuild()
        {
            return IS_DEBUG_BUILD;
        }

        /// <summary>
        /// Returns the platform of running application windows,android,ios,other.
        /// This will be used for Analytics service and for push service
        /// <example>"android"</example>
        /// </summary>
        public string GetAppPlatform()
        {
            // Checks Application.platform on each call rather than reading APP_PLATFORM. For
            // example, an Android device gives "android", and any platform not listed gives
            // "unknown".
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                return "windows";
            if (Application.platform == RuntimePlatform.Android)
                return "android";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return "ios";
            if (Application.platform == RuntimePlatform.OSXPlayer)
                return "mac";
            if (Application.platform == RuntimePlatform.WindowsEditor)
                return "win_editor";
            if (Application.platform == RuntimePlatform.OSXEditor)
                return "mac_editor";
            return "unknown";
        }

        /// <summary>
        /// Maps the same platforms to store names: Android gives "googleplay", while both the iOS
        /// and macOS players give "itunes".
        /// </summary>
        public string GetStoreName()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
                return "windows";
            if (Application.platform == RuntimePlatform.Android)
                return "googleplay";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return "itunes";
            if (Application.platform == RuntimePlatform.OSXPlayer)
                return "itunes";
            if (Application.platform == RuntimePlatform.WindowsEditor)
                return "win_editor";
            if (Application.platform == RuntimePlatform.OSXEditor)
                return "mac_editor";
            return "unknown";
        }

        public string GetUserID()
        {
            // Lazily filled from SystemInfo.deviceUniqueIdentifier on the first call and cached
            // after that, unless a subclass has already set USER_ID.
            if (string.IsNullOrEmpty(USER_ID))
            {
                USER_ID = SystemInfo.deviceUniqueIdentifier;
            }
            return USER_ID;
        }

        /// <summary>
        /// Allow service to retrieve the currently running version of the API
        /// this is defined for the Analytics
        /// </summary>
        public virtual string GetAppAPIVersion()
        {
            return APP_API_VERSION;
        }

        public virtual bool RequireLogin()
        {
            return false;
        }

        public virtual string GetAppName()
        {
            return APP_NAME;
        }

        public virtual string GetGameID()
        {
            return GAME_ID;
        }

        public virtual string GetStudioName()
        {
            return APP_STUDIO_NAME;
        }

        public virtual string GetAppVersion()
        {
            return APP_VERSION;
        }

        /// <summary>
        /// Abstract, so every concrete subclass has to supply it.
        /// </summary>
        public abstract string GetAppVersionShort();

        /// <summary>
        /// The getter and setter work directly on CURRENT_GAME_TIME; subclasses may override either
        /// one.
        /// </summary>
        public virtual DateTime GameTime
        {
            get
            {
                return CURRENT_GAME_TIME;
            }
            set
            {
                CURRENT_GAME_TIME = value;
            }
        }

        protected bool FIRST_RUN = false;

        public virtual bool IsFirstRun()
        {
            return FIRST_RUN;
        }

        private bool IS_DEBUG_BUILD = false;

        public virtual string GetUserAgent()
        {
            return string.Empty;
        }
    }
}
