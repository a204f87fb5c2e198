/*
 * Runs the character builder screen. Initialize stores the shared model and finds the
 * AnimatablePanelFilter on the same object. It then registers the fighter grid that already exists
 * in the scene and creates the deck builder, mastery tree and info hub panels from prefabs inside
 * their containers, each keyed by an eBuilderState value cast to int. EnablePanel writes the
 * chosen state to the model and asks the filter to switch to the panel with that key. The filter
 * has to be found before any panel is added, and DeckBuilderView exists only after the panels are
 * created.
 */
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using Jalrivia.Shared.Extensions;

public class CharacterBuilderView : BaseUIView
{
	/// <summary>
	/// Set only by Initialize, so EnablePanel and the other members that use it must be called
	/// after Initialize.
	/// </summary>
	public CharacterBuilderModel Model { get; private set; }
	
	public CharacterBuilderSelectFighterGrid SelectFighterGrid;
	
	[Header("Builder View Prefabs")]
	public DeckBuilderView DeckBuilderViewPrefab;
	public MasteryTreeView MasteryViewPrefab;
	public CharacterInfoHubView CharacterInfoHubPrefab;
	
    /// <summary>
    /// Filled at runtime by InstantiateCharacterViews with the instance made from
    /// DeckBuilderViewPrefab, so it is hidden from the inspector.
    /// </summary>
    [HideInInspector] public DeckBuilderView DeckBuilderView;
    [HideInInspector] public MasteryTreeView MasteryView;
    [HideInInspector] public CharacterInfoHubView CharacterInfoHubView;
	
	[Header("Builder View Containers")]
	public RectTransform DeckBuilderContainer;
	public RectTransform MasteryTreeContainer;
	public RectTransform CharacterInfoHubContainer;
	
	[HideInInspector]
	public AnimatablePanelFilter Choreographer;
	
	private const string decksFilterName = "DECKS";
	
	public void Initialize(CharacterBuilderModel model)
	{
		Model = model;

		// The grid is placed in the scene rather than made from a prefab, so it is switched on
		// here and later added with AddPanel instead of CreatePanel.
		SelectFighterGrid.gameObject.SetActiveSafe(true);
		BuildChoreographer();
		InstantiateCharacterViews();

		// The controller is read from the new panel instance, so this has to come after
		// InstantiateCharacterViews.
		var deckBuilderController = DeckBuilderView.GetComponent<DeckBuilderController>();
		deckBuilderController.Initialize();

        // The subscription follows the deck builder controller's Initialize call and keeps that
        // order.
        DeckBuilderView.Model.ActiveDeck.Connect(deckInfo => DeckBuilder_ActiveDeckChanged(deckInfo), false);
		
		D.Log(string.Format("Initialized {0}", Model.ToString()));
	}
	
	public void EnablePanel(CharacterBuilderModel.eBuilderState panel)
	{
		// Assigning BuilderState raises the model's BuilderStateChanged event before the filter
		// switches panels.
		Model.BuilderState = panel;
		
		// The cast matches because every panel was registered with its own eBuilderState value
		// cast to int.
		Choreographer.ChangeState((int)panel);
	}
	
	private void DeckBuilder_ActiveDeckChanged(DeckInfo deckInfo)
	{
	}
	
	/// <summary>
	/// The controller forwards every model state change here. It only logs, and only when
	/// Choreographer has not been found yet, for example when the state changes before Initialize.
	/// </summary>
	public void ModelStateChanged(CharacterBuilderModel.eBuilderState state)
	{
		if(Choreographer == null)
		{
			D.Log(string.Format("Choreo is null: {0}", state.ToString()));
			return;
		}
	}
	
	private void BuildChoreographer()
	{
		Choreographer = gameObject.GetComponent<AnimatablePanelFilter>();
	}
	
	private void InstantiateCharacterViews()
	{
		// Keys are SelectFighterGrid 2, DeckBuilder 0, MasteryTree 1 and CharacterInfoHub 3, which
		// are the enum's declared positions.
		Choreographer.AddPanel(SelectFighterGrid, SelectFighterGrid.GetComponent<RectTransform>(), (int)CharacterBuilderModel.eBuilderState.SelectFighterGrid);
		DeckBuilderView = Choreographer.CreatePanel<DeckBuilderView>(DeckBuilderViewPrefab, DeckBuilderContainer, (int)CharacterBuilderModel.eBuilderState.DeckBuilder);
		MasteryView = Choreographer.CreatePanel<MasteryTreeView>(MasteryViewPrefab, MasteryTreeContainer, (int)CharacterBuilderModel.eBuilderState.MasteryTree);
		CharacterInfoHubView = Choreographer.CreatePanel<CharacterInfoHubView>(CharacterInfoHubPrefab, CharacterInfoHubContainer, (int)CharacterBuilderModel.eBuilderState.CharacterInfoHub);
	}
}
