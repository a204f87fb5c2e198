/*
 * Main view of the deck builder. It wires the crafting controller, the single-deck view and the
 * card details view to a DeckBuilderModel, and switches the panel layout through SetState, which
 * is subscribed to the model's BuilderStateChanged event. Initialize must run first, since every
 * other method reads Model; the two event subscriptions it makes are removed in OnDestroy.
 * Selecting a card fills the details list, informs the crafting controller and sets the model to
 * the state the selection came from. As a filter item it enables input and refreshes the deck when
 * its own filter type is chosen.
 */
using System.Linq;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderView : BaseMonoBehaviour, IAnimatablePanelFilterItem
    {
        /// --------------------------------
        /// Properties
        /// --------------------------------
        #region Properties

        public DeckBuilderModel Model { get; private set; }
        /// <summary>
        /// Nearest parent Canvas, looked up once in Initialize.
        /// </summary>
        public Canvas BaseCanvas{ get; private set; }

        #endregion

        /// --------------------------------
        /// Public/Inspector vars
        /// --------------------------------
        #region Public Vars

        public DeckBuilderDecks DeckSelectPanel;
        public DeckBuilderSingleDeckView SingleDeckView;
        public DeckBuilderCardDetailsView CardDetailsView;
        public DeckBuilderCardCraftingController CraftingController;

        /// <summary>
        /// One choreographer per builder state; SetState plays the one that matches the state it
        /// receives.
        /// </summary>
        public AnimatablePanelChoreographer DefaultViewChoreo;
        public AnimatablePanelChoreographer InventoryCardSelectedChoreo;
        public AnimatablePanelChoreographer ActiveDeckCardSelectedChoreo;
        public AnimatablePanelChoreographer CraftingCardSelectedChoreo;

        public InputField ActiveDeckName;

        #endregion

        #region MonoBehaviour Methods
        
        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Model stays null if Initialize never ran, so this guard lets an uninitialized view
            // be destroyed without a null dereference.
            if (this.Model != null)
            {
                this.Model.BuilderStateChanged -= SetState;
                this.Model.BuilderFighterSet -= Model_BuilderFighterSet;
            }
        }


        #endregion

        #region Public Methods

        public void Initialize(DeckBuilderModel model)
        {
            this.Model = model;

            this.Model.BuilderStateChanged += SetState;
            this.Model.BuilderFighterSet += Model_BuilderFighterSet;

            D.Log(string.Format("Initialized {0}", this.Model.ToString()));

            BaseCanvas = GetComponentInParent<UnityEngine.Canvas>();

            // Starts in the default layout, whatever the model's current state is.
            DefaultViewChoreo.Animate(false);

            // Initialize the methods that the various controllers will use to communicate with the main builder view/controller
            this.CraftingController.Initialize(activeDeck =>
            {
                this.Model.ActiveDeck.Value = activeDeck;
                this.SingleDeckView.Initialize(Model.PlayerInfo, this.Model.ActiveDeck.Value, true); // update the deck definition and view
            });

            // Card taps in the deck view return through CardSelected, together with the card
            // collection and the state to enter.
            this.SingleDeckView.CardSelectedCallback = this.CardSelected;

            this.CardDetailsView.Initialize();
            this.CardDetailsView.DetailsClosed = () =>
            {
                this.DefaultViewChoreo.Animate(false);
            };
            // The details view's craft, upgrade and recycle actions call straight into the
            // crafting controller.
            this.CardDetailsView.OnCraftCard = CraftingController.OnCraftCard;
            this.CardDetailsView.OnUpgradeCard = CraftingController.OnUpgradeCard;
            this.CardDetailsView.OnRecycleCard = CraftingController.OnRecycleCard;
        }

        /// <summary>
        /// Returns the builder to Default and shows the deck name. The deck view is redrawn from
        /// Model.ActiveDeck, so only the name comes from deckInfo.
        /// </summary>
        public void DeckSelected(DeckInfo deckInfo)
        {
            this.Model.DeckBuilderState = DeckBuilderModel.eDeckBuilderState.Default;

            ActiveDeckName.text = deckInfo.DeckName;

            SingleDeckView.Initialize(this.Model.PlayerInfo, Model.ActiveDeck.Value, false);
        }

        /// <summary>
        /// A state with no case leaves the current layout unchanged.
        /// </summary>
        public void SetState(DeckBuilderModel.eDeckBuilderState state)
        {
            switch (state)
            {
                case DeckBuilderModel.eDeckBuilderState.ActiveDeckCardSelected:
                    ActiveDeckCardSelectedChoreo.Animate(false);
                    break;

                case DeckBuilderModel.eDeckBuilderState.Default:
                    DefaultViewChoreo.Animate(false);
                    break;

                case DeckBuilderModel.eDeckBuilderState.InventoryCardSelected:
                    InventoryCardSelectedChoreo.Animate(false);
                    break;

                case DeckBuilderModel.eDeckBuilderState.CraftingCardSelected:
                    CraftingCardSelectedChoreo.Animate(false);
                    break;
            }
        }

        /// <summary>
        /// Back moves any non-default state to Default and reports it handled. In Default it
        /// returns false, so the caller deals with back itself.
        /// </summary>
        public bool OnBackPressed()
        {
            var isHandled = false;

            if (this.Model.DeckBuilderState != DeckBuilderModel.eDeckBuilderState.Default)
            {
                this.Model.DeckBuilderState = DeckBuilderModel.eDeckBuilderState.Default;
                isHandled = true;
            }

            return isHandled;
        }

        public void PopulateViewData()
        {
            DeckSelectPanel.FighterInfo = (this.Model.ActiveFighter);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Cards without CardInfo are dropped, so the details view pages only through real cards.
        /// Model.DeckBuilderState is set to fromState and the layout follows it.
        /// </summary>
        private void CardSelected(CardView selectedCard, DeckBuilderCardCollection cardsForDisplay, DeckBuilderModel.eDeckBuilderState fromState)
        {
            CardDetailsView.Cards = cardsForDisplay.GridItems.Where(item => (item.CardInfo != null)).ToList();
            CardDetailsView.CardSelected(selectedCard);

            // The crafting controller receives the whole collection, not the filtered list given
            // to the details view.
            this.CraftingController.OnSetCurrentCard(cardsForDisplay, selectedCard, Model.FighterForDeck);

            this.Model.DeckBuilderState = fromState;
        }

        private void Model_BuilderFighterSet(FighterInfo fighter)
        {
            CardDetailsView.CreatePreview(fighter);
        }

        #endregion

        /// --------------------------------
        /// IAnimatablePanelFilterItem
        /// --------------------------------
        #region IAnimatablePanelFilterItem

        public int FilterType { get; set; }
        public AnimatablePanel AnimatablePanel { get; set; }
        /// <summary>
        /// Input on this group is switched on by Activated and off by Deactivated.
        /// </summary>
        public CanvasGroup CanvasGroup;

        public void InitializeItem()
        {
        }

        public void Activated()
        {
            CanvasGroup.interactable = true;
            CanvasGroup.blocksRaycasts = true;
            // Requires a DeckBuilderController on the same GameObject; the deck is refreshed every
            // time this panel becomes active.
            GetComponent<DeckBuilderController>().UpdateDeck();
        }

        public void Deactivated()
        {
            CanvasGroup.interactable = false;
            CanvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// The panel is active when state equals FilterType. For example, FilterType 2 with state 2
        /// activates and calls Animate(false); any other state deactivates and calls Animate(true).
        /// </summary>
        public void Animate(int state)
        {
            var v = state == FilterType;
            if (v)
            {
                Activated();
            }
            else
            {
                Deactivated();
            }
            AnimatablePanel.Animate(!v);
        }

        #endregion
    }
}
