/*
 * Grid data for one pack, copied at construction: the container, its count and a sprite whose name
 * comes from the catalog entry for its product id.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI.Helper;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
	public class VaultPackItemInfo : InventoryItemInfo
	{
		public PackContainerInventoryItem Container = null;
		public Sprite PackImage = null;
		public float Amount = 0;

		public VaultPackItemInfo(PackContainerInventoryItem container)
		{
			this.Container = container;
			this.PackImage = UIResourceService.Instance.GetItemImage(GameDataStore.Instance.CatalogMetaMap[container.ProductId].SpriteName);
			this.Amount = container.Count;
		}
	}
}
