/*
 * Builds an in-memory card record from a Card_DAL row. Numeric and text columns are copied
 * directly, the category text becomes a CardCategory value, and the two flag columns become
 * booleans. The nested CardCategory enum lists the card kinds, and GetCategoryStringLower returns
 * the category as lowercase text.
 */
using System;
using UnityEngine;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class CardDefinition
    {
        public CardDefinition (Card_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            InGameId = dal.inGameId;
            Rarity = dal.rarity;
            FighterId = dal.fighterId;
            ImageName = dal.imageName;
            Level = dal.rarity;
            // Enum.Parse matches the text to a member name case-sensitively, and it also accepts a
            // numeric string. Any other text, or null, throws, so a bad row stops construction.
            Category = (CardCategory)Enum.Parse(typeof(CardCategory), dal.cardCategory);
            CoolDownUnits = dal.coolDownUnits;
            Damage = dal.damage;
            ScriptName = dal.scriptName;
            ExchangeBundle = dal.exchangeBundle;

            bool isInitial = false;
            // TryParse accepts "true" or "false" in any case. Anything else, including empty or
            // null, leaves isInitial false, so a missing flag reads as not initial.
            bool.TryParse(dal.isInitial, out isInitial);
            IsInitial = isInitial;

            bool isDisplayed = false;
            bool.TryParse(dal.isDisplayed, out isDisplayed);
            IsDisplayed = isDisplayed;

            craftCost = dal.craftCost;
        }

        public int Id { get; set; }
        public int Level { get; set; }
        public string Name { get; set; }
        public int InGameId { get; set; }
        public int Rarity { get; set; }
        public int FighterId { get; set; }
        public string ImageName { get; set; }
        public CardCategory Category { get; set; }
        public int CoolDownUnits { get; set; }
        public int Damage { get; set; } 
        public string ScriptName { get; set; }
        public string ExchangeBundle { get; set; }
        public bool IsInitial { get; set; }
        public bool IsDisplayed { get; set; }
        public int craftCost { get; set; }
        /// <summary>
        /// GuardBreak becomes "guardbreak". ToLower uses the current culture's lowercase rules.
        /// </summary>
        public string GetCategoryStringLower()
        {
            return Category.ToString().ToLower();
        }

        public enum CardCategory
        {
            None = -1,
            GuardBreak = 0,
            Strike = 1,
            Crumple = 2,
            Launcher = 3,
            Throw = 4,
            /// <summary>
            /// Equals the number of real categories (5), since the members run from 0 without gaps.
            /// </summary>
            NumElementTypes
        }
    }
}
