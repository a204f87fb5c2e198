/*
 * Keeps the player's inbox as a local list of message models, filled from the backend and kept in
 * step with it through remote code calls. Initialize builds the state, subscribes to augmented
 * responses and fetches the inbox. Both that fetch and each pushed update go through AddNewMessage
 * and then UpdateInboxList, which sorts by creation date and raises InboxUpdated. Read and delete
 * marks set on the models reach the backend only when UploadInboxUpdate runs. Reward claims are
 * passed on to FightingService so the grants reach the inventory.
 */
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.Utilities;
using HutongGames.PlayMaker;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using GrantResponse = Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse;

namespace Jalrivia.GameSystem.Services
{
    public class InboxService : BaseMonoBehaviour
    {
        /// <summary>
        /// Set to true each time the list is rebuilt or re-sorted and when UploadInboxUpdate
        /// starts; nothing in this class sets it back to false.
        /// </summary>
        public ObservableValue<bool> InboxUpdated { get; private set; }
        /// <summary>
        /// A new PlayerInfo is made in Initialize; this class does not otherwise read or write it.
        /// </summary>
        public PlayerInfo PlayerInfo { get; private set; }

        public List<InboxMessageModel> InboxList
        {
            get
            {
                return inboxList;
            }
        }

        private IRemoteCode remoteCodeService;

        private static InboxService instance;
        /// <summary>
        /// Null until Initialize runs, so InboxList, NumberUnreadMessages and UploadInboxUpdate
        /// need Initialize first. UpdateInboxList keeps it in ascending CreationDate order.
        /// </summary>
        private List<InboxMessageModel> inboxList;

