/*
 * Controller that shows the player's deck as in-game card objects. Awake creates the model, takes
 * the InGameCardView on the same GameObject and gives it that model; each OnEnable picks the
 * active fighter, or the first fighter if none is set, takes its active deck and rebuilds the
 * cards. Cards are created here without a parent, and InGameCardView.CardsAdded places them under
 * its CardParent.
 */
using UnityEngine;
using Jalrivia.Shared.MVC.Controllers;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class InGameCardController : BaseController
    {
        #region Properties

        /// <summary>
        ///  The prefab used to show the cards in game
        /// </summary>
        public InGameCard CardPrefab;

        #endregion

        #region Members and Accessors

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>The view.</value>
        public InGameCardView View
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public InGameCardModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the ViewManager
        /// </summary>
        public ViewManager ViewManager
        {
            get;
            private set;
        }

        #endregion



        void Awake()
        {
            Model = new InGameCardModel();

            // Requires an InGameCardView on this GameObject; Awake runs before OnEnable, so Model
            // and View are ready there.
            View = this.GetComponent<InGameCardView>();
            View.Model = Model;

            ViewManager = Singleton<ViewManager>.Instance;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            FightingService fightingService = ServiceLocator.Get<FightingService>();
            FighterInfo active = fightingService.PlayerInfo.ActiveFighter.Value;
            if (active == null)
            {
                active = fightingService.PlayerInfo.Fighters[0];
            }

            DeckInfo playerDeck = active.ActiveDeck;
            // Without a deck the method logs and returns, leaving the model's previous deck and
            // cards in place.
            if (playerDeck == null)
            {
                D.Log("No ActiveDeck found in " + active.InventoryItem.DisplayName);
                return;
            }
            Model.ActiveDeck = playerDeck;

            OnDeckSelected();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            for (int i = 0; i < Model.Cards.Count; i++)
            {
                Destroy(Model.Cards[i]);
            }

            Model.Cards.Clear();
        }

        public override void Initialize()
        {
            base.Initialize();
        }




        #region Event Handlers

        private void OnDeckSelected()
        {
            // Old card objects are destroyed before rebuilding, so repeated enables do not stack
            // cards; e.g. a 3-card deck always leaves exactly 3 entries in Model.Cards, in deck
            // order.
            for (int i = 0; i < Model.Cards.Count; i++)
            {
                Destroy(Model.Cards[i].gameObject);
            }
            Model.Cards.Clear();

            for (int i = 0; i < Model.ActiveDeck.Cards.Count; i++)
            {
                InGameCard newCard = Instantiate(CardPrefab);
                newCard.CardInfo = Model.ActiveDeck.Cards[i];
                Model.Cards.Add(newCard);
            }
            // The view parents the new cards only after the whole list is filled.
            View.CardsAdded();
        }

        #endregion
    }
}
