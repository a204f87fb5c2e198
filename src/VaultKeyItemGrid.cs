/*
 * Typed grid whose cells are VaultKeyItem, with no added behaviour.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Views.Components;

public class VaultKeyItemGrid : FillableGrid<VaultKeyItem>
{
}
