/*
 * Builds the friends grid. RefreshList clears it, adds a no-friends entry when the list is empty,
 * then adds a buy-slot entry, and then lets the base grid add one FriendsListElement per friend.
 * Friend entries forward add or remove clicks as the friend's playerId. The buy-slot entry shows
 * the available slot count and the price, and forwards buy clicks through a callback copied from
 * the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Services;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Base;
using UI.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Managers;

using Jalrivia.GameSystem.Model;

namespace Jalrivia.GameSystem.UI
{
	public class BuyFriendsListElement : FriendsListElement
	{
		public Action BuyFriendSlotCallback;
		public Button BuyFriendSlotButton;
		public Text FriendsSlotsCost;
		public Text FriendsSlotsCount;

		private bool IsInitialized = false;

		public override void Initialize()
		{
			FriendInfo = GridObject as SocialService.Friend;
			FriendsSlotsCount.text = SocialService.Instance.GetAvailableFriendSlot().ToString();

			// The offer lookup and listener add run on the first call only, while the slot count
			// is refreshed on every call, so repeated Initialize calls never stack click listeners
			// on the button.
			if(!IsInitialized)
			{
				// The price shown is the "HC" entry of the first player offer whose product id is
				// "FRIEND-1000".
				var slotPrice = FightingService.Instance.PlayerInfo.Offers.FirstOrDefault(o => { return o.Product.ProductId == "FRIEND-1000"; });
				FriendsSlotsCost.text = slotPrice.Pricepoints["HC"].ToString();
				BuyFriendSlotButton.onClick.AddListener(BuyFriendSlot);
				IsInitialized = true;
			}
		}

		private void BuyFriendSlot()
		{
			if(BuyFriendSlotCallback != null)
				BuyFriendSlotCallback();

			FriendsSlotsCount.text = SocialService.Instance.GetAvailableFriendSlot().ToString();
		}
	}

	public class FriendsListElement : FillableGridItem
	{
		public SocialService.Friend FriendInfo;
		public CharacterInfoWidget CharacterInfo;

		public Action<string> AddFriendCallback;
		public Action<string> RemoveFriendCallback;

		public Button AddFriendButton;
		public Button RemoveFriendButton;
		public Text FriendName;
		public Text FriendRank;

		public override void Initialize()
		{
			base.Initialize();

			FriendInfo = GridObject as SocialService.Friend;

			// Grid objects that are not a Friend leave FriendInfo null, and such items get no
			// texts and no click listeners.
			if(FriendInfo != null)
			{
				CharacterInfo.FighterInfo = FriendInfo.fighter;
				FriendName.text = FriendInfo.name;
				FriendRank.text = FriendInfo.level.ToString();

				AddFriendButton.onClick.AddListener(AddFriend);
				RemoveFriendButton.onClick.AddListener(RemoveFriend);
			}
		}

		private void AddFriend()
		{
			if(AddFriendCallback != null)
				AddFriendCallback(FriendInfo.playerId);
		}

		private void RemoveFriend()
		{
			if(RemoveFriendCallback != null)
				RemoveFriendCallback(FriendInfo.playerId);
		}
	}

	public class FriendsListView : FillableGrid<FriendsListElement>, IAnimatablePanelFilterItem
	{
		public BuyFriendsListElement BuyFriendSlotPrefab;
		public FriendsListElement NoFriendsSlotPrefab;

		[HideInInspector]
		public Action BuyFriendSlotCallback;

		public override void RefreshList<ObjectType>(List<ObjectType> objects, Action onRefreshComplete, FriendsListElement gridItemPrefab = null, int fillCount = -1, bool clearGrid = true)
		{
			ClearGrid();
			GridItems.Clear();

			// With an empty list the grid ends up with two entries: the no-friends item, then the
			// buy-slot item.
			if(objects.Count <= 0)
				AddItem(NoFriendsSlotPrefab);

			AddItem(BuyFriendSlotPrefab);
			// The buy-slot item is read as the last GridItems entry, which relies on AddItem
			// appending, and it is the only item initialized here.
			GridItems[GridItems.Count - 1].Initialize();
			(GridItems[GridItems.Count - 1] as BuyFriendsListElement).BuyFriendSlotCallback = BuyFriendSlotCallback;

			// clearGrid is passed as false because the grid was already cleared above, and the
			// caller's clearGrid value is not used.
			base.RefreshList(objects, onRefreshComplete, gridItemPrefab, fillCount, false);
		}

		#region IAnimatablePanelItem implementation

		public int FilterType { get; set; }
		public AnimatablePanel AnimatablePanel { get; set; }

		public void InitializeItem()
		{
		}

		public void Activated()
		{
		}

		public void Deactivated()
		{
		}

		#endregion

		#region IAnimatablePanelFilterItem implementation

		public void Animate(int state)
		{
			// Example: with FilterType 2, state 2 calls Activated and passes false to
			// AnimatablePanel.Animate, while any other state calls Deactivated and passes true.
			// Both handlers are empty here.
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
