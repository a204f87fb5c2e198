/*
 * Turns a Consumable_DAL row into a consumable record. The type text is parsed into the nested
 * eConsumableType enum and the other columns are copied unchanged.
 */
using System;
using System.Text;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class ConsumableDefinition
    {
        public ConsumableDefinition(Consumable_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            ImageName = dal.imageName;
            // Spaces are removed before parsing, so "Team Healing" becomes TeamHealing. Other
            // unknown text throws, and a null type throws before parsing starts.
            ConsumableType = (eConsumableType)Enum.Parse(typeof(eConsumableType), dal.consumableType.Replace(" ", string.Empty));
            ConsumableValue = dal.consumableValue;
            ProductId = dal.productId;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageName {get; set;}
        public eConsumableType ConsumableType { get; set; }
        public int ConsumableValue { get; set; }
        public string ProductId { get; set; }

        public enum eConsumableType
        {
            None = -1,
            Healing = 0,
            TeamHealing,
            Rune,
            Ressurection,
            TimedXP,
            /// <summary>
            /// Equals the number of real types (5).
            /// </summary>
            NumConsumableTypes
        }
    }
}
