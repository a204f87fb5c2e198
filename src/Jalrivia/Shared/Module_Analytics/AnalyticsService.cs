/*
 * Queues analytics events in memory and sends them to the server in batches through
 * AnalyticsAPIService. InitAnalytics reloads events saved in eventCache.json, subscribes to the
 * Ready broadcast and starts the API login. Configure, triggered by Ready, starts a loop that
 * sends one batch per period while the API is LoggedIn. A failed send keeps the events, lengthens
 * the period and, for some error codes, forces a new login. The queue is capped with
 * priority-based expiry and is written back to disk on pause, disable or quit.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Enumerations;

namespace Jalrivia.Shared.Module_Analytics
{
    public abstract class AnalyticsService : BaseMonoBehaviour, IAnalyticsService
    {
        #region FIELDS
        /// <summary>
        /// The current wait between batch sends; failures raise it, and a success restores
        /// originDispatchFrequency, which holds the server's batch_frequency.
        /// </summary>
        private float dispatchFrequency = 10; // seconds
        private float originDispatchFrequency = 10; // seconds
        private bool initialized = false;
        private int totalEventCountForSession = 0;
        /// <summary>
        /// Incremented on each failed batch and fed to AnalyticsHelpers.DoEBA for the next wait.
        /// </summary>
        private int retryCount = 0;
        /// <summary>
        /// A queue of 25 is sent as batches of 10, 10 and 5 on three successive ticks.
        /// </summary>
        private int MAX_EVENT_PER_BATCH = 10; // The number of events sent in one batch
        private int MAX_EVENT_CACHE_SIZE = 100;

        private string analyticsCachePath;
        private string cacheFullPath;
        private bool writingCache;

        /// <summary>
        /// Once set, LogEvent drops every new event; only a successful send or a production
        /// BadRequest clears it.
        /// </summary>
        private bool eventCacheFull;

        protected int eventCount;
        /// <summary>
        /// Pending events, oldest first; index 0 is both the first to be sent and the first checked
        /// for expiry.
        /// </summary>
        protected List<AnalyticsBaseEvent> eventList = new List<AnalyticsBaseEvent>(100);

        public AnalyticsBaseEvent LastEvent;

        /// <summary>
        /// The template copied for every recorded event, so RecordEvent depends on InitAnalytics
        /// having run.
        /// </summary>
        private AnalyticsBaseEvent initializedBaseEvent;
        private string baseUrl;
        private bool isDevelopment;
        #endregion

        protected AnalyticsService()
        {

        }

        public static AnalyticsService Instance
        {
            get
            {
                return ServiceLocator.Get<AnalyticsService>();
            }
        }

        /// <summary>
        /// Runs once; later calls return early. cacheFullPath is set before LoadCachedEvents reads
        /// it, and the Ready listener is added before the API service starts logging in.
        /// </summary>
        public void InitAnalytics(string baseUrl, bool isDevelopment)
        {
            Log("[CLYDE] : Initializing");

            if (initialized)
                return;

            Messenger.AddListener<AnalyticsServiceConfig>("AnalyticsAPIService:Ready", Configure);

            analyticsCachePath = Application.persistentDataPath;
            cacheFullPath = analyticsCachePath + "/eventCache.json";
            LoadCachedEvents();

            this.baseUrl = baseUrl;
            this.isDevelopment = isDevelopment;

            AnalyticsAPIService.Instance.Initialize(false, this.baseUrl, Log);

            // Built after the API service is started; the services it reads must already be
            // registered.
            initializedBaseEvent = new AnalyticsBaseEvent();

            initialized = true;
        }

        #region PUBLIC API
        public void RecordEvent(string eventName, string eventData)
        {
            RecordEvent(eventName, eventData, EventPriority.Priority5);
        }

        /// <summary>
        /// Copies the template, stamps the current UTC time and sets the name, parameters and
        /// priority before queueing the event through LogEvent.
        /// </summary>
        public void RecordEvent(string eventName, string eventData, EventPriority eventPriority)
        {
            Log("[CLYDE] : Sending " + eventName);
            AnalyticsBaseEvent eventToRecord = new AnalyticsBaseEvent(initializedBaseEvent);

            eventToRecord.RefreshData();

            eventCount++;
            totalEventCountForSession++;
            eventToRecord.event_name = eventName;
            eventToRecord.parameters = eventData;
            eventToRecord.priority = (int)eventPriority;
            LastEvent = eventToRecord;
            LogEvent(eventToRecord);
        }

        /// <summary>
        /// Once the cache is flagged full, every new event is dropped until a batch is sent
        /// successfully or the queue is cleared.
        /// </summary>
        public void LogEvent(AnalyticsBaseEvent thisEvent)
        {
            if (eventCacheFull)
            {
                return;
            }

            // events left are more than half of MAX_EVENT_CACHE_SIZE, expire lower priority events based on the new event priority, 
            if (eventList.Count > MAX_EVENT_CACHE_SIZE / 2)
            {
                // Runs once more than 50 events are queued and removes the earliest event whose
                // numeric priority is below the new event's. For example, with 60 queued, a
                // Priority5 event removes the first queued event with a lower value before it is
                // added.
                ExpireLowerPriorityEvent((EventPriority)thisEvent.priority);
            }

            // events left are more than MAX_EVENT_CACHE_SIZE, expire lower priority events
            if (eventList.Count >= MAX_EVENT_CACHE_SIZE)
            {
                // At 100 or more, the earliest event below Priority9's value is removed; if none
                // qualifies, the list stays full and the branch below sets the flag.
                ExpireLowerPriorityEvent(EventPriority.Priority9);
            }

            if (eventList.Count < MAX_EVENT_CACHE_SIZE)
            {
                eventList.Add(thisEvent);
            }
            else
            {
                Log("[CLYDE] : Local event cache full, ignoring future events");
                // The incoming event is dropped as well.
                eventCacheFull = true;
            }
        }

        public void Dispatch()
        {
            DispatchHitsInternal();
        }
        #endregion

        /// <summary>
        /// Runs on every Ready broadcast, so each successful login sets the period again and starts
        /// another DispatchHitsUpdate loop.
        /// </summary>
        private void Configure(AnalyticsServiceConfig newConfig)
        {
            Log("[CLYDE] : Configuring batch Frequency: " + newConfig.batch_frequency);
            SetLocalDispatchPeriod(newConfig.batch_frequency);
            StartCoroutine(DispatchHitsUpdate());
        }


        private void SetLocalDispatchPeriod(int seconds)
        {
            originDispatchFrequency = seconds;
            dispatchFrequency = originDispatchFrequency;
        }

        IEnumerator DispatchHitsUpdate()
        {
            // Sends immediately, then waits dispatchFrequency, which failures may lengthen. The
            // loop exits once State leaves LoggedIn, and the next Ready broadcast restarts it.
            while (AnalyticsAPIService.Instance.State == AnalyticsState.LoggedIn)
            {
                DispatchHits();
                yield return new WaitForSeconds(dispatchFrequency);
            }
        }

        void DispatchHits()
        {
            // With a period of 0 or less nothing is sent here, though Dispatch can still send on
            // demand.
            if (AnalyticsAPIService.Instance.State == AnalyticsState.LoggedIn && dispatchFrequency > 0)
            {
                DispatchHitsInternal();
            }
        }

        protected void CacheLocalHits()
        {
            if (eventList.Count > 0)
            {
                CacheLocalInternal();
            }
        }

        /// <summary>
        /// Serializes the whole queue, deletes any existing file and then writes the new one;
        /// errors are logged and swallowed. If the write fails after the delete, no cache file
        /// remains.
        /// </summary>
        protected void CacheLocalInternal()
        {
            if (writingCache)
            {
                return;
            }

            writingCache = true;
            Log("[CLYDE] : CacheLocalInternal() - write analytics cache of " + eventList.Count + " events");

            string eventStream = JsonConvert.SerializeObject(eventList);

            if (File.Exists(cacheFullPath))
            {
                try
                {
                    File.Delete(cacheFullPath);
                }
                catch (Exception clearCacheException)
                {
                    Log("Error Deleting cache file: " + clearCacheException.Message);
                }
            }

            try
            {
                File.WriteAllText(cacheFullPath, eventStream);
            }
            catch (Exception writeCacheException)
            {
                Log("Error writing cache file: " + writeCacheException.Message);
            }

            writingCache = false;
        }

        /// <summary>
        /// Serializes up to MAX_EVENT_PER_BATCH events from the front of the queue. If
        /// SendAnalyticsBatch returns early (no session, or a send already running), neither
        /// callback fires, so the queue and period stay unchanged.
        /// </summary>
        private void DispatchHitsInternal()
        {
            List<AnalyticsBaseEvent> eventListToSend;

            if (eventList.Count < 1)
                return;

            int listCount = eventList.Count;
            string eventStream = string.Empty;

            // split events into multiple batches if eventList is too large
            if (listCount > MAX_EVENT_PER_BATCH)
            {
                // GetRange copies the first 10 references, so events queued during the request are
                // not part of this batch.
                eventListToSend = eventList.GetRange(0, MAX_EVENT_PER_BATCH);
                listCount = eventListToSend.Count;
                Log("[CLYDE] Service Dispatch: sending sub-batch of " + listCount + " events to send...");
            }
            else
            {
                Log("[CLYDE] Service Dispatch: " + listCount + " events to send...");
                eventListToSend = new List<AnalyticsBaseEvent>(eventList);
            }

            eventStream = JsonConvert.SerializeObject(eventListToSend);

            // On success, the sent events are removed with Except. This compares by reference, so
            // events added while the request ran stay queued. It also restores the period and
            // clears the full flag.
            AnalyticsAPIService.Instance.SendAnalyticsBatch(eventStream, (successResponse) =>
            {
                // on success, remove the batch of events we just sent from the queue
                eventList = eventList.Except(eventListToSend).ToList();
                Log("[CLYDE]::DispatchHits() Success Sending Batch, now have " + eventList.Count + " events in queue");
                dispatchFrequency = originDispatchFrequency;
                eventCacheFull = false;
            },
            (errorResponse) =>
            {
                // on failure, do NOT remove the list of events, and
                // implement back-off policy to wait before attempting to send again

                // parse the error code and message and print it out to the console
                string unparsedServerResponse = null;
                string errorCodeText = null;
                ServerErrorCode parsedServerResponse = ServerErrorCode.InternalServerError;

                // valid response
                try
                {
                    // Skips the first 53 characters of the error text and parses the next three as
                    // a ServerErrorCode. If any step throws, the code stays InternalServerError,
                    // which only backs off.
                    unparsedServerResponse = errorResponse.Substring(53);
                    errorCodeText = unparsedServerResponse.Substring(0, 3);
                    parsedServerResponse = (ServerErrorCode)Enum.Parse(typeof(ServerErrorCode), errorCodeText);

                }
                catch (Exception)
                {
                    Log("[CLYDE] Invalid response: " + errorResponse);
                }

                retryCount++;
                // The new wait applies to the next loop iteration, because DispatchHitsUpdate
                // reads dispatchFrequency after each send.
                dispatchFrequency = AnalyticsHelpers.DoEBA(retryCount);

                Log("[CLYDE]::DispatchHits() - Error " + errorCodeText + " sending events: " + errorResponse + " queueing for retry, attempt : " + retryCount + " in " + dispatchFrequency + " seconds...");

                // basic error handling
                switch (parsedServerResponse)
                {
                    // These keep the events and just wait for the longer period.
                    case ServerErrorCode.InternalServerError:
                    case ServerErrorCode.BadGateway:
                    case ServerErrorCode.GatewayTimeout:
                        // try again with exponential back off
                        break;
                    case ServerErrorCode.UnprocessableEntity:
                        // token has expired, do a new login for a new token
                        AnalyticsAPIService.Instance.Initialize(true, baseUrl, Log);
                        break;
                    case ServerErrorCode.BadRequest:
                        // bad request - check structure of request, remove the events so that it won't get stuck
                        if (!isDevelopment)
                        {
                            // Outside development this drops the whole queue, not just the failed
                            // batch, so a bad event cannot block sending forever.
                            eventList.Clear();
                            eventCacheFull = false;
                        }
                        else
                        {
                            Log("Error sending events - check event structure: \n" + eventStream);
                        }
                        break;
                    default:
                        // default - log in again
                        AnalyticsAPIService.Instance.Initialize(true, baseUrl, Log);
                        break;
                }
            });
        }

        /// <summary>
        /// Loaded events are appended directly, without LogEvent's cap checks. The file is deleted
        /// only after a successful parse; if parsing fails, the file stays and the error is logged.
        /// A failure in ReadAllText is not caught here.
        /// </summary>
        private void LoadCachedEvents()
        {
            if (File.Exists(cacheFullPath))
            {
                string eventStream = File.ReadAllText(cacheFullPath);

                try
                {
                    List<AnalyticsBaseEvent> deserialized = JsonConvert.DeserializeObject<List<AnalyticsBaseEvent>>(eventStream);
                    eventList.AddRange(deserialized);
                    File.Delete(cacheFullPath);
                }
                catch (Exception e)
                {
                    Log("Error loading cached events from file: " + e.Message);
                }
            }
        }

        void Log(string s)
        {
        }

        /// <summary>
        /// Removes at most one event, the earliest whose numeric priority is below thisPriority; if
        /// none qualifies, nothing changes.
        /// </summary>
        void ExpireLowerPriorityEvent(EventPriority thisPriority)
        {
            int index = eventList.FindIndex((AnalyticsBaseEvent item) =>
            {
                return item.priority < (int)thisPriority;
            });

            if (index != -1)
            {
                eventList.RemoveAt(index);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Saves the queue whenever the component is disabled, after the base class handling.
            CacheLocalHits();
        }

        private void OnApplicationQuit()
        {
            CacheLocalHits();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                // Only the move into pause saves the queue; resuming does not reload it, since
                // loading happens only in InitAnalytics.
                CacheLocalHits();
            }
        }
    }
}
