/*
 * Grid of live event items that re-centers its scroll view whenever the list is refilled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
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
using Jalrivia.GameSystem.Services;
using UnityEngine.EventSystems;

namespace Jalrivia.GameSystem.UI
{
	public class LiveEventCarousel : FillableGrid<LiveEventCarouselItem>
	{
		public ScrollRectCenterOnChild ScrollRect;

		protected override void OnListRefreshed()
		{
			base.OnListRefreshed();
			// Runs after the base refresh so the scroll rect is set up against the new set of
			// items.
			ScrollRect.Initialize();
		}


    }
}
