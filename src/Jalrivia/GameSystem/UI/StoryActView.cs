/*
 * Coordinates the story screen: an act grid, a chapter grid and a detail view of the active act.
 * Selecting an unlocked act makes it the story's active act and rebuilds the detail view.
 * Difficulty changes in the detail view are forwarded to the chapter grid. Refreshing the chapter
 * grid fills it from the story's active chapters, then scrolls to the current chapter and
 * reapplies the selected difficulty. Outside listeners hear of chapter and act selections through
 * the public callbacks.
 */
namespace Jalrivia.GameSystem.UI
{
	using System;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;

	public class StoryActView : BaseMonoBehaviour
	{
		public StoryActGrid ActGrid;
		public ChapterGrid ChapterGrid;
		public StoryActGridItem ActiveActView;

		private ActInfo activeAct;

		public PlayerInfo PlayerInfo { get; set; } 
		public Action<ChapterGridItem> ChapterSelected { get; set; }
		public Action<StoryActGridItem> ActSelected { get; set; }
		public Action<StoryActGridItem> ActComplete { get; set; }
		
		public ChapterGridItem SelectedChapterItem { get; set; }

		private void Awake()
		{
			ActGrid.ItemSelected += OnActSelected;
			ChapterGrid.ItemSelected += OnChapterSelected;
			// A plain assignment, so this view replaces any earlier difficulty listener on the
			// detail view.
			ActiveActView.OnDifficultySelectedCallback = OnDifficultySelected;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			ActGrid.ItemSelected -= OnActSelected;
			ChapterGrid.ItemSelected -= OnChapterSelected;
		}

		/// <summary>
		/// Re-derives each chapter tile's state so newly unlocked or completed chapters update
		/// their look.
		/// </summary>
		public void RewardAccepted()
		{
			UpdateChapterState();
		}

		public void RefreshActGrid()
		{
			ActGrid.RefreshList(StoryService.Instance.Story.Acts, () =>
			{
			});
		}

		public void RefreshChapterGrid()
		{
			StoryInfo storyInfo = StoryService.Instance.Story;
			SetActiveAct(storyInfo.ActiveAct);

			// The completion callback runs after the grid is filled, so scrolling and the
			// difficulty swap see the new tiles.
			ChapterGrid.RefreshList(
				storyInfo.ActiveChaptersByIndex,
				() => {
					ScrollToCurrentChapter();
					ChapterGrid.SetDifficulty(ActiveActView.SelectedDifficulty);
				});
		}

		public void SetActiveAct(ActInfo act)
		{
			activeAct = act;
			ActiveActView.GridObject = activeAct;
			ActiveActView.Initialize();
		}

		private void UpdateChapterState()
		{
			if (ChapterGrid.GridItems.Count > 0)
			{
				for (int i = 0; i < ChapterGrid.GridItems.Count; ++i)
				{
					ChapterGrid.GridItems[i].UpdateState();
				}
			}
		}
		
		private void OnActSet(bool didChange)
		{
		}

		private void OnActComplete(StoryActGridItem actItem)
		{
			if (ActComplete != null)
			{
				ActComplete(actItem);
			}
		}

		/// <summary>
		/// Ignores locked acts. Otherwise it stores the act through the story and rebuilds the
		/// detail view from StoryService's active act. It then pushes the clicked tile's own
		/// difficulty to the detail view.
		/// </summary>
		private void OnActSelected(FillableGridItem actItem)
		{
			StoryActGridItem actGridItem = actItem as StoryActGridItem;
			var act = actGridItem.ActInfo;

			if (act.Locked)
			{
				return;
			}

			StoryInfo storyInfo = StoryService.Instance.Story;
			storyInfo.SetActiveAct(act);
			
			SetActiveAct(StoryService.Instance.ActiveAct);

			if (ActSelected != null)
			{
				ActSelected(actGridItem);
			}

			ActiveActView.SetDifficulty(actGridItem.SelectedDifficulty);
		}

		private void OnChapterSelected(FillableGridItem obj)
		{
			SelectedChapterItem = obj as ChapterGridItem;
			if (SelectedChapterItem.ChapterInfo.Locked)
			{
				return;
			}

			// Creates AI fighters for every entry in the tile's list, not only the shown one,
			// before listeners hear of the selection.
			for (int i = 0; i < SelectedChapterItem.AvailableChapters.Count; ++i)
			{
				SelectedChapterItem.AvailableChapters[i].CreateAIFighters();
			}
			if (ChapterSelected != null)
			{
				ChapterSelected(SelectedChapterItem);
			}

		}

		private void OnDifficultySelected(StoryDifficultyDefinition.eDifficultyType difficultyType)
		{
			ChapterGrid.SetDifficulty(difficultyType);
		}

		/// <summary>
		/// Clears every selection, then picks the tile before the first locked one, or the last
		/// tile when none is locked. Example: [open, open, locked, locked] selects index 1, and a
		/// locked first tile selects 0.
		/// </summary>
		public void ScrollToCurrentChapter()
		{
			bool found = true;
			int selectedScrollIndex = 0;

			for (int i = 0; i < ChapterGrid.GridItems.Count; ++i)
			{
				ChapterGrid.GridItems[i].Selected.Value = false;
				if (found)
				{
					if (ChapterGrid.GridItems[i].ChapterInfo.Locked)
					{
						found = false;
						selectedScrollIndex = Math.Max(0, i - 1);
					}
					else if (i == ChapterGrid.GridItems.Count - 1)
					{
						found = false;
						selectedScrollIndex = i;
					}
				}
			}

			if (ChapterGrid.GridItems[selectedScrollIndex] != null)
			{
				ChapterGrid.ScrollToItem(selectedScrollIndex);
				ChapterGrid.GridItems[selectedScrollIndex].Selected.Value = true;
			}
		}
	}
}
