/*
 * Drives one inbox popup over a list of messages. Initialize picks the starting message; the next,
 * previous, delete and claim buttons move through the list, remove read messages, or claim a
 * reward through InboxService. Button listeners are added on enable and removed on disable. Each
 * display goes through RefreshView, which clears refreshCompleted until the view reports loading
 * done, and every button handler checks that flag, so clicks made during loading or during a
 * pending claim are ignored. Closing optionally uploads inbox changes, runs the close callback and
 * destroys the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Web;
using Jalrivia.Shared;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class InboxMessageController : BaseController {
		/// <summary>
		/// The message at currentIndex in AvailableMsgList; each navigation step updates both
		/// together.
		/// </summary>
		private InboxMessageModel messageModel;
		/// <summary>
		/// Holds the caller's list itself, so OnDelete's RemoveAt changes the caller's list as
		/// well.
		/// </summary>
		private List<InboxMessageModel> AvailableMsgList;
		private Action onClose;

		private InboxMessageView view;
		/// <summary>
		/// False from the start of a refresh or claim until it finishes; every button handler
		/// checks it.
		/// </summary>
		private bool refreshCompleted = false;
		private int currentIndex;

		public InboxMessageController() {}

		/// <summary>
		/// The InboxMessageView must sit on the same GameObject, because OnEnable uses it right
		/// away.
		/// </summary>
		private void Awake()
		{
			view = gameObject.GetComponent<InboxMessageView>();
		}

		protected override void OnEnable()
		{
			view.NextBtn.onClick.AddListener(OnNext);
			view.PreviousBtn.onClick.AddListener(OnPrevious);
			view.DeleteBtn.onClick.AddListener(OnDelete);
			view.ClaimBtn.onClick.AddListener(OnClaim);
			// Shown again after the reward panel, which hides this one while a claim's grants show.
			if (messageModel != null) RefreshView();

			base.OnEnable();
		}

		protected override void OnDisable()
		{
			view.NextBtn.onClick.RemoveListener(OnNext);
			view.PreviousBtn.onClick.RemoveListener(OnPrevious);
			view.DeleteBtn.onClick.RemoveListener(OnDelete);
			view.ClaimBtn.onClick.RemoveListener(OnClaim);

			base.OnDisable();
		}

		public void Initialize(List<InboxMessageModel> availableMsgs, int openIndex, Action onClosecCb)
		{
			AvailableMsgList = availableMsgs;
			onClose = onClosecCb;
			// An openIndex at or past Count closes at once without uploading; for example,
			// openIndex 3 with 3 messages.
			if (AvailableMsgList.Count > openIndex)
			{
				currentIndex = openIndex;
				messageModel = AvailableMsgList[currentIndex];
				RefreshView();
			}
			else
			{
				OnClose(false);
			}
		}

		private void RefreshView()
		{
			refreshCompleted = false;
			// Non-reward messages are marked read once loading finishes; reward messages stay
			// unread until claimed.
			view.Refresh(messageModel, GetProductData(), currentIndex, AvailableMsgList.Count, () =>
			{
				refreshCompleted = true;
				if (messageModel.ContentTye != InboxMessageModel.MessageContent.Reward)
				{
					messageModel.MarkAsRead();
				}
			});
			// Next is disabled on the last message and previous on the first; for example, index 2
			// of 3 disables next. Delete is enabled only for read messages.
			view.NextBtn.enabled = !(AvailableMsgList.Count <= currentIndex + 1);
			view.PreviousBtn.enabled = !(currentIndex - 1 < 0);
			view.DeleteBtn.enabled = messageModel.IsRead;
		}

		private void OnNext()
		{
			if (refreshCompleted)
			{
				int nextIndex = currentIndex + 1;
				if (AvailableMsgList.Count > nextIndex)
				{
					messageModel = AvailableMsgList[nextIndex];
					currentIndex = nextIndex;
					RefreshView();
				}
			}
		}

		private void OnPrevious()
		{
			if (refreshCompleted)
			{
				int nextIndex = currentIndex - 1;
				if (nextIndex >= 0)
				{
					messageModel = AvailableMsgList[nextIndex];
					currentIndex = nextIndex;
					RefreshView();
				}
			}
		}

		private void OnDelete()
		{
			// Only read messages can be deleted. After removal the following message moves into
			// currentIndex: deleting index 1 of 3 shows the former index 2, while deleting the
			// last or only entry closes the popup with an upload.
			if (refreshCompleted && messageModel.IsRead)
			{
			    messageModel.MarkForDeletion();
                AvailableMsgList.RemoveAt(currentIndex);
                if (AvailableMsgList.Count > 0){
                    if (AvailableMsgList.Count > currentIndex){
                        messageModel = AvailableMsgList[currentIndex];
                        RefreshView();
                    }
                    else
                    {
                        OnClose(true);    
                    }

                }
                else
                {
                    OnClose(true);
                }
			}
		}

		/// <summary>
		/// Clicks are blocked while the claim is pending. On success the message is marked read,
		/// which hides the reward area on refresh (at once, or when the reward panel gives this one
		/// back), and the change is uploaded. On error the message stays unread.
		/// </summary>
		private void OnClaim()
		{
			if (refreshCompleted)
			{
				if (AvailableMsgList.Count > currentIndex)
				{
					refreshCompleted = false;
					InboxService.Instance.ClaimMessageReward(messageModel.InstanceId, rewards =>
					{
						messageModel.MarkAsRead();
						if (isActiveAndEnabled) RefreshView();
						refreshCompleted = true;
						// The read state is uploaded right after a successful claim, separately
						// from any upload made on close.
						InboxService.Instance.UploadInboxUpdate();
					}, error =>
					{
						refreshCompleted = true;
						DialogModel.ShowTryAgainLaterDialog(error);
					});
				}
			}
		}

		/// <summary>
		/// With update true, pending inbox changes are uploaded first. onClose is set only by
		/// Initialize, so Initialize must have run before this.
		/// </summary>
		public void OnClose(bool update)
		{
			if (update)
			{
				InboxService.Instance.UploadInboxUpdate();
			}
			onClose();
			Destroy(gameObject);
		}

		/// <summary>
		/// Parameterless form that always uploads.
		/// </summary>
		public void OnClose()
		{
			this.OnClose(true);
		}

		/// <summary>
		/// Only reward messages carry a product, found by looking up the payload id in the player's
		/// catalog; every other message gets null.
		/// </summary>
		private Jalrivia.Shared.GameAPIService.StoreAPI.Product GetProductData()
		{
			if (messageModel.ContentTye == InboxMessageModel.MessageContent.Reward) {
				return FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Jalrivia.Shared.GameAPIService.StoreAPI.Product>(messageModel.Payload.Id);
			}
			return null;
		}
	}
}
