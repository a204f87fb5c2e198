/*
 * Grid of CharacterView items, adding nothing to the base fillable grid.
 */
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderCharacterSelect : global::Jalrivia.Shared.Views.Components.FillableGrid<CharacterView>
    {
    }
}
