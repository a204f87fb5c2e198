/*
 * Fillable grid whose cells are StoreFeatureItem entries for the featured store.
 */
using UnityEngine;
using Jalrivia.Shared.Views.Components;

public class StoreFeatureItemGrid : FillableGrid<Jalrivia.GameSystem.UI.StoreFeatureItem>
{
}
