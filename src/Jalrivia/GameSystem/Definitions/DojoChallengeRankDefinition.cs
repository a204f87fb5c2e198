/*
 * Maps one DojoChallengeRank_DAL row onto a rank record: an id string, an MMR span from MMRStart
 * to MMREnd, and the image and name used to show it. Values are copied without checks, so nothing
 * here ensures MMRStart is below MMREnd.
 */
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class DojoChallengeRankDefinition
    {
        public string Id;
        public int MMRStart;
        public int MMREnd;
        public string ImageName;
        public string RankName;

        public DojoChallengeRankDefinition(DojoChallengeRank_DAL dal)
        {
            Id = dal.GOOGLEFU_ID;
            MMRStart = dal._mmrStart;
            MMREnd = dal._mmrEnd;
            ImageName = dal._imageName;
            RankName = dal._rankName;
        }
    }
}
