/*
 * Player metadata loaded from the server-side "getPlayerInfo" remote function and exposed through
 * the IMetadata, ISegments and IAnalyticsInfo members. InitializeForPlayer sends the environment
 * and version given to the constructor, deserializes the returned JSON into a
 * MetadataInitializationInfo and stores it. Every getter reads that stored object. Until a call
 * succeeds, each getter but FacebookId logs a warning and falls back to an empty string, -1 or
 * null, while FacebookId quietly returns "-".
 */
using JsonFx.Json;
using System;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Newtonsoft.Json;
using UnityEngine;

namespace Jalrivia.Shared.GameAPIService
{
    /// <summary>
    /// Segment membership from the player info reply: the segments entered, those exited and the
    /// current set, each an array of id and name pairs.
    /// </summary>
    public class SegmentChangeInfo
    {
        [JsonProperty("entered")]
        public SegmentInfo[] Entered {get; set;}
        [JsonProperty("exited")]
        public SegmentInfo[] Exited {get; set;}
        [JsonProperty("current")]
        public SegmentInfo[] Current {get; set;}
    }

    public class SegmentInfo
    {
        [JsonProperty("id")]
        public string Id {get; set;}
        [JsonProperty("name")]
        public string Name {get; set;}
    }

	/// <summary>
	/// Shape of the getPlayerInfo reply. Each JsonProperty maps a camelCase JSON key onto its
	/// property, and Json.NET also fills the properties with private setters because they carry the
	/// attribute.
	/// </summary>
	public class MetadataInitializationInfo
	{
        public class ExternalId
        {
            [JsonProperty("customId")]
            public string CustomId { get; set; }
            [JsonProperty("fbId")]
            public string FacebookId { get; set; }
        }

        [JsonProperty("testName")]
        public string TestName { get; set; }
        [JsonProperty("testGroup")]
        public string TestGroup { get; set; }
        [JsonProperty("metadataBase")]
        public string MetadataBase { get; set; }
        [JsonProperty("metadataFile")]
        public string MetadataFile { get; set; }
        [JsonProperty("metadataIndex")]
        public string MetadataIndex { get; set; }
        [JsonProperty("serverEnvName")]
        public string ServerEnvName { get; set; }

        /// <summary>
        /// Null when the reply has no externalIds object, which FacebookId checks for.
        /// </summary>
        [JsonProperty("externalIds")]
        public ExternalId ExternalIds { get; set; }

        [JsonProperty("sessionCount")]
        public int SessionCount { get; set; }
        [JsonProperty("totalCardsUnlocked")]
        public int TotalCardsUnlocked { get; set; }

        [JsonProperty("assetBaseUrl")]
        public string AssetBaseUrl { get; private set; }
        [JsonProperty("segmentInfo")]
        public SegmentChangeInfo Segments {get; set;}

        [JsonProperty("catalogVersion")]
        public string CatalogVersion { get; private set; }
        [JsonProperty("storeVersion")]
        public string StoreVersion { get; private set; }
	}

    public class PlayfabMetadata : IMetadata, ISegments, IAnalyticsInfo
    {
        private string environment;
        private string version;
        private Jalrivia.Shared.GameAPIService.RemoteCodeAPI.IRemoteCode executor;

        /// <summary>
        /// Null until InitializeForPlayer succeeds; each success replaces it whole.
        /// </summary>
        private MetadataInitializationInfo _playerInfo;

        /// <summary>
        /// Stores the values sent with every getPlayerInfo call and the executor that runs it.
        /// Nothing is fetched until InitializeForPlayer is called.
        /// </summary>
        public PlayfabMetadata (string environment, string version, Jalrivia.Shared.GameAPIService.RemoteCodeAPI.IRemoteCode cloudScriptExecutor)
        {
            this.environment = environment;
            this.version = version;
            this.executor = cloudScriptExecutor;
        }

        public string MetadataBaseURL
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.MetadataBase;
                
                Debug.LogWarning("Requesting MetadataBaseURL when backend is not initialized!");
                return string.Empty;
            }
        }

        public string AssetBaseURL
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.AssetBaseUrl;

                Debug.LogWarning("Requesting AssetBaseURL when backend is not initialized!");
                return string.Empty;
            }
        }

        public string ServerEnvName
        {
            get 
            {
                if (_playerInfo != null)
                    return _playerInfo.ServerEnvName;

                Debug.LogWarning("Requesting ServerEnvName when backend is not initialized!");
                return string.Empty;
            }
        }

        public string MetadataIndexEndpoint
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.MetadataFile;

                Debug.LogWarning("Requesting MetadataIndexEndpoint when backend is not initialized!");
                return string.Empty;
            }
        }

        public string CatalogVersion
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.CatalogVersion;

                Debug.LogWarning("Requesting CatalogVersion when backend is not initialized!");
                return string.Empty;
            }
        }

        public string StoreVersion
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.StoreVersion;

                Debug.LogWarning("Requesting StoreVersion when backend is not initialized!");
                return string.Empty;
            }
        }

        public string TestName
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.TestName;
                
                Debug.LogWarning("Requesting TestName when backend is not initialized!");
                return string.Empty;
            }
        }

        public string TestGroup
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.TestGroup;
                
                Debug.LogWarning("Requesting TestGroup when backend is not initialized!");
                return string.Empty;
            }
        }

        public int SessionCount
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.SessionCount;

                Debug.LogWarning("Requesting SessionCount when backend is not initialized!");
                // -1 marks "not loaded", setting it apart from a real count of zero.
                return -1;
            }
        }

        public int TotalCardsUnlocked
        {
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.TotalCardsUnlocked;
                
                Debug.LogWarning("Requesting TotalCardsUnlocked when backend is not initialized!");
                return -1;
            }
        }

        public string FacebookId
        {
            get
            {
                if (_playerInfo != null && _playerInfo.ExternalIds != null)
                    return _playerInfo.ExternalIds.FacebookId;
                // No warning here: missing player info and missing external ids both give "-".
                return "-";
            }  
        }

        // Segments Stuff
        public SegmentChangeInfo Segments
        {
            // Returns null before initialization, not an empty SegmentChangeInfo, so callers must
            // check it before reading Entered, Exited or Current. Those arrays can themselves be
            // null if the reply omits them.
            get
            {
                if (_playerInfo != null)
                    return _playerInfo.Segments;
                
                Debug.LogWarning("Requesting Segments when backend is not initialized!");
                return null;
            }
        }

        /// <summary>
        /// OnFail and OnRetry go straight to the executor unchanged. Only success is handled here,
        /// by storing the reply and then calling OnSuccess.
        /// </summary>
        public virtual void InitializeForPlayer(System.Action OnSuccess, System.Action<GameApiError> OnFail, System.Func<GameApiError, System.Action, bool> OnRetry)
        {
            // Parameters of the remote call; platform is sent as the fixed string "android".
            object param = new
            {
                environment = this.environment,
                version = this.version,
                platform = "android"
            };

            PlayfabCloudScript.ExecuteParams requestParams = new PlayfabCloudScript.ExecuteParams("getPlayerInfo", param);
            executor.Execute(requestParams, //Server side function name
                result => //Success lambda function
                {
                    // The result is turned back into text and parsed as JSON. _playerInfo is only
                    // set, and OnSuccess only called, if this parse finishes without throwing.
                    _playerInfo = JsonConvert.DeserializeObject<MetadataInitializationInfo>(result.ToString());

                    OnSuccess();
                },
                OnFail,
                OnRetry);
        }
    }
}
