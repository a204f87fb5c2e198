/*
 * A fillable grid of StoryActGridItem tiles with an assigned CanvasGroup.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;

	public class StoryActGrid : FillableGrid<StoryActGridItem>
	{
		public CanvasGroup CanvasGroup;
	}
}
