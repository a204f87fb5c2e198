/*
 * Shows a fighter in an inventory grid cell, putting the fighter's small portrait in the base
 * view's image and its definition name in the label.
 */
namespace Jalrivia.GameSystem.UI
{
    public class CharacterView : InventoryItemView
    {
        public FighterInfo FighterInfo { get { return GridObject as FighterInfo; } }

        public override void Initialize()
        {
            base.Initialize();
            var fighterInfo = GridObject as FighterInfo;
            ItemImage.sprite = fighterInfo.GetSmallPortrait();
            ItemName.text = fighterInfo.FighterDefinition.Name;
        }
    }
}
