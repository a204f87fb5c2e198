/*
 * Lists a team of fighters as CharacterInfoWidget grid items, ordered from highest to lowest
 * rarity. Optional element toggles rebuild the grid from the last full team passed to Initialize,
 * keeping only fighters of the chosen element. The heal button opens a heal dialog for the listed
 * fighters.
 */
namespace Jalrivia.GameSystem.UI {
	using Jalrivia.GameSystem.Definitions;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Collections.Generic;
	using System;
	using System.Linq;

	public class SelectFighterGrid : FillableGrid<CharacterInfoWidget> {
		public ToggleGroup ElementFilterGroup;
		public Button HealButton;
		public bool AllowHeal = true;
		public List<CharacterInfoWidget> FighterWidgets {
			get { return GridItems; }
		}

		public List<FighterInfo> Fighters {
			// Builds a new list on every access, in the grid's displayed order, with one entry per
			// widget.
			get { return FighterWidgets.Select(f => f.FighterInfo).ToList(); }
		}

		protected override void Awake() {
			base.Awake();
			if (HealButton != null) { 
				HealButton.onClick.AddListener(HealFighterSelected);
			}
			// Without a filter group, no toggles are wired and the grid only changes through
			// Initialize.
			if (ElementFilterGroup == null) {
				return;
			}
			var filters = ElementFilterGroup.GetComponentsInChildren<ElementFilter>();

			foreach (var item in filters) {
				var filter = item;
				// All toggles start off, which matches CurrentFilter starting at None, so the
				// first display is unfiltered.
				filter.Toggle.isOn = false;
				filter.Toggle.onValueChanged.AddListener(value => {
					// When a group switches from one element to another, the old toggle's event
					// sees its own element as current with another toggle on and returns, so only
					// the new toggle rebuilds the grid.
					if (filter.ElementType == CurrentFilter && ElementFilterGroup.AnyTogglesOn()) {
						return;
					}
					// Turning the active toggle off with no other toggle on resets the filter to
					// None and rebuilds with every fighter. unfilteredFighterList must already be
					// set by Initialize before any toggle fires, and its Count is passed as
					// numRequired.
					CurrentFilter = (filter.Toggle.isOn) ? filter.ElementType : ElementDefinition.ElementType.None;
					Initialize(unfilteredFighterList, unfilteredFighterList.Count, () => { }, (filter.Toggle.isOn) ? filter.ElementType : ElementDefinition.ElementType.None);
				});
			}

		}

		private ElementDefinition.ElementType CurrentFilter = ElementDefinition.ElementType.None;
		/// <summary>
		/// Holds the full team from the last Initialize call, so filter changes can rebuild without
		/// the caller supplying the team again.
		/// </summary>
		List<FighterInfo> unfilteredFighterList;

		/// <summary>
		/// Keeps only fighters whose definition matches elementFilter, unless it is None. For
		/// example, a team of five with two Fire fighters and a Fire filter produces two widgets.
		/// </summary>
		public void Initialize(List<FighterInfo> team, int numRequired, Action onRefreshed, ElementDefinition.ElementType elementFilter = ElementDefinition.ElementType.None) {
			unfilteredFighterList = team;
			var teamReference = new List<FighterInfo>();
			PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
			for (int i = 0; i < team.Count; i++) {
				var player = team[i];
				if (elementFilter != ElementDefinition.ElementType.None && player.FighterDefinition.Element != elementFilter) {
					continue;
				}
				teamReference.Add(player);

			}

			//Sort by rarity
			teamReference = teamReference.OrderByDescending(fighter => fighter.FighterRarity).ToList();

			RefreshList(teamReference, onRefreshed, null, numRequired, true);
		}

		protected override void NameItem(CharacterInfoWidget item) {
			// Produces names such as "SelectFighterWidget_3" for the item at index 3.
			item.name = string.Format("SelectFighterWidget_{0}", item.ItemIndex);
		}

		public void HealFighterSelected() {
			// The dialog opens only when at least one widget holds a fighter. It receives the
			// first list entry, this grid and the whole list.
			if (Fighters.Any(Fighter => Fighter != null)) {
				ViewManager.Instance.ShowDialog("Dialogs/HealFighterDialog", dialog => {
					var healFighterView = dialog.GetComponent<HealFighterView>();
					healFighterView.gameObject.SetActiveSafe(true);
					healFighterView.Initialize(Fighters[0], this, Fighters);
				});
			}
		}
	}
}
