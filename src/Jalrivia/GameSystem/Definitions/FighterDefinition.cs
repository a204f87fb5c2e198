/*
 * Builds a fighter record from a Fighter_DAL row: identity, display names, rarity, starting
 * health, portraits, element, two stats, an unlock flag and combat numbers. The element and unlock
 * flag text columns are parsed here, and the two tap-combo collections are turned into arrays.
 * Only the element parse is guarded, so a bad element leads to a D.Warn call while construction
 * carries on.
 */
using System;
using System.Linq;


using Jalrivia.GameSystem.DataAccess.DAL;

using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
    public class FighterDefinition
    {
        public FighterDefinition(Fighter_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            DisplayNameShort = dal.displayNameShort;
            DisplayNameLong = dal.displayNameLong;
            InGameId = dal.inGameId;
            CostumeId = dal.costumeId;
            Rarity = dal.rarity;
            Health = dal.startHealth;
            MasteriesTemplateId = dal.masteriesTemplateId;
            SmallPortraitName = dal.smallPortraitName;
            FullPortraitName = dal.fullPortraitName;

            try
            {
                // If parsing fails, Element keeps its default of 0, which is Earth, not None. A
                // fighter with a misspelled element therefore reads as Earth.
                Element = (ElementDefinition.ElementType)Enum.Parse(typeof(ElementDefinition.ElementType), dal.elementType);
            }
            catch
            {
                D.Warn(string.Format("Element Type not found in enum: {0} for fighter {1}", dal.elementType, dal.name));
            }

            Stat2 = dal.fighterStat2;
            Stat3 = dal.fighterStat3;

            bool canUnlock = false;
            // Any text other than true or false in any case, including null, leaves Unlockable
            // false.
            bool.TryParse(dal.unlockable, out canUnlock);
            Unlockable = canUnlock;

            Description = dal.description;

            // ToArray gives the definition arrays of its own. A null combo column throws here and
            // stops construction.
            ShortRangeTapCombo = dal.shortRangeTapCombo.ToArray();
            LongRangeTapCombo = dal.longRangeTapCombo.ToArray();
            HoldDamage = dal.holdDamage;
            RageArtDamage = dal.rageArtDamage;
            RageArtTriggerThreshold = dal.rageArtTriggerThreshold;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayNameShort { get; set; }
        public string DisplayNameLong { get; set; }
        public int InGameId { get; set; }
        public int CostumeId { get; set; }
        public int Rarity { get; set; }
        public int Health { get; set; }
        public int MasteriesTemplateId { get; set; }

        public string SmallPortraitName {get; set;}
        public string FullPortraitName {get; set;}
        public ElementDefinition.ElementType Element { get; set; }
        public int Stat2 { get; set; }
        public int Stat3 { get; set; }
        public bool Unlockable { get; set; }

        public string Description { get; set; }

        public float[] ShortRangeTapCombo { get; set; }
        public float[] LongRangeTapCombo { get; set; }
        public float HoldDamage { get; set; }
        public float RageArtDamage { get; set; }
        public float RageArtTriggerThreshold { get; set; }
    }
}
