/*
 * Contract for inventory access in which every operation is asynchronous and reports through
 * OnSuccess, through OnFail with a GameApiError, or through OnRetry, which gets the error and a
 * callback that repeats the request.
 */
using System;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
	public interface IInventoryAPI
	{
		/// <summary>
		/// Meant to be called before any other member.
		/// </summary>
		void Initialize(IInventoryItemFactory factory, IPlayer player, IRemoteCode remoteCode, IInventoryUpdater updater);
		/// <summary>
		/// ownerId picks either the player or one of its characters.
		/// </summary>
		void GetInventory(string ownerId, Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void GetPlayerInventory(Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void ConsumeInventoryItem(string ownerId, string targetId, int mode, uint count, StackableInventoryItem item, Action<ConsumableResponse> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void OpenContainer(string instanceId, Action<List<GrantResponse>> OnSuccess , Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void DiscardContainer(string instanceId, Action<string> OnSuccess , Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
	}
}
