/*
 * Holds one fighter's deck: its cards, identity and active flag, with derived properties kept out
 * of JSON. AddCard ignores a card already in the deck and stops at the MAX_NUM_CARDS_IN_DECK
 * constant. AutoFill tops up the deck from the fighter's own card definitions, or else from random
 * ones. AssignDefinitions reattaches card definitions by CardId, which CardPlayed depends on.
 * CardPlayed raises a static event that covers every deck.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static Jalrivia.GameSystem.Services.FightingService;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Wrapper class that contains information about a player's assigned deck to a fighter.
    /// Overall, the deck info will be stored as an owned inventory item in the player's inventory.
    /// </summary>

    public class DeckInfo
    {
        /// <summary>
        /// The event is static, so a subscriber receives plays from all decks and tells them apart
        /// by the deck argument.
        /// </summary>
        public static event Action<DeckInfo, CardInfo> CardPlayedEvent;

        public DeckInfo() { }
        public DeckInfo(int id, string name, bool active, string guid)
        {
            this.ID = id;
            this.DeckName = name;
            this.IsActive = active;
            Guid = guid;
        }

        public string Guid { get; set; } // InstanceId of Deck Item

        #region ASSIGNED ON SCREEN

        public string FighterName { get; set; }
        public string FighterInstanceId { get; set; }
        public string DeckName { get; set; }
        public bool IsActive { get; set; }

        #endregion // ASSIGNED ON SCREEN

        // sent back to server
        public int ID { get; set; } // Should match PlayerDeckDefinition.ID
        public List<CardInfo> Cards { get; set; }

        /// <summary>
        /// Inventory instance ids of the cards, in deck order. Cards and every card's InventoryItem
        /// must be non-null.
        /// </summary>
        [JsonIgnore]
        public List<String> CardInstances
        {
            get
            {
                return Cards.Select(item => item.InventoryItem.InstanceId).ToList();
            }
        }

        /// <summary>
        /// The float constant is truncated to int, so 3.0 gives 3 and 2.9 gives 2.
        /// </summary>
        [JsonIgnore]
        public static int MaxNumDecksPerFighter
        {
            get
            {
                return (int)(GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_DECKS_PER_FIGHTER"].Value);
            }
        }

        public void AddCards(List<CardInfo> cards)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                this.AddCard(cards[i]);
            }
        }

        public void AddCard(CardInfo card)
        {
            if (Cards == null)
            {
                Cards = new List<CardInfo>();
            }

            // A card is added only while Count is below the constant. With 20, the card added at
            // Count 19 is the last one, and later cards are dropped without notice. Duplicates are
            // found with ContainsCard's == test.
            if (!ContainsCard(card) && Cards.Count < GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value)
                Cards.Add(card);
        }

        /// <summary>
        /// Cards must be non-null here, because only AddCard and AutoFill create the list.
        /// </summary>
        public void RemoveCard(CardInfo card)
        {
            Cards.Remove(card);
        }

        public bool ContainsCard(CardInfo card)
        {
            for (int i = 0; i < Cards.Count; ++i)
            {
                if (Cards[i] == card)
                    return true;
            }
            return false;
        }

        public void AutoFill()
        {
            if (Cards == null)
            {
                Cards = new List<CardInfo>();
            }

            int numCards = (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value;
            // For example, with a maximum of 20 and 14 cards already in the deck, 6 are filled.
            int cardsToFill = numCards - Cards.Count;

            if (cardsToFill <= 0)
                return;


            GameDataStore gameData = GameDataStore.Instance;
            RandomService randomService = ServiceLocator.Get<RandomService>();

            // Attempt to fill with their own fighter cards
            var fighter = gameData.FighterMap.Values.FirstOrDefault(f => f.Name == this.FighterName);
            // If no fighter has FighterName, fighter is null and this list is empty, so the random
            // branch runs.
            var cards = gameData.CardMap.Values.Where(c => fighter != null && c.FighterId == fighter.Id).ToList();

            if (cards.Any())
            {
                // This takes the fighter's definitions in CardMap order up to cardsToFill. If the
                // fighter has fewer, say 3 of 6 needed, only 3 are added and no random cards make
                // up the rest.
                for (int i = 0; i < cards.Count() && i < cardsToFill; i++)
                {
                    Cards.Add(new CardInfo(cards[i]));
                }
            }
            else
            {
                // Random definitions come from the whole CardMap, and the first cardsToFill of
                // them are taken.
                var randomCards = randomService.RandomValues(gameData.CardMap).Take(cardsToFill);
                foreach (var card in randomCards)
                {
                    Cards.Add(new CardInfo(card));
                }
            }
        }

        /// <summary>
        /// Cards whose CardId is not in CardMap keep whatever definition they already had.
        /// </summary>
        public void AssignDefinitions()
        {
            GameDataStore gameData = GameDataStore.Instance;

            for (int i = 0; i < Cards.Count; i++)
            {
                CardInfo info = Cards[i];

                CardDefinition def = null;
                bool found = gameData.CardMap.TryGetValue(info.CardId, out def);

                if (found)
                {
                    info.CardDefinition = def;
                }
            }
        }

        public void CardPlayed(int inGameId)
        {
            // With no subscribers the search is skipped entirely.
            if (CardPlayedEvent == null)
                return;

            CardInfo playedCard = null;
            for (int i = 0; i < Cards.Count; ++i)
            {
                // Every card needs a CardDefinition here, as set by AssignDefinitions. The first
                // card with a matching InGameId is taken, and no match raises nothing.
                if (Cards[i].CardDefinition.InGameId == inGameId)
                {
                    playedCard = Cards[i];
                    break;
                }
            }

            if (playedCard != null)
            {
                CardPlayedEvent(this, playedCard);
            }
        }

        /// <summary>
        /// The deck rating is the sum of each card's own power rating, and an empty deck rates 0.
        /// </summary>
        public int GetPowerRating()
        {
            int powerRating = 0;
            for (int i = 0; i < Cards.Count; ++i)
            {
                powerRating += Cards[i].GetPowerRating();
            }

            return powerRating;
        }
    }
}
