/*
 * Holds one featured store entry copied column by column from a FeaturedStores_DAL row, with no
 * parsing or validation. It ties a product id to the names, sprites, price, purchase limit,
 * fighter id and ordering number that present it.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class FeaturedStoresDefinition
    {
        public FeaturedStoresDefinition(FeaturedStores_DAL dal)
        {
            Id = dal._id;
            ProductId = dal.productId;
            FeaturedName = dal.featuredName;
            Description = dal.description;
            PurchaseLimit = dal.purchaseLimit;
            ItemSpriteName = dal.itemSpriteName;
            FeaturedSpriteName = dal.featuredSpriteName;
            FighterId = dal.fighterId;
            IsDefault = dal.isDefault;
            Price = dal.price;
            AlwaysOn = dal.alwaysOn;
            Order = dal.order;
        }

        public int Id { get; set; }
        public string FeaturedName { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public int PurchaseLimit { get; set; }
        public string ItemSpriteName { get; set; }
        public string FeaturedSpriteName { get; set; }
        public int FighterId { get; set; }
        /// <summary>
        /// Unlike the boolean flags parsed in other definitions, IsDefault stays raw text and
        /// AlwaysOn stays a plain integer, so callers must interpret them.
        /// </summary>
        public string IsDefault { get; set; }
        public int Price { get; set; }
        public int AlwaysOn { get; set; }
        public int Order { get; set; }
    }
}
