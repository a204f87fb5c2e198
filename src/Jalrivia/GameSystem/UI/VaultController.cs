/*
 * Drives the vault screen. On activation it turns the player's slot inventory into one entry per
 * allowed slot, places the player's containers into those entries, and fills the slot and key
 * grids from the inventory. While enabled, it listens on Messenger for back presses, chest-unlock
 * requests, refresh requests and reward-panel dismissal. Any container that does not land on an
 * empty slot is discarded through the inventory service, and the inventory is then updated. Back
 * navigation depends on the view's current screen and, on the vault screen, on Model.Caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZalviDor.Common;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public class VaultController : BaseController 
	{
		public VaultView View { get; private set; }
		public VaultUnlockChestController UnlockChestController;

		public VaultModel Model { get; private set; }
		/// <summary>
		/// Read once in Awake and used as the loop bound in UpdateChestSlots. Because it is a
		/// float, a value of 3.5 still produces four slots (i = 0..3).
		/// </summary>
		private float MaxSlotNumber;
		private IInventoryAPI InventoryService;

		void Awake () 
		{
			Model = new VaultModel();
			View = GetComponent<VaultView>();
			InventoryService = ServiceLocator.Get<IInventoryAPI>();

			MaxSlotNumber = GameDataStore.Instance.ConstantsFloatMap[BalanceConstants.MAX_NUM_CHEST_SLOT].Value;
			// The grid reports refreshes to SlotItemGridRefreshed, which sets whether the slot
			// grid is active.
			View.VaultSlotItemGrid.GridRefreshed = SlotItemGridRefreshed;
        }

		protected override void OnEnable()
		{
			base.OnEnable();
			// Each listener added here is removed in OnDisable with the same name and handler, so
			// a disabled vault receives no messages.
			Messenger.AddListener(MessengerType.BackPressedMsg.ToString(), OnBackButtonPressed);
			Messenger.AddListener<ContainerInfo>(MessengerType.UnlockChestMsg.ToString(), OnVaultLockChestPressed);
			Messenger.AddListener(MessengerType.VaultSlotRefreshMsg.ToString(), OnVaultChestRefresh);
			Messenger.AddListener(MessengerType.RewardPanelDismissed.ToString(), OnRewardDismissed);

		}

		protected override void OnDisable()
		{
			base.OnDisable ();
			Messenger.RemoveListener(MessengerType.BackPressedMsg.ToString(), OnBackButtonPressed);
			Messenger.RemoveListener<ContainerInfo>(MessengerType.UnlockChestMsg.ToString(), OnVaultLockChestPressed);
			Messenger.RemoveListener(MessengerType.VaultSlotRefreshMsg.ToString(), OnVaultChestRefresh);
			Messenger.RemoveListener(MessengerType.RewardPanelDismissed.ToString(), OnRewardDismissed);
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}

		public override void Activate (bool wasInActive)
		{
			base.Activate (wasInActive);
			// Activate sets the background, rebuilds the slots and keys, returns to the vault
			// screen with the key grid hidden, and then shows the account info panel.
			Messenger.Broadcast(MessengerType.ShowBGTypeMsg.ToString(), EffectCanvas.eBackgroundType.Dojo);
            UpdateChestSlots();
			UpdateKeyList();
			View.SwitchScreen( VaultView.VaultScreen.VaultScreen );
			this.View.VaultKeyItemGrid.gameObject.SetActive(false);
			ViewManager.Instance.ShowPanel(PanelNames.PACCOUNTINFO, null);
		}

		private void UpdateChestSlots()
		{
			var chestSlots = new List<VaultSlotItemInfo>();
			// Every slot entry is built from the first matching item, slots[0].
			var slots = FightingService.Instance.PlayerInfo.Inventory.Value.FindByProductId<SlotInventoryItem>("SLOT-1000");
			bool isFirstLockSlot = true;

			// Hides the slot grid while its entries are rebuilt.
			SlotItemGridRefreshed(false);
			for (int i = 0; i < MaxSlotNumber; i++)
			{
				// With slots[0].Count = 3 and MaxSlotNumber = 6, i = 0 and 1 are SlotEmpty, i = 2
				// is the single SlotUnlock, and i = 3..5 are SlotLock.
				if (i < (slots[0].Count-1))
				{
					var slotInfo = new VaultSlotItemInfo(VaultSlotItemInfo.VaultSlotState.SlotEmpty);
					slotInfo.SetSlot(slots[0]);
					chestSlots.Add(slotInfo);
				}
				else if (isFirstLockSlot)
				{
					var slotInfo = new VaultSlotItemInfo(VaultSlotItemInfo.VaultSlotState.SlotUnlock);
					slotInfo.SetSlot(slots[0]);
					chestSlots.Add(slotInfo);
					isFirstLockSlot = false;
				}
				else
				{
					var slotInfo = new VaultSlotItemInfo(VaultSlotItemInfo.VaultSlotState.SlotLock);
					slotInfo.SetSlot(slots[0]);
					chestSlots.Add(slotInfo);
				}
			}
            // UpdateChests changes the states of these entries in place, so it must run before the
            // list is handed to the grid.
            UpdateChests(chestSlots);
			View.VaultSlotItemGrid.RefreshList<VaultSlotItemInfo>( chestSlots, () => { }, null, 0);
		}

		private void UpdateKeyList()
		{
			var keyList = new List<VaultKeyItemInfo>();
			var keys = FightingService.Instance.PlayerInfo.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();
			// Adds up Count across every key item, so the label shows the total number of keys
			// rather than the number of key types.
			uint keyQuantity = default(uint);

			for(int i = 0; i < keys.Count; i++)
			{
				var keyInfo = new VaultKeyItemInfo(keys[i]);
				keyList.Add(keyInfo);
				keyQuantity += keys[i].Count;
			}

		   View.VaultKeyItemGrid.RefreshList<VaultKeyItemInfo>(keyList, () => { }, null, -1);
		   View.TotalKeyQuantity.text = keyQuantity.ToString();
		}

        /// <summary>
        /// Update the state of the chests and discard the open chest.
        /// </summary>
        /// <param name="slotItems">All the slots in the vault.</param>
        private void UpdateChests(List<VaultSlotItemInfo> slotItems)
        {
			// Containers are matched to slots by index. Container i fills slot i only when that
			// slot is SlotEmpty. For example, with two empty slots and three containers, container
			// 2 meets the SlotUnlock entry and is discarded.
			var chests = FightingService.Instance.PlayerInfo.Containers;
            List<TimeLockedContainerInventoryItem> openChests = new List<TimeLockedContainerInventoryItem>();
            for (int i = 0; i < chests.Count; i++)
            {
                if (i < slotItems.Count && slotItems[i].State == VaultSlotItemInfo.VaultSlotState.SlotEmpty)
                {
                    // The remaining time is measured against the current UTC time. Zero or less
                    // marks the chest as unlocked.
                    int countdown = chests[i].ContainerInventoryItem.GetSecondsRemaining(System.DateTime.UtcNow);
                    if (countdown <= 0)
                    {
                        slotItems[i].SetState(VaultSlotItemInfo.VaultSlotState.ChestUnlock);
                        slotItems[i].SetContainer(chests[i]);
                    }
                    else
                    {
                        slotItems[i].SetState(VaultSlotItemInfo.VaultSlotState.ChestLock);
                        slotItems[i].SetContainer(chests[i]);
                    }
                }
                else
                {
                    openChests.Add(chests[i].ContainerInventoryItem);
                }
            }
            // The inventory is updated once, and only if at least one discard was requested.
            bool isInventoryUpdated = false;
            for (int i = 0; i < openChests.Count; i++)
            {
                DiscardChest(openChests[i].InstanceId);
                isInventoryUpdated = true;
            }

            if (isInventoryUpdated)
            {
                UpdateInventory();
            }
		}

        /// <summary>
        /// Discards the open chest by calling InventoryAPI.
        /// </summary>
        /// <param name="intanceId">the intance id of the opened chest.</param>
		private void DiscardChest (string intanceId)
		{
            // On success it only logs. A plain error shows a try-again-later dialog. A retryable
            // error shows a try-again dialog wired to the retry callback and returns true.
            InventoryService.DiscardContainer (intanceId, (onSuccess) => {
                D.Log("Discard a chest!");
            }, error => {
                DialogModel.ShowTryAgainLaterDialog(error.ErrorMessage);
            }, (error, retryCallback) => {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
		}
        /// <summary>
        ///  Updates the inventory by calling FightingService
        /// </summary>
        private void UpdateInventory()
        {
            // Both callbacks are empty, so neither the result nor an error is handled here.
            FightingService.Instance.UpdateInventory(() => {}, error => {});
        }
        /// <summary>
        /// Hides or shows the slot grid.
        /// </summary>
        /// <param name="isEnabled">to hide or show the slot</param>
        private void SlotItemGridRefreshed (bool isEnabled)
		{
			View.VaultSlotItemGrid.gameObject.SetActiveSafe (isEnabled);
		}

		public void OnBackButtonPressed()
		{
			// From the vault screen, back leaves to whichever panel Model.Caller names. From the
			// unlock and open-chest screens it steps back one screen, and any other screen is
			// ignored.
			switch (View.currentScreen)
			{
				case VaultView.VaultScreen.VaultScreen:
					switch(this.Model.Caller)
					{
						case VaultModel.eCaller.MainMenu:
							ViewManager.Instance.ShowPanel(PanelNames.PMAINMENU, true);
                            break;
						case VaultModel.eCaller.DojoChallenge:
							// The map's mode is set in the callback that receives the shown panel,
							// once the panel is shown.
							ViewManager.Instance.ShowPanel(PanelNames.PMAP, true, (mapPanel) =>
                            {
                                var map = mapPanel.GetComponent<MapController>();
								map.Model.Mode = ZalviDor.Common.BattleContext.FightOrigin.DojoChallenge;
                            });
							break;
					}
					break;
				case VaultView.VaultScreen.UnlockChestScreen:
					View.SwitchScreen(VaultView.VaultScreen.VaultScreen);
					break;
				case VaultView.VaultScreen.OpenChestScreen:
					View.SwitchScreen(VaultView.VaultScreen.UnlockChestScreen);
					break;
			}
		}

		/// <summary>
		/// Shows or hides the key grid. Activate always starts with it hidden.
		/// </summary>
		public void OnKeyInventoryEnabledPressed(bool enable)
		{
			View.VaultKeyItemGrid.gameObject.SetActive(enable);
		}
		 
		private void OnVaultLockChestPressed(ContainerInfo container)
		{
			// Switches to the unlock screen first, then has the unlock controller build its view
			// for the chosen container.
			View.SwitchScreen( VaultView.VaultScreen.UnlockChestScreen );
			UnlockChestController.Create(container);
		}

		/// <summary>
		/// Performs the same rebuild as Activate, without changing the background or showing the
		/// account panel.
		/// </summary>
		private void OnVaultChestRefresh()
		{
			UpdateChestSlots();
			UpdateKeyList();
			View.SwitchScreen( VaultView.VaultScreen.VaultScreen );
		}

        private void OnRewardDismissed()
        {
            // Dismissing a reward triggers a full slot and key refresh.
            OnVaultChestRefresh();
        }
    }
}
