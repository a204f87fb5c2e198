/*
 * Shows one act tile: its name, image and lock state. When a difficulty toggle group is wired, it
 * also shows progress for each difficulty. Awake collects the DifficultyToggle children and
 * subscribes to their turn-on events. Initialize reads the act from the grid object, locks the
 * unavailable difficulties and turns on the chosen toggle. A toggle turning on leads to
 * DifficultySelected, which rejects a locked difficulty with a dialog. Otherwise it stores the
 * choice, refreshes the counters and forwards it through OnDifficultySelectedCallback. Each
 * selection also moves the indicator.
 */
namespace Jalrivia.GameSystem.UI
{
	using System;
	using System.Collections.Generic;
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;
	using UnityEngine.UI;

	public class StoryActGridItem : FillableGridItem
	{
		public Image ActImage;
		public Image LockImage;
		public Image LockOverlay;
		public GameObject ActiveChapterIndicator;
		public Text ActIndexText;
		public Text ActName;
		public Text NumChaptersComplete;
		public Text ActExplorationPctComplete;
		public Text ActDescription;

		[Header("Difficulty")]
		public Text SelectedDifficultyText;
		public ToggleGroup DifficultyToggleGroup;
		public RectTransform DifficultyIndicator;
		
		/// <summary>
		/// Filled in child order, then indexed by each difficulty's integer value, so the children
		/// must be ordered by eDifficultyType; it stays null without a toggle group.
		/// </summary>
		private List<DifficultyToggle> difficultyToggles;
		private StoryDifficultyDefinition.eDifficultyType selectedDifficulty;

		public StoryDifficultyDefinition.eDifficultyType SelectedDifficulty
		{
			get { return selectedDifficulty; }
			set
			{
				if (value != selectedDifficulty)
				{
					selectedDifficulty = value;
				}
			}
		}

		public ActInfo ActInfo
		{
			get { return GridObject as ActInfo; }
		}
		
		public Action<StoryDifficultyDefinition.eDifficultyType> OnDifficultySelectedCallback { get; set; }

		protected override void Awake()
		{
			base.Awake();

			// Tiles without a toggle group skip difficulty handling; Initialize and OnDestroy
			// check for the resulting null list.
			if (DifficultyToggleGroup == null)
			{
				return;
			}

			difficultyToggles = new List<DifficultyToggle>();
			
			var toggles = DifficultyToggleGroup.GetComponentsInChildren<DifficultyToggle>();
			foreach (var toggle in toggles)
			{
				toggle.Toggle.isOn = false;
				toggle.Initialize();
				difficultyToggles.Add(toggle);
				// The callback is attached after Initialize, so the initial off state reports no
				// selection.
				toggle.ToggledOnCallback += OnDifficultySelected;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (difficultyToggles != null)
			{
				foreach (var difficultyToggle in difficultyToggles)
				{
					difficultyToggle.ToggledOnCallback -= OnDifficultySelected;
				}
			}
		}

		/// <summary>
		/// Requires an ActInfo as the grid object; optional text and image fields are skipped when
		/// unassigned.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			var actInfo = ActInfo;

			if (ActIndexText != null)
			{
				ActIndexText.text = string.Format("Act {0}", (actInfo.Definition.Index + 1));
			}

			ActName.text = actInfo.Definition.Name;

			if (ActDescription != null)
			{
				ActDescription.text = actInfo.Definition.Description;
			}


			ActImage.sprite = ActInfo.GetImage();

			if (LockImage != null)
			{
				LockImage.gameObject.SetActiveSafe(actInfo.Locked);
			}

			if (LockOverlay != null)
			{
				LockOverlay.gameObject.SetActiveSafe(actInfo.Locked);
			}

			if (ActiveChapterIndicator != null)
			{
				ActiveChapterIndicator.SetActiveSafe(! actInfo.Locked && ! actInfo.Completed);
			}

			if (difficultyToggles != null)
			{
				// Tracks the highest available difficulty index, not a count. With difficulties 0
				// and 1 available it ends at 1, and a stored selection of 3 drops to 1. With none
				// available it stays 0.
				int validDifficulty = 0;
				bool isLocked;
				// Expects four toggles, one per difficulty value 0 to 3.
				for (int i = 0; i < 4; ++i)
				{
					isLocked = ! ActInfo.IsDifficultyAvailable((StoryDifficultyDefinition.eDifficultyType) i);
					difficultyToggles[i].SetLocked(isLocked);
					if (! isLocked)
					{
						validDifficulty = i;
					}
				}

				if (SelectedDifficulty > (StoryDifficultyDefinition.eDifficultyType) validDifficulty)
				{
					SelectedDifficulty = (StoryDifficultyDefinition.eDifficultyType) validDifficulty;
				}

				// Turning the toggle on raises its callback only if it was off, so
				// DifficultySelected may run twice; the explicit call refreshes the counters
				// either way.
				var toggle = difficultyToggles[(int) SelectedDifficulty];
				toggle.Toggle.isOn = true;
				
				DifficultySelected(toggle);
			}

			if (DifficultyToggleGroup != null)
			{
				DifficultyToggleGroup.gameObject.SetActiveSafe(! actInfo.Locked);
			}
		}

