/*
 * Drives a horizontal chapter grid: scrolls to a clamped page, pushes a difficulty or outline
 * visibility to every item, and recomputes a normalized item size after each list refresh.
 */
using UnityEngine;
using Jalrivia.Shared.Managers;
using TemplateProject.SharedScripts.Utils;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI;
using ZalviDor.Common;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
	public class ChapterGrid : FillableGrid<ChapterGridItem>
	{
		private float   normalizedItemSize   =   1f;
		public  ScrollRectCenterOnChild ScrollRect;
		public CanvasGroup CanvasGroup;

		public void ScrollToItem(int index)
		{
			// Keeps the page in range; with 5 items, an index of 7 scrolls to page 4.
			index = Mathf.Clamp(index, 0, ItemCount - 1);
			ScrollRect.Initialize();
			ScrollRect.AnimateToPage(index);
		}

		public void SetDifficulty(StoryDifficultyDefinition.eDifficultyType difficultyType)
		{
			for (int i = 0; i < GridItems.Count; ++i)
			{
				GridItems[i].SetDifficulty(difficultyType);
			}
		}

		public void ForceEnableOutlineImage(bool enable)
		{
			for (int i = 0; i < GridItems.Count; ++i)
			{
				GridItems[i].OutlineImage.gameObject.SetActive(enable);
			}
		}
		
		protected override void OnListRefreshed()
		{
			// With 5 items, 1 / (5 - 1) gives 0.25.
			normalizedItemSize   =   1f / (ItemCount - 1f);
		}
	}
}
