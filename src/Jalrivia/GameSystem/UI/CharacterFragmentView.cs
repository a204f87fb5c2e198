/*
 * Fills one inventory cell for a fighter's fragments: the portrait goes into both the item and
 * background images, the item image fills in proportion to the count out of 9, and the short name
 * and count ratio are shown.
 */
using Jalrivia.GameSystem.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class CharacterFragmentView : InventoryItemView
    {
        public Image FighterBackgroundImage;

        public Text FragmentRatioText;

        public override void Initialize()
        {
            base.Initialize();
            var fragmentInfo = GridObject as FighterFragmentInfo;
            ItemImage.sprite = fragmentInfo.FighterInfo.GetSmallPortrait();
            FighterBackgroundImage.sprite = fragmentInfo.FighterInfo.GetSmallPortrait();

            // With 3 fragments the fill is 3/9 ≈ 0.33 and the text reads "3/9".
            var count = (int)fragmentInfo.Count;

            // Fill amount: Fill to have 9 fragments.
            ItemImage.fillAmount = count / 9f;

            // Set Item Name.
            ItemName.text = fragmentInfo.FighterInfo.FighterDefinition.DisplayNameShort;

            // Set Fragment Count.
            FragmentRatioText.text = string.Format("{0}/{1}", count, 9);
        }
    }
}
