/*
 * Grid cell that shows the short display name and small portrait of the FighterInfo it is bound
 * to.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderCharacterGridItem : global::Jalrivia.Shared.Views.Components.FillableGridItem
    {
        public Text FighterName;
        public Image FighterPortrait;

        public FighterInfo FighterInfo
        {
            get
            {
                // Null whenever the bound grid object is not a FighterInfo.
                return GridObject as FighterInfo;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // Assumes a FighterInfo is bound before Initialize runs.
            FighterName.text = FighterInfo.FighterDefinition.DisplayNameShort;
            FighterPortrait.sprite = FighterInfo.GetSmallPortrait();
        }
    }
}
