using System;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
	/// <summary>
	/// Makes an inventory item from the backend's item instance, or refills one in place.
	/// </summary>
	public interface IInventoryItemFactory
	{
		InventoryItem Create(ItemInstance item);
		void Update(InventoryItem inventoryItem, ItemInstance item);
	}

	/// <summary>
	/// Hands inventory updates pushed by the server (owner id, JSON list of item instances) to one callback.
	/// </summary>
	public interface IInventoryUpdater
	{
		void RegisterUpdateCallback(Action<string, string> callback);
	}
}
