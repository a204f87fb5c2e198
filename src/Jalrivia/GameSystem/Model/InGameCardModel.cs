/*
 * Shared state for in-game cards: the deck in use and the card objects built from it, filled by
 * InGameCardController.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;
using UnityEngine;

namespace Jalrivia.GameSystem.Model
{
    public class InGameCardModel : BaseModel
    {

        public List<InGameCard> Cards = new List<InGameCard>();

        public DeckInfo ActiveDeck
        {
            get;
            set;
        }

    }
}
