/*
 * These factories map backend item instances to typed inventory items, one factory per item kind.
 * Create makes the kind's empty item class. Initialize casts the given item back to that class and
 * fills it from the server ItemInstance: the instance id, the custom data, and a kind-dependent
 * value (a remaining-use count, nothing for fighters, or the purchase date for time-locked
 * containers). The product comes from the catalog by ItemId, asked for as the kind's own product
 * class. GetRemainingUses and GetCustomData are helpers of the base InventoryItemFactory.
 */
#region

using Jalrivia.Shared.GameAPIService.StoreAPI;
using PlayFab.ClientModels;
using UnityEngine;

#endregion

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
	#region InventoryItemFactory Implementations

	/// <summary>
	/// Create returns an empty item and Initialize fills it from the server ItemInstance and the
	/// catalog product matched by ItemId. Input must be the type this factory's Create returned;
	/// otherwise the as-cast gives null and the Initialize call throws NullReferenceException.
	/// </summary>
	public class CardFactory : InventoryItemFactory
	{
		/// <summary>
		/// Each call gives a new, empty item that holds no instance data until Initialize is run on
		/// it.
		/// </summary>
		public override InventoryItem Create()
		{
			return new CardInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			CardInventoryItem cardItem = input as CardInventoryItem;
			// The remaining-use count from the server instance becomes the card's count, and the
			// product is looked up by ItemId.
			cardItem.Initialize(item.ItemInstanceId,
			                    GetRemainingUses(item),
			                    GetCustomData(item),
			                    catalog.FindProductWithId<CardProduct>(item.ItemId));
		}
	}

	public class FighterFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new FighterInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			// Fighters take no use count, unlike the other factories here.
			FighterInventoryItem fighterItem = input as FighterInventoryItem;
			// The catalog is asked for a FighterProduct, so the item receives its product typed
			// for fighters.
			fighterItem.Initialize(item.ItemInstanceId,
			                       GetCustomData(item),
			                       catalog.FindProductWithId<FighterProduct>(item.ItemId));
		}
	}

	public class FragmentFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new FragmentInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			FragmentInventoryItem fragmentItem = input as FragmentInventoryItem;
			// Fragments carry a use count like cards. The count and the custom data both come from
			// the same ItemInstance through the base class helpers.
			fragmentItem.Initialize(item.ItemInstanceId,
			                        GetRemainingUses(item),
			                        GetCustomData(item),
			                        catalog.FindProductWithId<FragmentProduct>(item.ItemId));
		}
	}

	public class PowerupFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new PowerupInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			PowerupInventoryItem powerupItem = input as PowerupInventoryItem;
			// The product is requested as PowerupProduct. TimedPowerupFactory below requests
			// TimedPowerupProduct for its items instead.
			powerupItem.Initialize(item.ItemInstanceId,
			                       GetRemainingUses(item),
			                       GetCustomData(item),
			                       catalog.FindProductWithId<PowerupProduct>(item.ItemId));
		}
	}

	public class TimedPowerupFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new TimedPowerupInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			// The product is requested as TimedPowerupProduct, so the overload that also sets the
			// duration is chosen.
			TimedPowerupInventoryItem powerupItem = input as TimedPowerupInventoryItem;
			powerupItem.Initialize(item.ItemInstanceId,
			                       GetRemainingUses(item),
			                       GetCustomData(item),
			                       catalog.FindProductWithId<TimedPowerupProduct>(item.ItemId));
		}
	}

	public class SlotFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new SlotInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			SlotInventoryItem slotItem = input as SlotInventoryItem;
			// Slots follow the counted pattern: id, remaining uses, custom data, and a
			// SlotProduct.
			slotItem.Initialize(item.ItemInstanceId,
			                    GetRemainingUses(item),
			                    GetCustomData(item),
			                    catalog.FindProductWithId<SlotProduct>(item.ItemId));
		}
	}

	public class TimeLockedContainerFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new TimeLockedContainerInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			// PurchaseDate is a nullable DateTime in the PlayFab client model, so .Value throws
			// InvalidOperationException when the instance carries no purchase date.
			TimeLockedContainerInventoryItem container = input as TimeLockedContainerInventoryItem;
			// The purchase date replaces a use count for this item type.
			container.Initialize(item.ItemInstanceId,
			                     item.PurchaseDate.Value,
			                     GetCustomData(item),
			                     catalog.FindProductWithId<TimeLockedContainer>(item.ItemId));
		}
	}

	/// <summary>
	/// This container factory and the two after it differ only in item and product class
	/// (Container, PackContainer, KeyContainer), and each of them passes the remaining-use count.
	/// </summary>
	public class ContainerFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new ContainerInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			ContainerInventoryItem container = input as ContainerInventoryItem;
			container.Initialize(item.ItemInstanceId,
			                     GetRemainingUses(item),
			                     GetCustomData(item),
			                     catalog.FindProductWithId<Container>(item.ItemId));
		}
	}

	public class PackContainerFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new PackContainerInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			PackContainerInventoryItem packContainer = input as PackContainerInventoryItem;
			packContainer.Initialize(item.ItemInstanceId,
			                         GetRemainingUses(item),
			                         GetCustomData(item),
			                         catalog.FindProductWithId<PackContainer>(item.ItemId));
		}
	}

	public class KeyContainerFactory : InventoryItemFactory
	{
		public override InventoryItem Create()
		{
			return new KeyContainerInventoryItem();
		}

		public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
		{
			KeyContainerInventoryItem keyContainer = input as KeyContainerInventoryItem;
			// Unlike the other container factories, the product is requested as KeyContainer, so
			// the item gets the catalog entry typed as that class.
			keyContainer.Initialize(item.ItemInstanceId,
			                        GetRemainingUses(item),
			                        GetCustomData(item),
			                        catalog.FindProductWithId<KeyContainer>(item.ItemId));
		}
	}

	#endregion
}
