/*
 * Wraps one Fragment_DAL row: a numeric id, a fighter metadata id, a count, and a product id taken
 * from the row's GOOGLEFU_ID column.
 */
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class FragmentDefinition
    {
        public FragmentDefinition(Fragment_DAL dal)
        {
            Id = dal._id;
            FighterMetadataId = dal.fighterMetadataId;
            Count = dal.count;
            ProductId = dal.GOOGLEFU_ID;
        }

        public int Id { get; set; }
        public int FighterMetadataId { get; set; }
        public int Count { get; set; }
        public string ProductId { get; set; }
    }
}
