/*
 * One live event tile in the main menu carousel. Initialize fills the image, event name and
 * featured fighter name from the bound LiveEventInfo and keeps it in a field. UpdateItem refreshes
 * the countdown text through a reused string buffer. Selecting the tile opens the map panel set up
 * for live events.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem.Chrono;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Effects;
using Jalrivia.GameSystem.Model;
using static ZalviDor.Common.BattleContext;

namespace Jalrivia.GameSystem.UI
{
	public class LiveEventCarouselItem : FillableGridItem
	{
		public Image EventImage;
		public Text EventName;
		public Text FighterName;
		public Text TimeRemainingText;

		private LiveEventInfo liveEvent;

		public LiveEventInfo LiveEvent
		{
			get { return GridObject as LiveEventInfo; }
		}

		public override void Initialize()
		{
			base.Initialize();
			// Kept in a field so UpdateItem can skip work until Initialize has run.
			liveEvent = LiveEvent;

			EventImage.sprite = liveEvent.Definition.GetImage();
			EventName.text = liveEvent.Definition.Name;

			var gameData = GameDataStore.Instance;
			FighterDefinition liveEventFighter = null;
			// If the event's fighter id is not in the fighter map, the name text keeps its
			// previous value.
			if (gameData.FighterMap.TryGetValue(liveEvent.Definition.FighterId, out liveEventFighter))
			{
				FighterName.text = liveEventFighter.DisplayNameShort;
			}
		}

		private string timeRemainingTextBuffer = string.Empty;
		public override void UpdateItem()
		{
			base.UpdateItem();
			if (liveEvent == null)
				return;

			// The buffer is passed by reference so the event can write the text into this one
			// field each update.
			liveEvent.GetTimeRemainingText(ref timeRemainingTextBuffer);
			TimeRemainingText.text = timeRemainingTextBuffer;
		}

		protected override void OnItemSelected()
		{
			// The callback runs with the shown map panel so its mode and return target are set for
			// a live event opened from the main menu.
			ViewManager.Instance.ShowPanel("pMap", true, (GameObject mapPanel) =>
			{
				var mapController = mapPanel.GetComponent<MapController>();
				mapController.Model.Mode = FightOrigin.LiveEvent;
				mapController.View.LiveEventView.Caller = LiveEventView.eCaller.MainMenu;
			});
		}
	}
}
