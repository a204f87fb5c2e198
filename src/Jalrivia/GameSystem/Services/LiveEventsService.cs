/*
 * Fetches live events and featured store entries from the backend through remote code calls, joins
 * each entry with its local metadata from GameDataStore by metadata id, and publishes the results
 * in observable lists. Initialize must run first, since it creates the lists and gets the remote
 * code and attack services. A live event sync can run at once or after a short real-time delay,
 * guarded by FetchingLiveEvents, and it also restores the player's event in progress as
 * ActiveEvent. LockTeam, UpdateFromResults and ClearAttackers track a run through AttackService in
 * LiveEvent mode, moving ActiveFightIndex and IsComplete on the active event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.Services
{
	public class LiveEventsService : BaseMonoBehaviour
    {
		/// <summary>
		/// Seconds DelayedSync waits before fetching, counted in real time and so not affected by
		/// Time.timeScale.
		/// </summary>
		private const int LiveEventFetchDelay = 5;

        /// <summary>
        /// Shape of the getLiveEvents result. ActiveLiveEvent may be null, and SyncLiveEvents then
        /// leaves ActiveEvent as it was.
        /// </summary>
        public class LiveEventsResponse
        {
            [JsonProperty("activeLiveEvent")]
            public BackendLiveEventInfo ActiveLiveEvent { get; set; }

            [JsonProperty("liveEvents")]
            public List<BackendLiveEvent> LiveEvents { get; set; }
        }

        public class FeaturedItemsResponse
        {
            [JsonProperty("activeFeaturedStores")]
            public List<BackendLiveEvent> ActiveFeaturedStores { get; set; }
        }

        /// <summary>
        /// One backend schedule entry, used for featured stores as well. MetadataId is the join key
        /// to local metadata, and Start and End stay strings here.
        /// </summary>
        public class BackendLiveEvent
        {
            [JsonProperty("liveEventId")]
			public string LiveEventId { get; set; }

            [JsonProperty("metadataId")]
            public int MetadataId { get; set; }

            [JsonProperty("start")]
            public string Start { get; set; }

            [JsonProperty("end")]
            public string End { get; set; }
		}
        
        /// <summary>
        /// The length of Results becomes the active event's ActiveFightIndex when a sync restores
        /// the run.
        /// </summary>
        public class BackendLiveEventInfo
        {
            [JsonProperty("liveEventId")]
            public string LiveEventId { get; set; }

            [JsonProperty("numberPlays")]
            public int NumberPlays { get; set; }

            [JsonProperty("results")]
            public int[] Results { get; set; }
		}

        /// <summary>
        /// True from the moment a delayed or direct sync starts until its result or error is
        /// handled. DelayedSyncLiveEvents checks it so coroutines do not stack up.
        /// </summary>
        public Jalrivia.Shared.Utilities.ObservableValue<bool> FetchingLiveEvents = new Jalrivia.Shared.Utilities.ObservableValue<bool>(false);
		private IRemoteCode remoteCodeService;
        private AttackService attackService;
        
		public ObservableList<LiveEventInfo> LiveEvents { get; private set; }
        /// <summary>
        /// Builds a new filtered list on each access, keeping only events that are not Expired.
        /// </summary>
        public List<LiveEventInfo> ActiveAndUpcoming { get { return LiveEvents.Where(l => !l.Expired).ToList(); } }
        public LiveEventInfo ActiveEvent { get; private set; }

		public ObservableList<StoreFeatureItemInfo> FeaturedStoreItems { get; private set; }

		/// <summary>
		/// Looked up from ServiceLocator on every access; no copy is cached.
		/// </summary>
		public static LiveEventsService Instance
		{
			get
			{
				return ServiceLocator.Get<LiveEventsService>();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// Must run before any sync or team call, because the lists and services are null until
		/// then.
		/// </summary>
		public void Initialize()
		{
            remoteCodeService = ServiceLocator.Get<IRemoteCode>();
            attackService = AttackService.Instance;
            
            LiveEvents = new ObservableList<LiveEventInfo>();
			FeaturedStoreItems = new ObservableList<StoreFeatureItemInfo>();
        }

		/// <summary>
		/// DelayedSync sets the flag as soon as it starts, so any further call during the
		/// five-second wait is ignored. A direct call to SyncLiveEvents does not check the flag.
		/// </summary>
		public void DelayedSyncLiveEvents()
		{
			if (!FetchingLiveEvents.Value)
			{
				StartCoroutine(DelayedSync());
			}
		}

		private IEnumerator DelayedSync()
		{
			FetchingLiveEvents.Value = true;
			yield return new WaitForSecondsRealtime(LiveEventFetchDelay);

			D.Log("Fetching Live Events");
			SyncLiveEvents();
		}

		/// <summary>
		/// Replaces LiveEvents with the merged list and then restores ActiveEvent. The flag is
		/// cleared on both success and error, so a later delayed sync can run.
		/// </summary>
		public void SyncLiveEvents()
		{
			FetchingLiveEvents.Value = true;
			GetLiveEvents(
				(mergedLiveEvents, backendActiveLiveEvent) =>
				{
					LiveEvents.StopUpdate();
					LiveEvents.Clear();
                    for(int i = 0; i < mergedLiveEvents.Count; ++i)
                    {
                        // Events that have not started yet are listed too; their nodes stay locked
                        // until Start.
                        if(mergedLiveEvents[i].Start > DateTime.UtcNow)
                        {
							LiveEvents.Add(mergedLiveEvents[i]);
                        }
                        else
                        {
                            LiveEvents.Add(mergedLiveEvents[i]);
						}
                    }
                    LiveEvents.StartUpdate();
                    // The player's run in progress, if any, picks up where the backend has it.
                    if (backendActiveLiveEvent != null)
                    {
                        // Runs after the list is rebuilt, because SyncActiveEvent looks the event
                        // up in LiveEvents.
                        SyncActiveEvent(backendActiveLiveEvent);
                    }

					FetchingLiveEvents.Value = false;
				},
				(error) =>
				{
					D.Error("Error: " + error);
					FetchingLiveEvents.Value = false;
				});
		}

		/// <summary>
		/// This sync has no in-progress flag. Entries whose IsValid is false are dropped after the
		/// merge.
		/// </summary>
		public void SyncFeaturedStore()
		{
			GetFeatureStoreItems(
				(featuredItems) =>
				{
					FeaturedStoreItems.Clear();
					FeaturedStoreItems.StopUpdate();
                    for (int i = 0; i < featuredItems.Count; ++i)
                    {
						if (featuredItems[i].IsValid)
						{
							FeaturedStoreItems.Add(featuredItems[i]);
						}
					}
					FeaturedStoreItems.StartUpdate();

				},
				(error) =>
				{
					D.Error("Error: " + error);
				});
		}

		/// <summary>
		/// Sets and locks the team for LiveEvent mode. Only after the lock succeeds does eventInfo
		/// become ActiveEvent, reset to fight 0 and not complete, and the mode-begin analytics
		/// event is sent.
		/// </summary>
		public void LockTeam(List<FighterInfo> attackers, LiveEventInfo eventInfo, Action OnSuccess, Action<string> OnFail)
		{
			BattleContext.FightOrigin mode = BattleContext.FightOrigin.LiveEvent;
			attackService.SetAttackers(mode, attackers);
			attackService.LockAttackers(mode,
				OnSuccess: () =>
				{
					ActiveEvent = eventInfo;
					ActiveEvent.ActiveFightIndex = 0;
					ActiveEvent.IsComplete = false;
					Analytics.ClydeEventBuilder.ModeBeginSendEventCLYDE(mode);
					OnSuccess();
				},
				OnFail: OnFail
			);
		}

        public List<FighterInfo> GetAttackers()
        {
            return attackService.GetAttackers(BattleContext.FightOrigin.LiveEvent);
        }

		public void ClearAttackers(Action OnSuccess, Action<string> OnFail)
		{
			attackService.ClearAttackers(BattleContext.FightOrigin.LiveEvent, OnSuccess,OnFail);
		}

		/// <summary>
		/// ActiveEvent must already be set, by LockTeam or a sync. The fight index becomes the
		/// number of results so far, so three results give index 3. On completion the attackers are
		/// cleared without waiting, and the mode-end event is sent only if that clear succeeds.
		/// </summary>
		public void UpdateFromResults(LiveEventArbitrateResponse arbitrateResponse, bool completed)
		{
			if (completed)
			{
				ClearAttackers(OnSuccess: () =>
				{
					Analytics.ClydeEventBuilder.ModeEndSendEventCLYDE(BattleContext.FightOrigin.LiveEvent, false);
				},
				OnFail: (error) =>
				{
					D.Error("Failed to clear attackers! " + error);
				});
			}
			ActiveEvent.IsComplete = completed;
            ActiveEvent.ActiveFightIndex = arbitrateResponse.Results.Count;
		}

        /// <summary>
        /// Pairs each backend event with every metadata entry that has the same Id, keeping the
        /// backend order, and drops a backend event that has no match. For example, backend
        /// MetadataIds [4, 9] with metadata only for 4 yield one LiveEventInfo.
        /// </summary>
        private List<LiveEventInfo> MergeEventsBackendWithMetadata(List<BackendLiveEvent> backendLiveEvents)
        {
            var liveEventMetadataSet = GameDataStore.Instance.LiveEventsMap.Values.ToList();
            var mergedLiveEventList = new List<LiveEventInfo>();

            foreach (var backendEvent in backendLiveEvents)
            {
                foreach (var metadataEvent in liveEventMetadataSet)
                {
                    if (backendEvent.MetadataId == metadataEvent.Id)
                    {
						LiveEventInfo mergedLiveEvent = new LiveEventInfo(backendEvent, metadataEvent);
						mergedLiveEventList.Add(mergedLiveEvent);
                    }
                }
            }
            return mergedLiveEventList;
        }

		private List<StoreFeatureItemInfo> MergeFeaturedBackendWithMetadata(List<BackendLiveEvent> backendLiveEvents)
		{
			var mergedLiveEventList = new List<StoreFeatureItemInfo>();
			var featuredStoresMetadata = GameDataStore.Instance.FeaturedStoreMap.Values.ToList();


			foreach (var backendEvent in backendLiveEvents)
			{
				foreach (var meataDataEvent in featuredStoresMetadata)
				{
					if (backendEvent.MetadataId == meataDataEvent.Id)
                    {
						// A featured entry also needs its product in the player's catalog; an
						// entry whose ProductId is not found is dropped.
						var product = FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(meataDataEvent.ProductId);
						if (product != null)
						{
							StoreFeatureItemInfo mergedLiveEvent = new StoreFeatureItemInfo(backendEvent, meataDataEvent, product);
							mergedLiveEventList.Add(mergedLiveEvent);
						}
					}
				}
			}
			return mergedLiveEventList;
		}

        private void SyncActiveEvent(BackendLiveEventInfo backendActiveLiveEvent)
        {
            // If no listed event has this id, ActiveEvent becomes null and any earlier value is
            // lost.
            ActiveEvent = LiveEvents.Where(b => b.Id == backendActiveLiveEvent.LiveEventId).FirstOrDefault();
            if (ActiveEvent != null)
            {
                // For example, a Results array with two entries puts the run at fight index 2.
                ActiveEvent.ActiveFightIndex = backendActiveLiveEvent.Results.Length;
                ActiveEvent.NumberOfPlays = backendActiveLiveEvent.NumberPlays;
                ActiveEvent.IsComplete = false;
            }
        }

        /// <summary>
        /// Fetches the backend schedule, merges it with metadata, and passes on the merged list
        /// together with the raw active-run info, which may be null.
        /// </summary>
        private void GetLiveEvents(Action<List<LiveEventInfo>, BackendLiveEventInfo> OnSuccess, Action<string> onFail)
        {
            GetBackendLiveEvents(
            (liveEventsResponse) =>
            {
                var mergedLiveEvents = MergeEventsBackendWithMetadata(liveEventsResponse.LiveEvents);
                OnSuccess(mergedLiveEvents, liveEventsResponse.ActiveLiveEvent);

            },
            onFail);
        }

		private void GetFeatureStoreItems(Action<List<StoreFeatureItemInfo>> OnSuccess, Action<string> onFail)
		{
			GetBackendFeaturedItems(
			(featuredItemsResponse) =>
			{
				var mergedFeaturedItems = MergeFeaturedBackendWithMetadata(featuredItemsResponse.ActiveFeaturedStores);
				OnSuccess(mergedFeaturedItems);
			},
			onFail);
		}

        private void GetBackendLiveEvents(Action<LiveEventsResponse> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getLiveEvents"),
                 OnSuccess: (response) =>
                 {
                     // The response's text is parsed as JSON into a LiveEventsResponse.
                     LiveEventsResponse liveEventsResponse = JsonConvert.DeserializeObject<LiveEventsResponse>(response.ToString());
                     OnSuccess(liveEventsResponse);
                 },
                 OnFail: (error) =>
                 {
                     OnFail(error.ErrorMessage);
                 },
                 OnError: (error, retryCallback) =>
                 {
                     // On error the player sees a try-again dialog that holds the call's retry
                     // callback.
                     DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                     return true;
                 });
        }

		private void GetBackendFeaturedItems(Action<FeaturedItemsResponse> OnSuccess, Action<string> OnFail)
		{
			remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getFeaturedStores"),
				 OnSuccess: (result) =>
				 {
					 FeaturedItemsResponse fetauredStoresResponse = JsonConvert.DeserializeObject<FeaturedItemsResponse>(result.ToString());
					 OnSuccess(fetauredStoresResponse);
				 },
				 OnFail: (error) =>
				 {
					 OnFail(error.ErrorMessage);
				 },
				 OnError: (error, retryCallback) =>
				 {
					 DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
					 return true;
				 });
		}
	}
}
