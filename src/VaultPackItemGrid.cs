/*
 * Typed grid whose cells are VaultPackItem, with no added behaviour.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Views.Components;

public class VaultPackItemGrid : FillableGrid<VaultPackItem>
{
}
