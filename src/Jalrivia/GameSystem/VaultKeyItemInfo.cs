/*
 * Grid data for one key item, copied from the inventory item at construction: its display name,
 * count and a sprite. The sprite name comes from the catalog entry for the item's product id,
 * which is looked up by indexer.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI.Helper;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
	public class VaultKeyItemInfo : InventoryItemInfo
	{
		public KeyContainerInventoryItem Container = null;
		public Sprite KeyImage = null;
		public string KeyName = string.Empty;
		public float Amount = 0;

		public VaultKeyItemInfo(KeyContainerInventoryItem container)
		{
			this.Container = container;
			this.KeyName = container.DisplayName;
			this.KeyImage = UIResourceService.Instance.GetItemImage(GameDataStore.Instance.CatalogMetaMap[container.ProductId].SpriteName);
			this.Amount = container.Count;
		}
	}
}
