/*
 * Supplies the client app's identity and configuration. This covers build and backend settings
 * read from a JSON text resource, version strings, content download URLs, a first-run flag and a
 * user agent describing the device. LoadFromResource fills the JSON-mapped fields, which
 * GetAppVersion, the URL builders and GetGameID then read, so it has to run first for those to
 * give non-default results. A small key/value map collects debug info, and the user agent is built
 * once and then cached.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using Jalrivia.Shared.Diagnostics;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.Base;
using System.Text;

namespace Jalrivia.GameSystem.Services
{
    /// <summary>
    /// Opt-in mode means Newtonsoft.Json fills only members marked with JsonProperty; the static
    /// version strings, the debug map and the cached user agent are never touched by it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ElbeToApplicationInfoService : ApplicationInfoService
    {
        public static string APP_VERSION_SHORT = "1.4";
        public static string PLATFORM_APP_VERSION_SHORT = "0.1";

        private static string AI_VERSION = "1.0";

        [JsonProperty("bundleId")]
        public string BundleId;
        [JsonProperty("playfabTitleId")]
        public string PlayfabTitleID;
        [JsonProperty("playfabCloudScriptVersion")]
        public int PlayfabCloudScriptVersion;
        [JsonProperty("playfabCatalogVersion")]
        [Obsolete("Will remove when we fully migrate to getPlayerInfo system")]
        public string PlayfabCatalogVersion;
        [JsonProperty("playfabStoreVersion")]
        [Obsolete("Will remove when we fully migrate to getPlayerInfo system")]
        public string PlayfabStoreVersion;
        [JsonProperty("playfabFeaturedStoreVersion")]
        public string PlayfabFeaturedStoreVersion;
        [JsonProperty("appsFlyerDevKey")]
        public string AppsFlyerDevKey;
        [JsonProperty("buildNumber")]
        public string BuildNumber;
        [JsonProperty("customBackendUrlPrefix")]
        public string CustomBackendUrlPrefix;
        [JsonProperty("andPushSenderId")]
        public string AndPushSenderId;
        [JsonProperty("hockeyAppId")]
        public string HockeyAppId;
        [JsonProperty("hockeyAppSecret")]
        public string HockeyAppSecret;
        [JsonProperty("appsFlyerAppId")]
        public string AppsFlyerAppId;
        [JsonProperty("appEnvironment")]
        public string AppEnvironment;
        [JsonProperty("metadataEnvironment")]
        public string MetadataEnvironment;
        [JsonProperty("metadataVersionOverride")]
        public string MetadataVersionOverride;
        [JsonProperty("assetBundleEnvironment")]
        public string AssetBundleEnvironment;
        [JsonProperty("assetBundleVersionOverride")]
        public string AssetBundleVersionOverride;
        /// <summary>
        /// The JSON key differs from the field name; ContentBucket supplies the host part of both
        /// content URLs.
        /// </summary>
        [JsonProperty("awsS3Bucket")]
        public string ContentBucket;
        [JsonProperty("supportEmailAddress")]
        public string SupportEmailAddress;
        [JsonProperty("analyticsUrl")]
        public string AnalyticsUrl;

        public ElbeToApplicationInfoService() { }

        public static ElbeToApplicationInfoService Instance
        {
            get { return ServiceLocator.Get<ElbeToApplicationInfoService>(); }
        }
        /// <summary>
        /// Cache for GetUserAgent, set on the first request and reused afterwards.
        /// </summary>
        private string UserAgent { get; set; }


        Dictionary<string, string> applicationDebugInfo = new Dictionary<string, string>();

        private string outPath = "Assets/Outgame/GameSystem/Resources";
        /// <summary>
        /// Get the version of the client AI
        /// </summary>
        /// <returns></returns>
        public string GetAIVersion()
        {
            return AI_VERSION;
        }


        /// <summary>
        /// Gets the client URL used to download AssetBundles.
        /// </summary>
        public string GetClientAssetBundleUrl()
        {
            string url = ContentBucket;
            string env = AppEnvironment;
            string platform = "android";
            string version = AssetBundleVersionOverride;

            // The check does not return, so with an empty or null version the URL is still built
            // and ends in a bare slash.
            if (string.IsNullOrEmpty(version))
            {
                D.Error("GetClientAssetBundleUrl() expects AssetBundleVersionOverride to be set");
            }

            url = string.Format("https://{0}/{1}/bundles/{2}/{3}", url, env, platform, version);
            return url;
        }

        public string GetClientMetadataUrl()
        {
            string url = ContentBucket;
            string env = AppEnvironment;
            string version = MetadataVersionOverride;

            if (string.IsNullOrEmpty(version))
            {
                D.Error("GetClientAssetBundleUrl() expects MetadataVersionOverride to be set");
            }

            url = string.Format("https://{0}/{1}/metadata/{2}", url, env, version);

            return url;
        }

        /// <summary>
        /// Register debug info to be shown in the debug menu.
        /// </summary>
        /// <param name="key">Name of the setting</param>
        /// <param name="value">Value of the setting</param>
        public void RegisterDebugInfo(string key, string value)
        {
            // Adds a new key or overwrites an existing one, so the last value registered for a key
            // is kept; a null key makes the dictionary throw.
            if (!applicationDebugInfo.ContainsKey(key))
            {
                applicationDebugInfo.Add(key, value);
            }
            else
            {
                applicationDebugInfo[key] = value;
            }
        }

        /// <summary>
        /// Get a set of Application debug info.
        /// </summary>
        public Dictionary<string, string> GetApplicationDebugInfo()
        {
            // Returns the live map, not a copy, so callers see later registrations and can change
            // it.
            return applicationDebugInfo;
        }

        public override bool RequireLogin()
        {
            return false;
        }

        public override string GetAppAPIVersion()
        {
            return APP_API_VERSION;
        }

        public override string GetGameID()
        {
            // Copies PlayfabTitleID into the inherited GAME_ID on first use; if the title id is
            // still empty then, the copy is tried again on later calls.
            if (string.IsNullOrEmpty(GAME_ID))
            {
                GAME_ID = PlayfabTitleID;
            }

            return GAME_ID;
        }

        public override string GetAppName()
        {
            return "ElbeTo";
        }

        public override string GetAppVersion()
        {
            // Example: short version 1.4, environments "prod", "prod", "prod" and build "77" give
            // 1.4_prod_prod_prod_77; unset fields leave empty segments between underscores.
            return string.Format("{0}_{1}_{2}_{3}_{4}", GetAppVersionShort(), AppEnvironment, MetadataEnvironment, AssetBundleEnvironment, BuildNumber);
        }

        public override string GetAppVersionShort()
        {
            return APP_VERSION_SHORT;
        }

        /// <summary>
        /// Detect and tell if it is the first time that client app has run.
        /// </summary>
        /// <returns>True if it is the first run, False if not.</returns>
        public override bool IsFirstRun()
        {
            // PlayerPrefs.GetInt returns 0 when the key is absent. So the first call on a device
            // stores 1, saves at once and reports true, and later calls report false unless the
            // key is deleted or set back to 0.
            int firstRun = PlayerPrefs.GetInt("FirstRun");
            if (firstRun == 0)
            {
                PlayerPrefs.SetInt("FirstRun", 1);
                PlayerPrefs.Save();
                return true;
            }

            return false;
        }

        public string FileName
        {
            get
            {
                // Uses the runtime type name, so a subclass would load a resource named after
                // itself.
                return GetType().Name;
            }
        }

        public string FileNameExt
        {
            get
            {
                return FileName + ".json";
            }
        }

        public bool LoadFromResource()
        {
            var result = false;
            // Resources.Load takes a path without an extension, which matches FileName rather than
            // FileNameExt.
            var file = Resources.Load<TextAsset>(FileName);
            if (file != null)
            {
                result = true;
                // PopulateObject writes into this existing instance and overwrites only the
                // JsonProperty fields present in the text.
                JsonConvert.PopulateObject(file.text, this);
            }

            // Runs whether or not the file was found, so AppVersion is registered even when built
            // from unset fields.
            RegisterDebugInfo("AppVersion", GetAppVersion());

            return result;
        }

        /// <summary>
        /// Saving to the file system is not supported; always returns an empty string.
        /// </summary>
        /// <param name="resourcesPath"></param>
        /// <returns></returns>
        public string SaveAsResource(string resourcesPath = null)
        {
            return string.Empty;
        }

        public override String GetUserAgent()
        {
            // Built once, so values read at that moment, including the current language code, stay
            // fixed in the cached string.
            if (string.IsNullOrEmpty(UserAgent))
            {
                UserAgent = BuildUserAgent();
            }
            return UserAgent;
        }

        public string BuildUserAgent()
        {
            var sb = new StringBuilder();
            sb.Append("client.example");
            sb.Append(" (");
            sb.Append(SystemInfo.operatingSystem + "; ");
            sb.Append(Application.unityVersion + "; ");
            sb.Append(SystemInfo.deviceName + "; ");
            sb.Append(SystemInfo.deviceType + "; ");
            sb.Append(SystemInfo.deviceModel + "; ");
            // Needs a LocalizationService registered with ServiceLocator when the agent is first
            // built.
            sb.Append(ServiceLocator.Get<LocalizationService>().Get2LetterISOCodeFromCurrentLanguage() + "; ");
            if (Application.genuineCheckAvailable)
            {
                sb.Append(Application.genuine + "; ");
            }
            else
            {
                sb.Append("false; ");
            }
            sb.Append(") ");
            // Layout: a fixed product token, a parenthesised device block, the app name and full
            // version, a graphics and CPU block, then trailing capability flags separated by
            // semicolons.
            sb.Append(GetAppName() + "/" + GetAppVersion());
            sb.Append(" (");
            sb.Append("G:");
            sb.Append(SystemInfo.graphicsDeviceVendor);
            sb.Append("/" + SystemInfo.graphicsDeviceID);
            sb.Append("/" + SystemInfo.graphicsDeviceName);
            sb.Append("/" + SystemInfo.graphicsDeviceVersion);

            sb.Append(" S:");
            sb.Append(SystemInfo.processorType);
            sb.Append("/" + SystemInfo.systemMemorySize);

            sb.Append(") ");

            sb.Append("SH:" + SystemInfo.graphicsShaderLevel);
            sb.Append("; MS:" + SystemInfo.graphicsMemorySize);
            sb.Append("; TS: " + SystemInfo.maxTextureSize);
            sb.Append("; 3D: " + SystemInfo.supports3DTextures);
            sb.Append("; IE: " + SystemInfo.supportsImageEffects);
            sb.Append("; SH: " + SystemInfo.supportsShadows);

            return sb.ToString();
        }
    }
}
