/*
 * Drives one chapter tile whose grid object is a list of ChapterInfo entries, of which the tile
 * shows one at a time. Initialize picks the entry to show, and SetDifficulty swaps to the entry
 * whose definition matches a difficulty. Both then go through UpdateFromSelectedChapter, which
 * refills the text, the portrait, the boss widget and the lock visuals. Every assignment to
 * TileState raises TileStateChanged. An animator state behaviour polls that flag, fires a matching
 * trigger and clears it.
 */
namespace Jalrivia.GameSystem.UI
{
	using System.Collections.Generic;
	using System.Linq;
	using Jalrivia.GameSystem.DataAccess;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;
	using UnityEngine.UI;

	public class ChapterGridItem : FillableGridItem
	{
		public Text ChapterIndexText;
		public Text TileName;
		public CharacterInfoWidget BossWidget;
		public Image TileImage;
		public Image LockImage;
		public Image LockOverlay;
		public Text RecommendLevelText;
		public IncrementingNumericText CompletedPctText;

		public int ChapterIndex;
		
		public Color LockedChapterPortraitColor;
		public Color ChapterCompleteTextColor;

		private eTileState tileState;

		public ChapterInfo ChapterInfo { get; set; }
		/// <summary>
		/// The caller must assign a List&lt;ChapterInfo&gt; as the grid object; with anything else
		/// this is null.
		/// </summary>
		public List<ChapterInfo> AvailableChapters { get { return GridObject as List<ChapterInfo>; } }

		/// <summary>
		/// Every assignment, even of the same value, sets TileStateChanged so the animator fires
		/// its trigger again, then reapplies the lock and colour visuals.
		/// </summary>
		public eTileState TileState
		{
			get { return tileState; }
			set
			{
				tileState = value;
				TileStateChanged = true;
				OnTileStateChanged();
			}
		}

		/// <summary>
		/// StoryModeMapTileBehaviour clears this after firing its trigger; it starts true so the
		/// first animator update fires once.
		/// </summary>
		[HideInInspector]
		public bool TileStateChanged = true;

		public override void Initialize()
		{
			base.Initialize();
			// The choice runs in this order: the active chapter by Id when StoryService has one,
			// else the first entry that is unlocked and not completed. Failing that it takes the
			// last unlocked entry, then the first entry of any kind. Example: entries [done, done,
			// locked] with no active chapter match nothing in step one, so step two picks the
			// second done entry. An empty list leaves ChapterInfo null, logs an error and skips
			// the visual refresh.
			ChapterInfo activeChapter = StoryService.Instance.ActiveChapter;
			if (activeChapter == null)
			{
				ChapterInfo = AvailableChapters.FirstOrDefault(c => ! c.Locked && ! c.Completed);
			}
			else
			{
				ChapterInfo = AvailableChapters.FirstOrDefault(c => c.Id == activeChapter.Id);
			}

			if (ChapterInfo == null)
				ChapterInfo = AvailableChapters.LastOrDefault(c => ! c.Locked);

			if (ChapterInfo == null)
				ChapterInfo = AvailableChapters.FirstOrDefault();
			
			if (ChapterInfo == null)
			{
				D.Error("Couldn't find active chapter act");
				return;
			}
			UpdateFromSelectedChapter();
		}

		public void Unlock()
		{
			TileName.gameObject.SetActiveSafe(true);
		}

		/// <summary>
		/// Progress shows only for unlocked chapters, scaling CompletePct by 100, so 0.4 shows as
		/// 40.
		/// </summary>
		public void UpdateCompletedPct()
		{
			if (ChapterInfo.Locked)
			{
				CompletedPctText.gameObject.SetActiveSafe(false);
			}
			else
			{
				CompletedPctText.gameObject.SetActiveSafe(true);
				CompletedPctText.Value = ChapterInfo.CompletePct() * 100.0f;
			}
		}

		/// <summary>
		/// Locked takes precedence over completed, so a chapter marked both becomes Locked. The
		/// chapter's dirty flag is cleared once the state is derived.
		/// </summary>
		public void UpdateState()
		{
			if (ChapterInfo.Locked)
			{
				TileState = eTileState.Locked;
			}
			else if (! ChapterInfo.Completed)
			{
				TileState = eTileState.ActiveTile;
			}
			else
			{
				TileState = eTileState.Complete;
			}
			ChapterInfo.SetDirty(false);
		}

		/// <summary>
		/// When no entry's definition has the difficulty's numeric id, the tile keeps its current
		/// chapter unchanged.
		/// </summary>
		public void SetDifficulty(StoryDifficultyDefinition.eDifficultyType difficultyType)
		{
			var newChapterInfo = AvailableChapters.FirstOrDefault(f => f.Definition.ChapterDifficultyId == (int) difficultyType);
			if (newChapterInfo == null)
				return;

			ChapterInfo = newChapterInfo;
			
			UpdateFromSelectedChapter();
		}

		private void UpdateFromSelectedChapter()
		{
			if (ChapterInfo != null)
			{
				// The number comes from the tile's grid position, not the definition, so ItemIndex
				// 0 shows "Chapter 1".
				ChapterIndexText.text = $"Chapter {ItemIndex + 1}";
				TileName.text = ChapterInfo.Definition.Name;

				TileImage.sprite = ChapterInfo.GetFullPortrait();
				
				UpdateCompletedPct();

				// Only the completed case sets TileState here; other states keep their previous
				// value until UpdateState runs.
				if (ChapterInfo.Completed)
				{
					TileState = eTileState.Complete;
				}

				var gameDataStore = GameDataStore.Instance;
				FighterDefinition fighterDefinition = gameDataStore.FighterMap[ChapterInfo.BossFighterId];
				
				// A display-only fighter built from the boss definition feeds the boss widget.
				var fighter = new FighterInfo(fighterDefinition, FighterInfo.AgentTypes.Display);

				RecommendLevelText.text = ChapterInfo.Definition.RecommendedLevel.ToString();
				
				BossWidget.FighterInfo = fighter;

				// Called directly because TileState may not have been assigned above.
				OnTileStateChanged();
			}
		}

		private void OnTileStateChanged()
		{
			// Visuals read the chapter's flags, not tileState; with no chapter the tile shows as
			// unlocked and not complete.
			bool locked = ChapterInfo != null && ChapterInfo.Locked;
			bool complete = ChapterInfo != null && ChapterInfo.Completed;

			LockImage.gameObject.SetActiveSafe(locked);
			LockOverlay.gameObject.SetActiveSafe(locked);

			CompletedPctText.color = !complete ? Color.white : ChapterCompleteTextColor;

			BossWidget.LargePortrait.color = !locked ? Color.white : LockedChapterPortraitColor;

			// Locked tiles cannot be selected in the grid.
			IsSelectable = !locked;
		}

		public enum eTileState
		{
			Locked,
			Complete,
			ActiveTile,
			Clicked
		}
	}
}