        /// <summary>
        /// Looked up from ServiceLocator on first use and cached, so later calls return the same
        /// object.
        /// </summary>
        public static InboxService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<InboxService>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Must run before any other member, since it creates the list and the observable. A
        /// successful fetch replaces the whole list; a failed one is only logged, and the list
        /// stays empty.
        /// </summary>
        public void Initialize(IRemoteCode remoteCode)
        {
            PlayerInfo = new PlayerInfo();
            remoteCodeService = remoteCode;
            InboxUpdated = new ObservableValue<bool>();

            inboxList = new List<InboxMessageModel>();

            // Messages that arrive alongside other backend responses come in here; OnDestroy
            // removes this listener.
            Messenger.AddListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, AttachRecentMessage);
            FetchPlayerInboxCall(
                OnSuccess: (result) =>
                {
                    GenerateInboxList(result);
                },
                OnFail: (error) =>
                {
                    D.Error(error);
                }
            );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, AttachRecentMessage);
        }

        /// <summary>
        /// A message with ToDelete goes only into the delete list even if it is read, a read
        /// message goes into the read list, and an unread message not marked for deletion is left
        /// out. For example, A (read), B (read, ToDelete) and C (unread) send ToRead [A] and
        /// ToDelete [B]. The local list is not changed here.
        /// </summary>
        public void UploadInboxUpdate()
        {
            List<string> toRead = new List<string>();
            List<string> toDelete = new List<string>();

            foreach (InboxMessageModel message in inboxList)
            {
                if (message.ToDelete)
                {
                    toDelete.Add(message.InstanceId);
                }
                else
                {
                    if (message.IsRead)
                    {
                        toRead.Add(message.InstanceId);
                    }
                }
            }

            // Raised before the upload finishes, so it fires whether or not the call succeeds.
            InboxUpdated.Value = true;

            UploadInboxUpdateCall(
                toRead: toRead,
                toDelete: toDelete,
                OnSuccess: () =>
                {
                    D.Log("Inbox updated");
                },
                OnFail: (errorMsg) =>
                {
                    D.Error(errorMsg);
                }
            );
        }

        /// <summary>
        /// claimInboxReward returns the grants, FightingService runs its post-purchase step with
        /// source "inbox", and then the inventory is updated with RewardOrigin.Container. The
        /// caller's OnSuccess fires only at the end, and every step reports failure to the same
        /// OnFail.
        /// </summary>
        public void ClaimMessageReward(string instanceId, Action<List<GrantResponse>> OnSuccess, Action<string> OnFail)
        {
            ClaimRewardCall(
                instanceId: instanceId,
                OnSuccess: (rewards) =>
                {
                    var fightingService = FightingService.Instance;
                    fightingService.RunPostPurchase(
                        purchasedItems: rewards,
                        OnSuccess: (postResult) =>
                        {
                            fightingService.UpdateInventoryFromGrantResponse(postResult, RewardInfo.RewardOrigin.Container, OnSuccess, OnFail);
                        },
                        OnFail: OnFail,
                        source: "inbox");
                },
                OnFail: OnFail
            );
        }

        /// <summary>
        /// Counts every message whose IsRead is false, including ones marked ToDelete that have not
        /// been uploaded yet.
        /// </summary>
        public int NumberUnreadMessages()
        {
            int unreadCount = 0;
            foreach (InboxMessageModel messageModel in inboxList)
            {
                if (!messageModel.IsRead)
                {
                    ++unreadCount;
                }
            }
            return unreadCount;
        }

        /// <summary>
        /// Passes the raw result back unparsed; GenerateInboxList does the parsing.
        /// </summary>
        private void FetchPlayerInboxCall(Action<object> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getInboxMsgs"),
                OnSuccess: (result) =>
                {
                    OnSuccess(result);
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

        private void UploadInboxUpdateCall(List<string> toRead, List<string> toDelete, Action OnSuccess, Action<string> OnFail)
        {
            // Sent as the call's parameters: two lists of InstanceIds.
            var requestParamsObject = new
            {
                ToRead = toRead,
                ToDelete = toDelete
            };
            remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("updateInboxMsgs", requestParamsObject),
                OnSuccess: (result) =>
                {
                    OnSuccess();
                },
                OnFail: (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                OnError: (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        private void ClaimRewardCall(string instanceId, Action<List<GrantResponse>> OnSuccess, Action<string> OnFail)
        {
            var requestParamsObject = new
            {
                InstanceId = instanceId
            };
            remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("claimInboxReward", requestParamsObject),
                OnSuccess: (results) =>
                {
                    // A null result means there is nothing to claim, so it becomes a failure.
                    // Otherwise the result text is parsed into grant responses.
                    if (results != null)
                    {
                        OnSuccess(GrantResponse.ExtractGrantResponse(results.ToString()));
                    }
                    else
                    {
                        OnFail("No Rewards was attached to the inbox message!");
                    }
                },
                OnFail: (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                OnError: (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        private void GenerateInboxList(object response)
        {
            inboxList.Clear();

            // The response is a JSON object keyed by string. Only its values are used, so the keys
            // play no part in the list.
            Dictionary<string, InboxMessageData> inboxMessages = JsonConvert.DeserializeObject<Dictionary<string, InboxMessageData>>(response.ToString());

            AddNewMessage(inboxMessages, true);
            UpdateInboxList();
        }

        /// <summary>
        /// Wraps each message in a model and appends it, with no check against InstanceIds already
        /// listed, so a message delivered twice appears twice. Analytics fire only for unread
        /// messages that arrive after startup, never for the initial fetch.
        /// </summary>
        private void AddNewMessage(Dictionary<string, InboxMessageData> data, bool onStartup)
        {
            foreach (var pair in data.Values)
            {
                InboxMessageModel inboxMessageModel = new InboxMessageModel(pair.InstanceId, pair.MetadataId, pair.CreationDate, pair.IsRead, pair.Payload);
                inboxList.Add(inboxMessageModel);
                if (!onStartup)
                {
                    if(!pair.IsRead)
                    {
                        GameSystem.Analytics.ClydeEventBuilder.MessageInSendEventCLYDE(inboxMessageModel);
                    }
                }
            }
        }

        private void AttachRecentMessage(AuxiliarResponseData auxData)
        {
            // A null or empty update is ignored, so the list is not re-sorted and InboxUpdated is
            // not raised.
            if (auxData.InboxMessageUpdate != null && auxData.InboxMessageUpdate.Count > 0)
            {
                AddNewMessage(auxData.InboxMessageUpdate, false);
                UpdateInboxList();
            }
        }

        private void UpdateInboxList()
        {
            // Oldest first: a message created earlier sorts before a later one.
            inboxList.Sort((InboxMessageModel a, InboxMessageModel b) => a.CreationDate.CompareTo(b.CreationDate));
            InboxUpdated.Value = true;
        }
    }
}
