/*
 * Holds one catalog entry's client-side display data, copied field by field from a
 * CatalogClientMetadata_DAL row without conversion. ProductId comes from the row's GOOGLEFU_ID
 * column and is the key the dojo reward and team definitions match against. Id is the separate
 * numeric column.
 */
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class CatalogMetadataDefinition
    {
        public CatalogMetadataDefinition (CatalogClientMetadata_DAL dal)
        {
            ProductId = dal.GOOGLEFU_ID;
            Id = dal._id;
            DisplayName = dal._displayName;
            Rarity = dal._rarity;
            FirstRewardImage = dal._firstRewardImage;
            SpriteName = dal._spriteName;
            FirstAmount = dal._firstAmount;
            GuaranteedItemText = dal._guaranteedItemText;
            GuaranteedAmount = dal._guaranteedAmount;
            PrefabName = dal._prefabName;
        }

        public int Id { get; set; }
        public string ProductId { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Kept as text here, unlike the integer rarity on cards and fighters.
        /// </summary>
        public string Rarity { get; set; }
        public string FirstRewardImage { get; set; }
        public string SpriteName { get; set; }
        public int FirstAmount { get; set; }
        public string GuaranteedItemText { get; set; }
        public int GuaranteedAmount { get; set; }
        public string PrefabName { get; set; }
    }
}
