/*
 * Holds one dojo challenge team row: a level, a rating span, the points required and a dojo key
 * product id. GetCatalogDefinition finds the catalog entry whose ProductId equals DojoKey in the
 * GameDataStore singleton's catalog map. It calls D.Error and returns null when none matches.
 */
using System.Linq;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class DojoChallengeTeamDefinition
    {
        public DojoChallengeTeamDefinition(DojoChallengeTeam_DAL dal)
        {
            Level = dal.level;
            RatingStart = dal.ratingStart;
            RatingEnd = dal.ratingEnd;
            RequiredPoints = dal.requiredPoints;
            DojoKey = dal.dojoKey;
        }

        public int Level { get; set; }
        public int RatingStart { get; set; }
        public int RatingEnd { get; set; }
        public int RequiredPoints { get; set; }
        public string DojoKey { get; set; }

        public CatalogMetadataDefinition GetCatalogDefinition()
        {
            CatalogMetadataDefinition cmd = GameDataStore.Instance.CatalogMetaMap.Values.FirstOrDefault(y => y.ProductId == DojoKey);
            if (cmd == null)
            {
                D.Error("Attempt to get reward definition for {0} failed", DojoKey);
            }
            return cmd;
        }
    }
}
