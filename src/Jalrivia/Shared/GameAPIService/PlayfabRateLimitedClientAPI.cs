/*
 * Throttles PlayFab client calls on the client side. Each public static wrapper checks a global
 * rate limiter and a per-category limiter (read, write or cloud-script execute). If every check
 * passes, it commits the counters and forwards the request to PlayFabClientAPI; otherwise it wraps
 * the same call in a closure and appends it to a shared static queue. A coroutine started from
 * OnEnable drains that queue one entry per second by re-invoking the wrapper, which checks the
 * limits again and may queue itself once more. All limiters, the queue and the notification hook
 * are static, so every caller shares one budget, and they exist only once an instance has been
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Utilities;
using PlayFab;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService
{
	/// <summary>
	/// The static wrappers dereference the limiter fields, which are null until OnEnable assigns
	/// them, so an instance must be enabled before any wrapper is called. Each enabled instance
	/// reassigns the shared limiters and starts its own draining coroutine.
	/// </summary>
	public class PlayfabRateLimitedClientAPI : BaseMonoBehaviour
	{
		/// <summary>
		/// Pairs a deferred call with a label and its enqueue time, so ProcessQueue can report how
		/// long the call waited.
		/// </summary>
		private class QueuedEntry
		{
			public string Name { get; private set; }
			public Action Callback { get; private set; }
			public DateTime EntryTime { get; private set; }

			public QueuedEntry(string name, Action callback)
			{
				this.Name = name;
				this.Callback = callback;
				// Local time at construction; ProcessQueue subtracts it from DateTime.Now at
				// dequeue. A call that is queued again gets a new entry, so the reported wait
				// covers only its latest stay in the queue.
				this.EntryTime = DateTime.Now;
			}
		}

        /// <summary>
        /// Rebuilt as new objects on each OnEnable, so any usage recorded before a disable is not
        /// carried over.
        /// </summary>
        private static RateLimiter globalLimiter;
        private static RateLimiter readLimiter;
        private static RateLimiter writeLimiter;
        private static RateLimiter executeLimiter;
        private static RateLimiter characterWriteLimiter;
        private static RateLimiter characterWriteHourLimiter;
        /// <summary>
        /// Both are built with a limit of 1. LogStartRequest and LogEndRequest bracket a request
        /// that is in flight.
        /// </summary>
        private static ConcurrencyLimiter executeConcurrencyLimiter;
        private static ConcurrencyLimiter writeConcurrencyLimiter;

        /// <summary>
        /// FIFO of deferred calls, filled by AddToQueue and drained only by ProcessQueue. It is not
        /// cleared on disable, so leftover entries run after the next enable.
        /// </summary>
        private static Queue<QueuedEntry> queue = new Queue<QueuedEntry>();
        /// <summary>
        /// CloudScript function names that also count against the two character-write limiters.
        /// They are matched exactly against request.FunctionName by HashSet.Contains.
        /// </summary>
        private static HashSet<string> characterWriteHandlers = new HashSet<string>();

        /// <summary>
        /// Loop flag for ProcessQueue. OnDisable clears it, and the loop stops at its next
        /// condition check.
        /// </summary>
        private static bool doProcess = false;

        /// <summary>
        /// Receives the queued label and the milliseconds the entry spent waiting.
        /// </summary>
        private static Action<string, double> executeNotification;

        public PlayfabRateLimitedClientAPI()
        {

        }

        /// <summary>
        /// Replaces any earlier callback for all callers, since the field is static. Passing null
        /// turns reporting off, because ProcessQueue checks for null.
        /// </summary>
        public void RegisterNotification(Action<string, double> callback)
        {
            executeNotification = callback;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Must be set before StartCoroutine, otherwise the while loop in ProcessQueue would
            // exit at once.
            doProcess = true;
            // Each limiter gets a label, a count and a span: global 100 with two minutes, write 4
            // with 15 s, read 5 with 5 s, execute 5 with 10 s, character write 5 with 20 s, and 60
            // with one hour.
            globalLimiter = new RateLimiter("GlobalRate", 100, new System.TimeSpan(0, 2, 0));
            writeLimiter = new RateLimiter("WriteRate", 4, new System.TimeSpan(0, 0, 15));
            readLimiter = new RateLimiter("ReadRate", 5, new System.TimeSpan(0, 0, 5));
            executeLimiter = new RateLimiter("ExecuteRate", 5, new System.TimeSpan(0, 0, 10));
            characterWriteLimiter = new RateLimiter("CharacterWrite", 5, new System.TimeSpan(0, 0, 20));
            characterWriteHourLimiter = new RateLimiter("CharacterWriteHour", 60, new System.TimeSpan(1, 0, 0));
            executeConcurrencyLimiter = new ConcurrencyLimiter("ExecuteConcurrency", 1);
            writeConcurrencyLimiter = new ConcurrencyLimiter("WriteConcurrency", 1);

            // HashSet.Add ignores a repeat, so enabling again does not duplicate the name.
            characterWriteHandlers.Add("grantMastery");
            // The coroutine runs on this instance, so it lives only while this component and its
            // object stay active.
            StartCoroutine(ProcessQueue());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Only logs; waiting calls stay in the static queue rather than being dropped or
            // failed.
            if (queue.Count > 0)
            {
                UnityEngine.Debug.LogError("PlayfabRateLimitedClientAPI not empty OnDisable");
            }
            doProcess = false;
        }

        /// <summary>
        /// Runs at most one entry per loop, after a one-second wait. For example, three calls
        /// queued at the same moment run at about 1 s, 2 s and 3 s. A callback that re-queues
        /// itself goes to the back, behind anything queued meanwhile.
        /// </summary>
        private IEnumerator ProcessQueue()
        {
            while (doProcess)
            {
                // Realtime wait, so a Time.timeScale of zero does not stall the queue.
                yield return new WaitForSecondsRealtime(1.0f);

                if (queue.Count > 0)
                {
                    QueuedEntry entry = queue.Dequeue();
                    // Reported before the callback runs, so the measured wait excludes the
                    // callback's own time. Example: queued at 10.000 s and dequeued at 13.500 s
                    // reports 3500 ms.
                    if (executeNotification != null)
                    {
                        executeNotification(entry.Name, (DateTime.Now - entry.EntryTime).TotalMilliseconds);
                    }
                    entry.Callback();
                }
            }
        }

        /// <summary>
        /// No length cap or de-duplication: the same call can sit in the queue several times.
        /// </summary>
        private static void AddToQueue(string name, Action action)
        {
            queue.Enqueue(new QueuedEntry(name, action));
        }

        /// <summary>
        /// Read pattern shared by every read wrapper. The &amp;&amp; short-circuits, so the read
        /// limiter is not checked when the global one refuses. Both are committed only when both
        /// pass; otherwise a closure with the same arguments is queued.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                // OnSuccess is handed straight to PlayFab. Only the error path is wrapped.
                PlayFabClientAPI.LoginWithCustomID(request, OnSuccess, (error) =>
                {
                    // With no OnRetry, the error goes to OnFail. With an OnRetry, OnFail is not
                    // called here.
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        // OnRetry gets the error and an action that queues a fresh attempt through
                        // this wrapper. If OnRetry never invokes the action, the request is simply
                        // dropped. Its bool return value is ignored.
                        OnRetry(error, () => { AddToQueue("LoginWithCustomID", () => { LoginWithCustomID(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                // The closure calls this method again, so the limits are re-checked when the entry
                // is dequeued rather than the request being sent blindly.
                AddToQueue("LoginWithCustomID", () => { LoginWithCustomID(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern as LoginWithCustomID, using the Facebook login endpoint.
        /// </summary>
        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.LoginWithFacebook(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("LoginWithFacebook", () => { LoginWithFacebook(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("LoginWithFacebook", () => { LoginWithFacebook(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }


		/// <summary>
		/// Write pattern. DoWriteCheck needs both the write rate and a free slot in the write
		/// concurrency limiter (limit 1). WriteStart marks the request in flight, and each callback
		/// path calls WriteEnd. For example, a second write made while one is in flight is queued,
		/// and it retries each second until the first one's callback releases the slot.
		/// </summary>
		public static void LinkFacebook(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
		{
			if (DoGlobalCheck() && DoWriteCheck())
			{
				DoGlobal();
				DoWrite();
                WriteStart();
                // The slot is released before OnSuccess runs, so a write issued from inside
                // OnSuccess can pass the concurrency check.
                PlayFabClientAPI.LinkFacebookAccount(request, (result) => { WriteEnd(); OnSuccess(result); }, (error) =>
				{
					// Released before OnFail or OnRetry, so a retry queued here is not blocked by
					// this request's own slot.
					WriteEnd();
					if (OnRetry == null)
					{
						OnFail(error);
					}
					else
					{
                        OnRetry(error, () => { AddToQueue("LinkFacebookAccount", () => { LinkFacebook(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
				}, customData);
			}
			else
			{
                AddToQueue("LinkFacebookAccount", () => { LinkFacebook(request, OnSuccess, OnFail, OnRetry, customData); });
            }
		}

		/// <summary>
		/// Same write pattern and concurrency bracketing as LinkFacebook.
		/// </summary>
		public static void UnlinkFacebook(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                WriteStart();
                PlayFabClientAPI.UnlinkFacebookAccount(request, (result) => { WriteEnd(); OnSuccess(result); }, (error) =>
                {
                    WriteEnd();
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("UnlinkFacebook", () => { UnlinkFacebook(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("UnlinkFacebook", () => { UnlinkFacebook(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetPlayerCombinedInfo(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetPlayerCombinedInfo", () => { GetPlayerCombinedInfo(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetPlayerCombinedInfo", () => { GetPlayerCombinedInfo(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Adds a character-write gate in front of the global and execute checks for function names
        /// listed in characterWriteHandlers.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            bool isWriteRequest = characterWriteHandlers.Contains(request.FunctionName);

            // Checked first. When it refuses, the call is queued without checking or committing
            // the global or execute limiters.
            if (isWriteRequest && !DoCharacterWriteCheck())
            {
                AddToQueue("ExecuteCloudScript." + request.FunctionName, () => { ExecuteCloudScript(request, OnSuccess, OnFail, OnRetry, customData); });
                return;
            }

            // The execute check requires the execute rate and a free execute concurrency slot
            // (limit 1). If this fails after the character check passed, nothing at all has been
            // committed yet.
            if (DoGlobalCheck() && DoExecutionCheck())
            {
                DoGlobal();
                DoExecution();
                ExecutionStart();
                if (isWriteRequest)
                {
                    // Character limiters are committed only after every check has passed and the
                    // request is about to go out.
                    DoCharacterWrite();
                }
                // On success the slot is released before OnSuccess runs.
                PlayFabClientAPI.ExecuteCloudScript(request, (result) => { ExecutionEnd(); OnSuccess(result); }, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("ExecuteCloudScript." + request.FunctionName, () => { ExecuteCloudScript(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                    // On error, the slot is released only after OnFail or OnRetry has returned, so
                    // cloud-script calls made from inside those callbacks are queued.
                    ExecutionEnd();
                }, customData);
            }
            else
            {
                // The queue label carries the function name, so notifications can tell which
                // function waited.
                AddToQueue("ExecuteCloudScript." + request.FunctionName, () => { ExecuteCloudScript(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetUserInventory(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetUserInventory", () => { GetUserInventory(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetUserInventory", () => { GetUserInventory(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetCharacterInventory(GetCharacterInventoryRequest request, Action<GetCharacterInventoryResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetCharacterInventory(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetCharacterInventory", () => { GetCharacterInventory(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetCharacterInventory", () => { GetCharacterInventory(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetAllUsersCharacters(ListUsersCharactersRequest request, Action<ListUsersCharactersResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetAllUsersCharacters(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetAllUsersCharacters", () => { GetAllUsersCharacters(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetAllUsersCharacters", () => { GetAllUsersCharacters(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Write pattern with WriteStart and WriteEnd bracketing. It forwards to
        /// PlayFabClientAPI.ConsumeItem.
        /// </summary>
        public static void ConsumeInventoryItem(ConsumeItemRequest request, Action<ConsumeItemResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                WriteStart();
                PlayFabClientAPI.ConsumeItem(request, (result) => { WriteEnd(); OnSuccess(result); }, (error) =>
                {
                    WriteEnd();
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("ConsumeInventoryItem", () => { ConsumeInventoryItem(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("ConsumeInventoryItem", () => { ConsumeInventoryItem(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetStoreItems(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetStoreItems", () => { GetStoreItems(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetStoreItems", () => { GetStoreItems(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

        /// <summary>
        /// Same read pattern.
        /// </summary>
        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetCatalogItems(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetCatalogItems", () => { GetCatalogItems(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetCatalogItems", () => { GetCatalogItems(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

		/// <summary>
		/// Write pattern with concurrency bracketing. The slot is released in both callbacks before
		/// user code runs.
		/// </summary>
		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
		{
			if (DoGlobalCheck() && DoWriteCheck())
			{
				DoGlobal();
				DoWrite();
                WriteStart();
                PlayFabClientAPI.PurchaseItem(request, (result) => { WriteEnd(); OnSuccess(result); }, (error) =>
				{
					WriteEnd();
					if (OnRetry == null)
					{
						OnFail(error);
					}
					else
					{
                        OnRetry(error, () => { AddToQueue("PurchaseItem", () => { PurchaseItem(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
				}, customData);
			}
			else
			{
                AddToQueue("PurchaseItem", () => { PurchaseItem(request, OnSuccess, OnFail, OnRetry, customData); });
            }
		}

		/// <summary>
		/// Same read pattern.
		/// </summary>
		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
		{
			if (DoGlobalCheck() && DoReadCheck())
			{
				DoGlobal();
				DoRead();
				PlayFabClientAPI.GetUserData(request, OnSuccess, (error) =>
				{
					if (OnRetry == null)
					{
						OnFail(error);
					}
					else
					{
                        OnRetry(error, () => { AddToQueue("GetUserData", () => { GetUserData(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
				}, customData);
			}
			else
			{
                AddToQueue("GetUserData", () => { GetUserData(request, OnSuccess, OnFail, OnRetry, customData); });
            }
		}

        /// <summary>
        /// Read pattern that forwards to the read-only user data endpoint with the same request
        /// type as GetUserData.
        /// </summary>
        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
        {
            if (DoGlobalCheck() && DoReadCheck())
            {
                DoGlobal();
                DoRead();
                PlayFabClientAPI.GetUserReadOnlyData(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("GetUserData", () => { GetUserReadOnlyData(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
                }, customData);
            }
            else
            {
                AddToQueue("GetUserData", () => { GetUserReadOnlyData(request, OnSuccess, OnFail, OnRetry, customData); });
            }
        }

		/// <summary>
		/// Write pattern with concurrency bracketing.
		/// </summary>
		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry, object customData = null)
		{
			if (DoGlobalCheck() && DoWriteCheck())
			{
				DoGlobal();
				DoWrite();
                WriteStart();
                PlayFabClientAPI.UpdateUserData(request, (result) => { WriteEnd(); OnSuccess(result); }, (error) =>
				{
					WriteEnd();
					if (OnRetry == null)
					{
						OnFail(error);
					}
					else
					{
                        OnRetry(error, () => { AddToQueue("UpdateUserData", () => { UpdateUserData(request, OnSuccess, OnFail, OnRetry, customData); }); });
                    }
				}, customData);
			}
			else
			{
                AddToQueue("UpdateUserData", () => { UpdateUserData(request, OnSuccess, OnFail, OnRetry, customData); });
            }
		}

        /// <summary>
        /// Counted as a write and requires a free write concurrency slot, but it calls no
        /// WriteStart or WriteEnd, so it does not hold the slot while in flight. It has no
        /// customData parameter, so null is passed through.
        /// </summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("UpdateUserTitleDisplayName", () => { UpdateUserTitleDisplayName(request, OnSuccess, OnFail, OnRetry); }); });
                    }
                }, null);
            }
            else
            {
                AddToQueue("UpdateUserTitleDisplayName", () => { UpdateUserTitleDisplayName(request, OnSuccess, OnFail, OnRetry); });
            }
        }

        /// <summary>
        /// Same as UpdateUserTitleDisplayName: write-checked and committed, but it does not take
        /// the write concurrency slot.
        /// </summary>
        public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                PlayFabClientAPI.UnlockContainerInstance(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("UnlockContainerInstance", () => { UnlockContainerInstance(request, OnSuccess, OnFail, OnRetry); }); });
                    }
                }, null);
            }
            else
            {
                AddToQueue("UnlockContainerInstance", () => { UnlockContainerInstance(request, OnSuccess, OnFail, OnRetry); });
            }
        }

        /// <summary>
        /// Same write handling without slot bracketing.
        /// </summary>
        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("AndroidDevicePushNotificationRegistration", () => { AndroidDevicePushNotificationRegistration(request, OnSuccess, OnFail, OnRetry); }); });
                    }
                }, null);
            }
            else
            {
                AddToQueue("AndroidDevicePushNotificationRegistration", () => { AndroidDevicePushNotificationRegistration(request, OnSuccess, OnFail, OnRetry); });
            }
        }

        /// <summary>
        /// Same write handling without slot bracketing.
        /// </summary>
        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> OnSuccess, Action<PlayFabError> OnFail, Func<PlayFabError, Action, bool> OnRetry)
        {
            if (DoGlobalCheck() && DoWriteCheck())
            {
                DoGlobal();
                DoWrite();
                PlayFabClientAPI.RegisterForIOSPushNotification(request, OnSuccess, (error) =>
                {
                    if (OnRetry == null)
                    {
                        OnFail(error);
                    }
                    else
                    {
                        OnRetry(error, () => { AddToQueue("RegisterForIOSPushNotification", () => { RegisterForIOSPushNotification(request, OnSuccess, OnFail, OnRetry); }); });
                    }
                }, null);
            }
            else
            {
                AddToQueue("RegisterForIOSPushNotification", () => { RegisterForIOSPushNotification(request, OnSuccess, OnFail, OnRetry); });
            }
        }

        /// <summary>
        /// The wrappers call Commit only after every Check in their condition has passed, so a
        /// request that ends up queued commits nothing.
        /// </summary>
        private static bool DoGlobalCheck()
		{
			var ret = globalLimiter.Check();
			return ret;
		}

        /// <summary>
        /// The &amp;&amp; means the concurrency limiter is not consulted when the write rate
        /// refuses.
        /// </summary>
        private static bool DoWriteCheck()
		{
			var ret = writeLimiter.Check() && writeConcurrencyLimiter.Check();
			return ret;
		}

		private static bool DoReadCheck()
		{
			var ret = readLimiter.Check();
			return ret;
        }

        /// <summary>
        /// Same shape as DoWriteCheck, for the execute rate and execute concurrency limiters.
        /// </summary>
        private static bool DoExecutionCheck()
        {
            var ret = executeLimiter.Check() && executeConcurrencyLimiter.Check();
            return ret;
        }

        /// <summary>
        /// Both limiters are always checked, with no short-circuit, so each refusing one logs
        /// itself with the current frame number. Returns true only when both allow.
        /// </summary>
        private static bool DoCharacterWriteCheck()
        {
            bool can1 = characterWriteLimiter.Check();
            if (!can1)
            {
                Debug.Log(characterWriteLimiter + " " + UnityEngine.Time.frameCount);
            }
            bool can2 = characterWriteHourLimiter.Check();
            if (!can2)
            {
                Debug.Log(characterWriteHourLimiter + " " + UnityEngine.Time.frameCount);
            }
            if (!can1 || !can2)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Paired with DoGlobalCheck. It is called once per request that is actually sent.
		/// </summary>
		private static void DoGlobal()
		{
			globalLimiter.Commit();
		}

		private static void DoRead()
		{
			readLimiter.Commit();
		}

		private static void DoWrite()
		{
			writeLimiter.Commit();
        }

        private static void DoExecution()
        {
            executeLimiter.Commit();
        }


        /// <summary>
        /// One character-write request counts against both the short window and the hourly window.
        /// </summary>
        private static void DoCharacterWrite()
        {
            characterWriteLimiter.Commit();
            characterWriteHourLimiter.Commit();
        }

        /// <summary>
        /// Must be matched by exactly one ExecutionEnd. ExecuteCloudScript calls it in each
        /// callback path.
        /// </summary>
        private static void ExecutionStart()
        {
            executeConcurrencyLimiter.LogStartRequest();
        }

        private static void ExecutionEnd()
        {
            executeConcurrencyLimiter.LogEndRequest();
        }

        /// <summary>
        /// Must be matched by exactly one WriteEnd. Only the wrappers that call WriteStart reach
        /// WriteEnd from their callbacks.
        /// </summary>
        private static void WriteStart()
        {
            writeConcurrencyLimiter.LogStartRequest();
        }

        private static void WriteEnd()
        {
            writeConcurrencyLimiter.LogEndRequest();
        }
    }
}
