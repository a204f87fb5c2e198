/*
 * Controller for the navigation menu. Awake builds the model, finds the view and caches the view
 * manager; Initialize passes the model to the view. Its public methods switch panels through the
 * view manager: the map opens on mode selection, the store opens with no previous panel, and the
 * character builder and inventory simply show. The map and inventory controllers are looked up
 * lazily from their panels and cached on first access.
 */
using Jalrivia.GameSystem.Model;
using UnityEngine;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.MVC.Controllers;

namespace Jalrivia.GameSystem.UI
{
	public class NavigationController : BaseController
	{
		public NavigationController()
		{
		}
		#region public_props
		public NavigationView View { get; private set; }

		public Jalrivia.GameSystem.Model.NavigationModel Model { get; private set; }

		public ViewManager ViewManager { get; private set; }

		private MapController MapController
		{
			get
			{
				if (mapController == null)
				{
					mapController = Singleton<ViewManager>.Instance.GetPanel("pMap").GetComponent<MapController>();
				}
				return this.mapController;
			}
			set
			{
				this.mapController = value;
			}
		}

		private InventoryController InventoryController
		{
			get
			{
				if (inventoryController == null)
				{
					inventoryController = Singleton<ViewManager>.Instance.GetPanel("pInventoryPanel").GetComponent<InventoryController>();
				}
				return this.inventoryController;
			}
			set
			{
				this.inventoryController= value;
			}
		}

		#endregion

		#region life_cycle
		private void Awake()
		{
			Model = new Jalrivia.GameSystem.Model.NavigationModel();
			View = GetComponent<NavigationView>();

			ViewManager      = Singleton<ViewManager>.Instance;
		}
		#endregion
		#region Init
		public override void Initialize()
		{
			base.Initialize();
			View.Initialize(Model);

		}
		#endregion

		#region public_methods
		#region UI_Methods
		/// <summary>
		/// Mode selection runs in the show callback, on the controller of the map panel just shown.
		/// </summary>
		public void LoadMap()
		{
			ViewManager.ShowPanel("pMap", true, mapPanel =>
			{
				var controller = mapPanel.GetComponent<MapController>();

				controller.ShowModeSelect();
			});
		}

	public void ShowCharacterBuilder()
	{
		ViewManager.ShowPanel("pCharacterBuilder", true);
	}

	public void LoadInventory()
	{
		ViewManager.ShowPanel("pInventoryPanel");
	}

	/// <summary>
	/// Passes null as the previous panel to the store.
	/// </summary>
	public void ShowStore()
	{
		ViewManager.ShowPanel("pStorePanel", true, panel =>
			{
				panel.GetComponent<StoreController>().RegisterPreviousPanel(null);
			});
	}
#endregion

#endregion

		private MapController mapController;
		private InventoryController inventoryController;
}
}
