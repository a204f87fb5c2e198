/*
 * Handles the end-of-chapter screen. Initialize plays a pack opening only when RewardInfo has been
 * assigned beforehand. NextScreen opens the map panel and switches its mode to story.
 */
namespace Jalrivia.GameSystem.UI
{
	using ZalviDor.Common;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using DataAccess;
	using Services;
	using UnityEngine;

	public class StoryChapterCompleteView : FillableGrid<CharacterInfoWidget>
	{
		public RewardInfo RewardInfo { get; set; }

		public void Initialize(BattleResults results, ChapterNodeInfo chapterNode)
		{
			if (RewardInfo != null)
			{
				PackOpeningController.ShowPackOpening(RewardInfo, () =>
				                                                  {
				                                                  });
			}
		}

		public void NextScreen()
		{
			ViewManager.Instance.ShowPanel("pMap", true, mapPanel =>
			                                                  {
				                                                  // The panel callback receives the shown panel, so
				                                                  // the map controller's mode is set on that instance.
				                                                  MapController mapController = mapPanel.GetComponent<MapController>();
				                                                  mapController.Model.Mode = BattleContext.FightOrigin.Story;
			                                                  });
		}
	}
}
