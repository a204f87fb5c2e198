/*
 * Describes one dojo challenge reward band read from a DojoChallengeRewards_DAL row: level and
 * rate-difference spans, a reward type, and win and loss reward product ids. GetCatalogDefinition
 * resolves the win reward to its catalog entry through the GameDataStore singleton, so that
 * store's catalog map must be filled before it is called.
 */
using System;
using System.Linq;

using Jalrivia.GameSystem.DataAccess.DAL;
using ZalviDor.Common;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
    public class DojoChallengeRewardsDefinition
    {
        public string Id;
        public int LevelStart;
        public int LevelEnd;
        public int RateDifferenceStart;
        public int RateDifferenceEnd;
        public eDojoChallengeRewardType RewardType;
        public string RewardWin;
        public string RewardLoss;

        public DojoChallengeRewardsDefinition(DojoChallengeRewards_DAL dal)
        {
            Id = dal.GOOGLEFU_ID;
            // IsDefined needs an exact, case-sensitive member name, so text such as "1" or "Tiny"
            // falls back to tiny rather than reaching Enum.Parse. A null _type throws.
            RewardType = (Enum.IsDefined(typeof(eDojoChallengeRewardType), dal._type) == false) ? eDojoChallengeRewardType.tiny : (eDojoChallengeRewardType)Enum.Parse(typeof(eDojoChallengeRewardType), dal._type);
            LevelStart = dal._levelStart;
            LevelEnd = dal._levelEnd;
            RateDifferenceStart = dal._rateDifferenceStart;
            RateDifferenceEnd = dal._rateDifferenceEnd;
            RewardWin = dal._rewardWin;
            RewardLoss = dal._rewardLoss;
        }

        public CatalogMetadataDefinition GetCatalogDefinition()
        {
            // A linear scan over all catalog entries, and only RewardWin is looked up. When
            // several entries share a product id, the first in the map's enumeration order wins.
            CatalogMetadataDefinition cmd = GameDataStore.Instance.CatalogMetaMap.Values.FirstOrDefault(y => y.ProductId == RewardWin);
            if (cmd == null)
            {
                // On no match D.Error is called with the product id and null is returned, so
                // callers must check the result.
                D.Error("Attempt to get reward definition for {0} failed", RewardWin);
            }
            return cmd;
        }
    }
}
