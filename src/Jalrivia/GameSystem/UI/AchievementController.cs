/*
 * Drives the achievement screen. Awake builds the model from the fighting service's player info
 * and subscribes to the grid's selection event. Each activation rebuilds the grid from the
 * uncollected achievements, ordered by definition type, and shows the account info panel.
 * Selecting a completed, unclaimed item calls ClaimRewards. On success the item is marked
 * collected, the grid is rebuilt without it, and the achievement service's updated flag is raised;
 * on failure a try-again dialog appears. The back message is listened for only while the component
 * is enabled.
 */
using UnityEngine;
using System;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using System.Linq;
using UnityEngine.UI;
using Jalrivia.Analytics;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Views;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.ServerResource;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.TemporaryServices;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.ContentFiltering;
using Jalrivia.GameSystem.Definitions;
using ZalviDor.Common;
using RTLDataService;

namespace Jalrivia.GameSystem.UI
{
	public class AchievementController : BaseController {
		public AchievementView View { get; private set; }
		public AchievementModel Model { get; private set; }
		public ViewManager ViewManager { get; private set; }

		public AchievementItemView AchievementItemPrefab;
		
		private void Awake() {
			View = GetComponent<AchievementView>();
			
			Model = new AchievementModel ();
			Model.PlayerInfo = FightingService.Instance.PlayerInfo;

			ViewManager = Singleton<ViewManager>.Instance;
			
			// Subscribed in Awake and removed in OnDestroy, so selection handling follows the
			// object's lifetime rather than its enabled state.
			View.ItemGrid.ItemSelected += ItemGrid_ItemSelected;
		}

		#region Monobehaviour Methods
		
		protected override void OnEnable () {
			base.OnEnable();
			Messenger.AddListener("BackPressedMsg", OnBackPressed);
		}
		
		protected override void OnDisable () {
			base.OnDisable();
			Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
		}
		
		protected override void OnDestroy () {
			View.ItemGrid.ItemSelected -= ItemGrid_ItemSelected;
			base.OnDestroy();
		}

		#endregion
		
		public override void Initialize () {
			base.Initialize();
			View.Initialize();
		}
		
		public override void Activate(bool wasInActive) {
			base.Activate (wasInActive);
			
			UpdateAchievementGrid();

			ViewManager.ShowPanel("pAccountInfo");
		}

		public void UpdateAchievementGrid() {
			View.ItemPanel.gameObject.SetActiveSafe(true);
			// Ordering by type lets AchievementsItemGrid put a title before each run of one
			// category. Collected achievements are filtered out here, which is why claiming
			// removes a row.
			View.ItemGrid.RefreshList(Model.PlayerInfo.Achievements
				.Where(a => !a.Collected)
				.OrderBy(x => x.AchievementDefinition.Type)
				.ToList(), () => {}, AchievementItemPrefab, 0, true);
		}
		
		#region Button/Slider Input Events

		private void ItemGrid_ItemSelected (FillableGridItem gridItem) {
			AchievementItemView achievementItem = gridItem as AchievementItemView;
			// Both checks are needed, so clicks on unfinished or already claimed achievements do
			// nothing.
			if (achievementItem.Achievement.Completed && !achievementItem.Achievement.Collected) {
				FightingService.Instance.ClaimRewards (achievementItem.Achievement.AchievementDefinition.Id, RewardInfo.RewardOrigin.Achievement, () => {

					// Local state is updated before the rebuild, because the rebuild filters on
					// Collected.
					achievementItem.Achievement.UpdateCollected ();
					UpdateAchievementGrid ();

					AchievementService.Instance.AchievementsUpdated.Value = true;

				}, error => {
					DialogModel.ShowTryAgainLaterDialog (error);
				});
			}
		}

		#endregion

		#region Messenger Events
		
		private void OnBackPressed ()
		{
			ViewManager.ShowPanel("pMainMenu", true);
		}
		#endregion


	}
}
