/*
 * Defines an element and its ratio toward each element, built from an Element_DAL row. The
 * constructor stores each per-element column divided by DamageMultiplier in Ratios, indexed by
 * ElementType, and GetDamageDifferential multiplies the value back. The image methods turn the
 * stored icon names into sprites through the UIResourceService singleton. The static helpers look
 * up a fighter's element in GameDataStore.ElementMap by its integer value.
 */
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;
using UnityEngine;

using ZalviDor.Common;

namespace Jalrivia.GameSystem.Definitions
{
    public class ElementDefinition
    {
        /// <summary>
        /// Covers only the four real elements, so indexing it with None or NumElementTypes throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<ElementType, string> ElementCurrencyMap = new Dictionary<ElementType, string>()
        {
            {ElementType.Earth, "EC"},
            {ElementType.Fire, "FC"},
            {ElementType.Lightning, "LC"},
            {ElementType.Water, "WC"}
        };

        public const float DamageMultiplier = 100.0f;

        public ElementDefinition(Element_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            // The row's name must exactly match an ElementType member, or Enum.Parse throws.
            Element = (ElementType)Enum.Parse(typeof(ElementType), dal.name);
            // The length is NumElementTypes (4), one slot per real element. The column order does
            // not matter because SetRatio indexes by element.
            Ratios = new float[(int)ElementType.NumElementTypes];
            SetRatio(ElementType.Earth, dal.earth);
            SetRatio(ElementType.Fire, dal.fire);
            SetRatio(ElementType.Lightning, dal.lightning);
            SetRatio(ElementType.Water, dal.water);
            CurrencyIcon = dal.currencyIcon;
            ElementIcon = dal.elementIcon;
        }

        private Sprite elementImage;
        private Sprite currencyImage;

        public int Id { get; set; }
        public string Name { get; set; }
        public int InGameId { get; set; }
        public ElementType Element { get; set; }
        public float[] Ratios { get; set; }
        public string ElementIcon { get; set; }
        public string CurrencyIcon { get; set; }




        public float GetDamageDifferential(ElementType comparable)
        {
            // Undoes the scaling in SetRatio: a raw column of 150 is stored as 1.5 and returned as
            // 150. Passing None (-1) or NumElementTypes indexes outside Ratios and throws.
            return Ratios[(int)comparable] * DamageMultiplier;
        }

        private void SetRatio(ElementType elementType, int rawValue)
        {
            // The division is done in float because DamageMultiplier is a float, so 75 gives 0.75
            // rather than 0.
            Ratios[(int)elementType] = (rawValue / DamageMultiplier);
        }

        public Sprite GetElementImage()
        {
            return ZalviDor.Common.UIResourceService.Instance.GetItemImage(ElementIcon);
        }

        public Sprite GetCurrencyImage()
        {
            return ZalviDor.Common.UIResourceService.Instance.GetItemImage(CurrencyIcon);
        }

        public static Sprite GetElementImageForFighter(FighterDefinition fighter)
        {
            // Looks the element up by its integer value (Earth is 0), so ElementMap must hold an
            // entry under that key.
            return GameDataStore.Instance.ElementMap[(int)fighter.Element].GetElementImage();
        }

        public static Sprite GetCurrencyImageForFighter(FighterDefinition fighter)
        {
            return GameDataStore.Instance.ElementMap[(int)fighter.Element].GetCurrencyImage();
        }

        public enum ElementType
        {
            None = -1,
            Earth = 0,
            Water,
            Lightning,
            Fire,
            NumElementTypes
        }
    }
}
