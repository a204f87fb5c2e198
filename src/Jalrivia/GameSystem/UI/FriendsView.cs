/*
 * Loads friends and suggested friends from SocialService and shows them in a FriendsListView panel
 * created through the AnimatablePanelFilter on the same object. PopulateSubpanels fetches friends,
 * then suggestions, refreshes the list with both, and afterwards sets each friend entry's buttons
 * and callbacks. Adding a friend, removing one and buying a slot each call SocialService and, on
 * success, reload the whole list through PopulateSubpanels. Awake must run before Initialize, and
 * Initialize before any reload, since they set Choreographer and friendsList.
 */
using System.Collections.Generic;
using ZalviDor.Common;

using Jalrivia.GameSystem.Services;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Base.Components;

using UI.Services;
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Managers;

using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class FriendsView : BaseMonoBehaviour, IAnimatablePanelFilterItem
	{
		[Header("Anchors")]
		public RectTransform FriendsListPanelAnchor;

		[Header("View Prefabs")]
		public FriendsListView FriendsListPrefab;

		AnimatablePanelFilter Choreographer {get;set;}

		private FriendsListView friendsList;

		private void Awake()
		{
			Choreographer = GetComponent<AnimatablePanelFilter>();
		}

		public void Initialize()
		{
			friendsList = Choreographer.CreatePanel<FriendsListView>(FriendsListPrefab, FriendsListPanelAnchor);
			friendsList.BuyFriendSlotCallback = TryPurchaseSlot;
		}

		public void UpdateView()
		{
			PopulateSubpanels();
		}

		private void OnFriendsListRefreshed()
		{
			// Entries with null FriendInfo are skipped. Each friend gets only the button and
			// callback that match isFriend: a friend shows Remove and gets RemoveFriendCallback,
			// and a suggestion shows Add and gets AddFriendCallback.
			for(int i = 0; i < friendsList.GridItems.Count; ++i)
			{
				if(friendsList.GridItems[i].FriendInfo != null)
				{
					bool isFriend = friendsList.GridItems[i].FriendInfo.isFriend;

					friendsList.GridItems[i].AddFriendButton.gameObject.SetActive(!isFriend);
					friendsList.GridItems[i].RemoveFriendButton.gameObject.SetActive(isFriend);

					if(isFriend)
						friendsList.GridItems[i].RemoveFriendCallback = RemoveFriend;
					else
						friendsList.GridItems[i].AddFriendCallback = AddFriend;
				}
			}
		}

		public void PopulateSubpanels()
		{
			var fullFriendList = new List<SocialService.Friend>();

			SocialService.Instance.GetFriends((friends) =>
				{
					for(int i = 0; i < friends.Count; ++i)
						fullFriendList.Add(friends[i]);

					// Suggestions are requested only after friends arrive, so friends always come
					// first in the list. A failure at either step is logged and the list is not
					// refreshed.
					SocialService.Instance.GetSuggestedFriends((suggestedFriends) =>
						{
							for(int i = 0; i < suggestedFriends.Count; ++i)
								fullFriendList.Add(suggestedFriends[i]);

							friendsList.RefreshList(fullFriendList, () => 
								{
									OnFriendsListRefreshed();
								}, null, 0);
						}, (error) =>
						{
							D.Error(error);
						});
				}, (error)=>
				{
					D.Error(error);
				});
		}

		private void RemoveFriend(string friendId)
		{
			SocialService.Instance.RemoveFriend(friendId, ()=>
				{
					PopulateSubpanels();
				}, (error)=>
				{
					DialogModel.ShowTryAgainLaterDialog(error);
				});
		}

		private void AddFriend(string friendId)
		{
			SocialService.Instance.AddFriend(friendId, (canAdd) =>
				{
					// When canAdd is false, only the no-slots dialog is shown and the list is not
					// reloaded.
					if(!canAdd)
					{
						DialogModel.ShowGenericOkDialog("No Available Slots", "You don't have any more slots available!", "OK");
					}
					else
					{
						PopulateSubpanels();
					}
				}, (error)=>
				{
					DialogModel.ShowTryAgainLaterDialog(error);
				});
		}

		private void TryPurchaseSlot()
		{
			SocialService.Instance.BuyFriendSlot((enoughCurrency)=>
				{
					if(!enoughCurrency)
						DialogModel.ShowGenericOkDialog("Not Enough Currency", "You can't afford the purchase or you reached max allowance!", "OK");
					else
						PopulateSubpanels();
				}, (error)=>
				{
					DialogModel.ShowTryAgainLaterDialog(error);
				});
		}
		#region IAnimatablePanelFilterItem implementation
		public int FilterType { get; set; }
		public AnimatablePanel AnimatablePanel { get; set; }
		public void InitializeItem()
		{
		}
		/// <summary>
		/// Each activation reloads the list from SocialService through UpdateView.
		/// </summary>
		public void Activated()
		{
			UpdateView();
		}
		public void Deactivated()
		{
		}

		public void Animate(int state)
		{
			bool isActive = state == FilterType;

			if(isActive)
				Activated();
			else
				Deactivated();
			
			AnimatablePanel.Animate(!isActive);
		}
		#endregion
	}
}
