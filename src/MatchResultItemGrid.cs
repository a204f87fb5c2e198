/*
 * Binds FillableGrid to MatchResultsItem cells without adding any members.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

public class MatchResultItemGrid : FillableGrid<MatchResultsItem>
{
}
