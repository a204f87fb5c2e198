/*
 * Per-item-class factories that PlayfabInventoryItemFactory selects. Each Create makes an empty
 * item of one InventoryItem subclass, and each Initialize fills that item from a PlayFab
 * ItemInstance, looking up the product in the catalog with the matching product type. The
 * stackable kinds pass the remaining uses, which default to 1, while the fighter factory passes
 * none.
 */
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.GameSystem.UIController;
using Jalrivia.GameSystem.DataAccess;
using BattleCore;
using Jalrivia.Common;

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
	public class CardInventoryItemFactory : InventoryItemFactory
	{
		public CardInventoryItemFactory() { }

		public override InventoryItem Create()
		{
			return new CardInventoryItem();
		}

		/// <summary>
		/// The as cast expects input to come from this factory's Create; the catalog lookup is
		/// typed to CardProduct.
		/// </summary>
		public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
		{
			(input as CardInventoryItem).Initialize(item.ItemInstanceId, GetRemainingUses(item), GetCustomData(item), catalog.FindProductWithId<CardProduct>(item.ItemId));
		}
	}

	public class ContainerInventoryItemFactory : InventoryItemFactory
	{
		public ContainerInventoryItemFactory() { }

		public override InventoryItem Create()
		{
			return new ContainerInventoryItem();
		}

		/// <summary>
		/// Plain, key and pack containers all look up a Container product; only the subclass they
		/// create differs.
		/// </summary>
		public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
		{
			(input as ContainerInventoryItem).Initialize(item.ItemInstanceId, GetRemainingUses(item), GetCustomData(item), catalog.FindProductWithId<Container>(item.ItemId));
		}
	}

	public class FighterInventoryItemFactory : InventoryItemFactory
	{
		public FighterInventoryItemFactory() { }

		public override InventoryItem Create()
		{
			return new FighterInventoryItem();
		}

		/// <summary>
		/// Fighters are not stacked, so no remaining uses are read.
		/// </summary>
		public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
		{
			(input as FighterInventoryItem).Initialize(item.ItemInstanceId, GetCustomData(item), catalog.FindProductWithId<FighterProduct>(item.ItemId));
		}
	}

	public class FragmentInventoryItemFactory : InventoryItemFactory
	{
		public FragmentInventoryItemFactory() { }

		public override InventoryItem Create()
		{
			return new FragmentInventoryItem();
		}

		public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
		{
			(input as FragmentInventoryItem).Initialize(item.ItemInstanceId, GetRemainingUses(item), GetCustomData(item), catalog.FindProductWithId<FragmentProduct>(item.ItemId));
		}
	}

    public class KeyContainerInventoryItemFactory : InventoryItemFactory
    {
        public KeyContainerInventoryItemFactory() { }

        public override InventoryItem Create()
        {
            return new KeyContainerInventoryItem();
        }

        /// <summary>
        /// KeyContainerInventoryItem.Initialize also reads the tier from GameDataStore, so that
        /// store must be loaded before these items are built.
        /// </summary>
        public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
        {
            (input as KeyContainerInventoryItem).Initialize(item.ItemInstanceId, GetRemainingUses(item), GetCustomData(item), catalog.FindProductWithId<Container>(item.ItemId));
        }
    }

    public class PackContainerInventoryItemFactory : InventoryItemFactory
    {
        public PackContainerInventoryItemFactory() { }

        public override InventoryItem Create()
        {
            return new PackContainerInventoryItem();
        }

        public override void Initialize(InventoryItem input, PlayFab.ClientModels.ItemInstance item, ICatalog catalog)
        {
            (input as PackContainerInventoryItem).Initialize(item.ItemInstanceId, GetRemainingUses(item), GetCustomData(item), catalog.FindProductWithId<Container>(item.ItemId));
        }
    }
}