		/// <summary>
		/// Only turns the toggle on; the selection itself happens through the toggle's callback,
		/// and nothing happens if it is already on.
		/// </summary>
		public void SetDifficulty(StoryDifficultyDefinition.eDifficultyType difficultyType)
		{
			var toggle = difficultyToggles[(int) difficultyType];
			toggle.Toggle.isOn = true;
		}

		/// <summary>
		/// Without an act the counters show 0/0 and 0.0%. The rate prints with one decimal, so a
		/// CompletePct of 0.375 shows 37.5%.
		/// </summary>
		private void UpdateDifficulty()
		{
			int cleared = 0;
			int total = 0;
			if (ActInfo != null)
			{
				ActInfo.NumCompleteByDifficulty(SelectedDifficulty, out cleared, out total);
			}
			if (NumChaptersComplete != null)
			{
				NumChaptersComplete.text = string.Format("{0}/{1}", cleared, total);
			}

			float rate = 0;

			if (ActInfo != null)
			{
				rate = ActInfo.CompletePct(SelectedDifficulty) * 100.0f;
			}

			if (ActExplorationPctComplete != null)
			{
				ActExplorationPctComplete.text = string.Format("{0}%", rate.ToString("0.0"));
			}

			if (SelectedDifficultyText != null)
			{
				SelectedDifficultyText.text = SelectedDifficulty.ToString();
			}
		}

		private void DifficultySelected(DifficultyToggle toggle)
		{
			var difficultyType = toggle.DifficultyType;
			
			// On a locked choice SelectedDifficulty is left as it was. The dialog's OK handler
			// turns the stored difficulty's toggle back on to restore the visible selection.
			if (ActInfo != null && ! ActInfo.IsDifficultyAvailable(difficultyType))
			{
				DialogModel.ShowGenericOkDialog("Difficulty Locked", "You must complete all chapters at a lower difficulty first", 
				"OK", () =>
				                {
					                DifficultyToggle difficultyToggle = difficultyToggles[(int) SelectedDifficulty];
					                difficultyToggle.Toggle.isOn = true;
				                });
			}
			else
			{
				SelectedDifficulty = toggle.DifficultyType;
				UpdateDifficulty();
				if (OnDifficultySelectedCallback != null)
				{
					OnDifficultySelectedCallback(selectedDifficulty);
				}
			}
			// Runs on both paths; after a rejected choice it uses the unchanged stored difficulty.
			PositionDifficultyIndicator();
		}

		private void OnDifficultySelected(DifficultyToggle toggle)
		{
			DifficultySelected(toggle);
		}
		
		/// <summary>
		/// Centres the indicator in one of four equal quarters: pct = 0.25 × index + 0.125, so
		/// difficulty 2 gives 0.625. Both anchors collapse to that point and the x offset is
		/// zeroed; y is kept.
		/// </summary>
		void PositionDifficultyIndicator()
		{
			var positionPct = 0.25f;
			
			var pct = positionPct * (int) selectedDifficulty;
			pct += positionPct * 0.5f;
			DifficultyIndicator.anchorMin = new Vector2(pct, 0.5f);
			DifficultyIndicator.anchorMax = new Vector2(pct, 0.5f);
			DifficultyIndicator.anchoredPosition = new Vector2(0, DifficultyIndicator.anchoredPosition.y);
		}
		
		/// <summary>
		/// A toggle wrapper that reports its difficulty definition when switched on. Shutdown
		/// removes every listener on the toggle, not only the one Initialize added.
		/// </summary>
		public class DifficultyButton
		{
			public Toggle Button;
			public StoryDifficultyDefinition DifficultyDefinition;

			private Action<StoryDifficultyDefinition> SelectedCallback { get; set; }

			public void Initialize(Action<StoryDifficultyDefinition> onToggled)
			{
				SelectedCallback = onToggled;
				Button.onValueChanged.AddListener(ValueToggled);
			}

			public void Shutdown()
			{
				Button.onValueChanged.RemoveAllListeners();
			}

			private void ValueToggled(bool isOn)
			{
				if (isOn)
				{
					SelectedCallback(DifficultyDefinition);
				}
			}
		}
	}
}
