/*
 * Wraps one LoadingScreenTips_DAL row as a tip with a numeric id, a LocID string and a
 * description, copied without conversion.
 */
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class LoadingScreenTipsDefinition
    {
        public LoadingScreenTipsDefinition(LoadingScreenTips_DAL dal)
        {
            Id = dal._id;
            LocID = dal.locId;
            Description = dal.description;
        }

        public int Id { get; set; }
        public string LocID { get; set; }
        public string Description { get; set; }
    }
}
