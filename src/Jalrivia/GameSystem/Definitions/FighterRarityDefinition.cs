/*
 * Copies one FighterRarity_DAL row into a record keyed by rarity id. It holds the knocked-out
 * time, HP regeneration rate and display name for that rarity, with no conversion.
 */
using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
    public class FighterRarityDefinition
    {
        public FighterRarityDefinition(FighterRarity_DAL dal)
        {
            Id = dal._id;
            KnockedOutTime = dal.knockedOutTime;
            HpRegenRate = dal.hpRegenRate;
            RarityName = dal.rarityName;
        }

        public int Id { get; set; }
        public int KnockedOutTime { get; set; }
        public int HpRegenRate { get; set; }
        public string RarityName { get; set;}
    }
}
