/*
 * Holds one reward entry for a match result display: product id, sprite and amount, all read-only
 * after construction, plus a settable particle prefab and target. The two constructors differ only
 * in how the sprite is obtained.
 */
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class MatchResultItemInfo : InventoryItemInfo
    {
        private string id;
        public string ProductId
        {
            get { return id; }
        }

        private Sprite itemImage;
        public Sprite ItemImage
        {
            get { return itemImage; }
        }

        private int itemAmount;
        public int ItemAmount
        {
            get { return itemAmount; }
        }

		public MoveParticleToPos ParticleToSpawn { get; set; }
		public GameObject ParticleTarget;

        /// <summary>
        /// Resolves the sprite by name through UIResourceService when the entry is built, so the
        /// lookup happens once per entry.
        /// </summary>
        public MatchResultItemInfo(string productId, string spriteName, int quantity)
        {
            id = productId;
            itemImage = ZalviDor.Common.UIResourceService.Instance.GetItemImage(spriteName);
            itemAmount = quantity;
        }

        public MatchResultItemInfo(string productId, Sprite sprite, int quantity)
        {
            id = productId;
            itemImage = sprite;
            itemAmount = quantity;
        }

    }
}
