/*
 * Holds the data for one fighter level from a FighterLevels_DAL row. The row id becomes Level,
 * alongside an unlock cost, three mastery ids and a four-tier max HP bonus. The setters are
 * private, so code outside this class cannot change the values after construction.
 */
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class FighterLevelsDefinition
    {
        public FighterLevelsDefinition(FighterLevels_DAL dal)
        {
            Level = dal._id;
            UnlockCost = dal.cost;
            BasicAttackMasteryId = dal.basicAtkMastery;
            WazaAttackMasteryId = dal.wazaAtkMastery;
            RageDamageMasteryId = dal.rageDmgMastery;

            // The array length comes from ElementType.NumElementTypes (4), which matches the four
            // tier columns filled at indices 0 to 3.
            MaxHPBonus = new float[(int)ElementDefinition.ElementType.NumElementTypes];
            MaxHPBonus[0] = dal.maxHP_Tier1;
            MaxHPBonus[1] = dal.maxHP_Tier2;
            MaxHPBonus[2] = dal.maxHP_Tier3;
            MaxHPBonus[3] = dal.maxHP_Tier4;
        }

        public int Level { get; private set; }
        public int UnlockCost { get; private set; }
        public int BasicAttackMasteryId { get; private set; }
        public int WazaAttackMasteryId { get; private set; }
        public int RageDamageMasteryId { get; private set; }
        public float[] MaxHPBonus { get; private set; }
    }
}
