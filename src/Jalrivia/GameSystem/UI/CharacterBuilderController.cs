/*
 * Drives the character builder screen. Awake creates the model, finds the view on the same object
 * and subscribes to model state changes and grid selections. Initialize gives the model the
 * player's data, builds the view and passes the info hub its callbacks, so it must follow Awake
 * and come before Activate, which reads Model.PlayerInfo. Activate runs each time the screen is
 * shown: it resets to the fighter grid and listens for back presses until Deactivate. Choosing a
 * fighter the player does not have opens the info hub at once. Choosing one the player has makes
 * it active, refreshes it from the backend and then opens the hub.
 */
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.GameSystem.Model;
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.EventSystem;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.MVC.Controllers;
	using Jalrivia.Shared.Views.Components;
	using System.Linq;
	using Jalrivia.Shared.Managers;
	using System.Collections.Generic;
	using Jalrivia.GameSystem.Services;
	using Jalrivia.GameSystem.Definitions;
	using ZalviDor.Common;
	
	public class CharacterBuilderController : BaseController
	{
		public CharacterBuilderView View { get; private set; }
		
		public CharacterBuilderModel Model { get; private set; }
		public ViewManager ViewManager { get; private set; }
		
		public CharacterBuilderController()
		{
		}
		
		private void Awake()
		{
			Model = new CharacterBuilderModel();
			View = GetComponent<CharacterBuilderView>();
			ViewManager = Singleton<ViewManager>.Instance;
			
			Model.BuilderStateChanged += new System.Action<CharacterBuilderModel.eBuilderState>(Model_BuilderStateChanged);
			View.SelectFighterGrid.ItemSelected += new System.Action<FillableGridItem>(SelectFighterGrid_ItemSelected);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (Model.Initialized)
			{
				// Assigning the same value raises BuilderStateChanged, so re-enabling the object
				// sends the current state to the view again. This is skipped before Initialize
				// because the view's panels do not exist yet.
				Model.BuilderState = Model.BuilderState;
			}
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Removing a newly built delegate works because delegate equality compares the target
			// and the method, not the delegate instance.
			Model.BuilderStateChanged -= new System.Action<CharacterBuilderModel.eBuilderState>(Model_BuilderStateChanged);
			View.SelectFighterGrid.ItemSelected -= new System.Action<FillableGridItem>(SelectFighterGrid_ItemSelected);

			// These calls assume Initialize has already set PlayerInfo.
			Model.PlayerInfo.ActiveFighter.Disconnect(ActiveFighterSet);
			Model.PlayerInfo.FighterFragments.Disconnect(FragmentsUpdated);
		}

		public override void Initialize()
		{
			base.Initialize();
		
			// Activate and OnDestroy both dereference PlayerInfo, so it is set here first.
			Model.PlayerInfo = FightingService.Instance.PlayerInfo;
			View.Initialize(Model);
			View.MasteryView.Initialize();
			View.MasteryView.PlayerInfo = Model.PlayerInfo;
			// EnablePanel, UpdateFighterInfo and ActiveFighterSet become the hub's changeState,
			// onFighterUpdated and onRequestNewFighter callbacks.
			View.CharacterInfoHubView.Initialize(View.EnablePanel, UpdateFighterInfo, ActiveFighterSet);
			Model.Initialized = true;
			// Initialized is set first so that this self-assignment, and later ones in OnEnable,
			// push the state to the view.
			Model.BuilderState = Model.BuilderState;
		}
		
		public override void Activate(bool wasInActive)
		{
			base.Activate(wasInActive);
			
			Messenger.Broadcast("ShowBGTypeMsg", EffectCanvas.eBackgroundType.GreyTones);
			
			Singleton<ViewManager>.Instance.ShowPanel("pAccountInfo", null);
			// Every activation starts on the fighter grid, whatever panel was open before.
			View.EnablePanel(CharacterBuilderModel.eBuilderState.SelectFighterGrid);
	
			// Paired with RemoveListener in Deactivate, so back presses are handled only while the
			// screen is active.
			Messenger.AddListener("BackPressedMsg", OnBackPressed);
			
			View.SelectFighterGrid.Initialize(ElementDefinition.ElementType.None);
			View.SelectFighterGrid.RefreshToggles();
			
			// ActivatedOnce keeps the player data connections from being added again on later
			// activations. After the first activation, the grid items are only refreshed when the
			// screen was inactive.
			if (Model.ActivatedOnce == false)
			{
				Model.PlayerInfo.ActiveFighter.Connect(ActiveFighterSet, true);
				Model.PlayerInfo.FighterFragments.Connect(FragmentsUpdated, true);

				Model.ActivatedOnce = true;
			}
			else if (wasInActive)
			{
				View.SelectFighterGrid.RefreshGridItems();
			}

			AudioService.Instance.PlayMusic("customize");
		}
		
		public override void Deactivate(bool wasActive)
		{
			base.Deactivate(wasActive);
			Messenger.RemoveListener("BackPressedMsg", OnBackPressed);
		}
		
		public void OnBackPressed()
		{
			// Each sub-panel's OnBackPressed returns true when it handled the press itself, and
			// the builder then stays on that panel; otherwise it goes back one level. For example,
			// when DeckBuilder returns false the hub opens, and from the grid the main menu opens.
			switch (Model.BuilderState)
			{
				case CharacterBuilderModel.eBuilderState.DeckBuilder:
					if (View.DeckBuilderView.OnBackPressed() == false)
						View.EnablePanel(CharacterBuilderModel.eBuilderState.CharacterInfoHub);
					else
						View.EnablePanel(CharacterBuilderModel.eBuilderState.DeckBuilder);
					break;
				case CharacterBuilderModel.eBuilderState.MasteryTree:
					if (View.MasteryView.OnBackPressed() == false)
						View.EnablePanel(CharacterBuilderModel.eBuilderState.CharacterInfoHub);
					else
						View.EnablePanel(CharacterBuilderModel.eBuilderState.MasteryTree);
					break;
				case CharacterBuilderModel.eBuilderState.CharacterInfoHub:
					if (View.CharacterInfoHubView.OnBackPressed() == false)
						View.EnablePanel(CharacterBuilderModel.eBuilderState.SelectFighterGrid);
					else
						View.EnablePanel(CharacterBuilderModel.eBuilderState.CharacterInfoHub);
					break;
				case CharacterBuilderModel.eBuilderState.SelectFighterGrid:
					Singleton<ViewManager>.Instance.ShowPanel("pMainMenu", true);
					break;
			}
		}
		
		/// <summary>
		/// Sends the fighter to the builder model, the deck builder's model and the mastery view,
		/// and makes the mastery view rebuild for it.
		/// </summary>
		private void ActiveFighterSet(FighterInfo fighter)
		{
			Model.ActiveFighter = fighter;
			
			View.DeckBuilderView.Model.ActiveFighter = fighter;
			
			View.MasteryView.FighterInfo = fighter;
			View.MasteryView.FighterSet();
		}
		
		private void FragmentsUpdated(List<FighterFragmentInfo> fighterFraments)
		{
			View.SelectFighterGrid.RefreshGridItems();
		}
		
		private void Model_BuilderStateChanged(CharacterBuilderModel.eBuilderState state)
		{
			View.ModelStateChanged(state);
		}
		
		private void SelectFighterGrid_ItemSelected(FillableGridItem obj)
		{
			// The as cast means every item on this grid is expected to be a
			// CharacterBuilderSelectFighterWidget.
			CharacterBuilderSelectFighterWidget widget = obj as CharacterBuilderSelectFighterWidget;
			
			View.CharacterInfoHubView.FighterInfo = widget.FighterInfo;
			View.CharacterInfoHubView.FragmentInfo = widget.FighterData.FragmentInfo;
			
			// A fighter missing from the player's Fighters list is only shown in the hub. The
			// active fighter is not changed and the backend is not called.
			if (Model.PlayerInfo.Fighters.Contains(widget.FighterInfo) == false)
			{
				View.CharacterInfoHubView.FighterSet();
				View.EnablePanel(CharacterBuilderModel.eBuilderState.CharacterInfoHub);
				return;
			}

			ActiveFighterSet(widget.FighterInfo);

			// The hub opens only after the backend refresh succeeds. On error a dialog appears and
			// the builder stays on the grid.
			FightingService.Instance.UpdateFighterFromBackend(widget.FighterInfo, callbackFighter =>
			{
				UpdateView(callbackFighter);
				View.EnablePanel(CharacterBuilderModel.eBuilderState.CharacterInfoHub);
			}, errorMsg =>
			{
				DialogModel.ShowTryAgainLaterDialog(errorMsg);
			}, false);
		}
		
		/// <summary>
		/// The panels read the fighter that ActiveFighterSet and the grid selection stored earlier,
		/// not the fighter argument.
		/// </summary>
		private void UpdateView(FighterInfo fighter)
		{
			View.DeckBuilderView.PopulateViewData();
			View.DeckBuilderView.Model.FighterSet();
			// Returns the deck builder to its Default state for the newly chosen fighter.
			View.DeckBuilderView.Model.DeckBuilderState = DeckBuilderModel.eDeckBuilderState.Default;
			View.MasteryView.FighterSet();
			View.CharacterInfoHubView.FighterSet();
		}

		private void UpdateFighterInfo(FighterInfo fighter)
		{
			// The widget is matched by FighterId, not by reference to the updated FighterInfo.
			var fighterWidget = View.SelectFighterGrid.GridItems.FirstOrDefault(info => info.FighterInfo.FighterId == fighter.FighterId);
			fighterWidget.FighterData.FighterInfo = fighter;
			fighterWidget.FighterInfo = fighter;
			fighterWidget.PopulateWidget();

			View.MasteryView.FighterInfo = fighter;
			View.MasteryView.FighterSet();
		}
	}
}
