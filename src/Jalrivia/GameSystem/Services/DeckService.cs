/*
 * Keeps each fighter's decks in memory, keyed by fighter instance id, and syncs them with remote
 * cloud-script functions. Initialize must supply the remote services before GetDecks runs;
 * GetDecks fills the cache, and the read methods return nothing until it has. AddDeck and
 * UpdateDecks change the cached Deck records and send them to the backend, which returns ids and
 * guids. GetDeckInfosForFighter and GetDeckInfoForFighter build UI DeckInfo objects by matching
 * stored card instance ids against a card list the caller supplies. The template and product-id
 * helpers build decks from static game data and do not touch the cache.
 */
#define DEBUG_LEVEL_ERROR

using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.GameSystem.Services
{
    /// <summary>
    /// A Singleton for managing player decks.
    /// This service will retain the list of decks for a given fighter
    /// and provide functionality for creating and updating fighter decks
    /// </summary>
    public class DeckService : BaseMonoBehaviour
    {
        /// <summary>
        /// Make the only instance of this object statically reference
        /// so that anything outside can be given this class.
        /// </summary>
        private static DeckService instance;

        /// <summary>
        /// Set only by Initialize; every backend call goes through remoteCodeService, and
        /// remoteStorage is only stored here.
        /// </summary>
        private IRemoteCode remoteCodeService;
        private IRemoteStorage remoteStorage;

        /// <summary>
        /// Set while a GetDecks request is running so a second call fails at once instead of
        /// sending a duplicate request; both result callbacks clear it.
        /// </summary>
        private bool isGettingDecks = false;

        /// <summary>
        /// The master collection of all fighter decks
        /// Uses the multi-layer dictionary: <FighterInstanceId, Collection<Deck>
        /// </summary>
        private Dictionary<string, List<Deck>> fighterDecks;

        public DeckService() { }

        /// <summary>
        /// Retrieves or provides a deck service reference from the service locator
        /// </summary>
        public static DeckService Instance
        {
            // Looked up from the ServiceLocator on first use and then cached in the static field.
            get
            {
                if (instance == null)
                    instance = ServiceLocator.Get<DeckService>();

                return instance;
            }
        }

        /// <summary>
        /// Must run before GetDecks, AddDeck or UpdateDecks, which call remoteCodeService; it also
        /// clears the in-progress flag.
        /// </summary>
        public void Initialize(IRemoteCode remoteCode, IRemoteStorage remoteStore)
        {
            remoteCodeService = remoteCode;
            remoteStorage = remoteStore;
            isGettingDecks = false;
        }

        /// <summary>
        /// Stays false for every fighter until DecksRetrieved has built the dictionary, and for
        /// fighters the backend returned no decks for.
        /// </summary>
        public bool HasDeck(string instanceId)
        {
            if (fighterDecks == null)
                return false;

            if (!fighterDecks.ContainsKey(instanceId))
                return false;

            return true;
        }

        /// <summary>
        /// Builds one DeckInfo per cached deck, in stored order, and returns null if the fighter
        /// has no cached decks.
        /// </summary>
        public List<DeckInfo> GetDeckInfosForFighter(string instanceId, string fighterName, List<CardInfo> cardList)
        {
            if (!HasDeck(instanceId))
            {
                D.Error("Could not find fighter deck for " + fighterName + ". Was GetDecks called?");
                return null;
            }
            List<Deck> decksFromStorage = fighterDecks[instanceId];

            List<DeckInfo> decks = new List<DeckInfo>();
            foreach (Deck deck in decksFromStorage)
            {
                // Looks the deck up again by ID, so if two decks share an ID, the first one's info
                // appears once for each of them.
                DeckInfo deckInfo = GetDeckInfoForFighter(instanceId, fighterName, deck.ID, cardList);
                decks.Add(deckInfo);
            }

            return decks;
        }

        /// <summary>
        /// Returns null when the fighter has no cached decks or when no deck has deckId; the first
        /// deck with a matching ID wins.
        /// </summary>
        public DeckInfo GetDeckInfoForFighter(string instanceId, string fighterName, int deckId, List<CardInfo> cardList)
        {
            if (!HasDeck(instanceId))
            {
                D.Error("Could not find fighter deck for " + fighterName + ". Was GetDecks called?");
                return null;
            }
            List<Deck> decksFromStorage = fighterDecks[instanceId];

            foreach (Deck deck in decksFromStorage)
            {
                if (deck.ID == deckId)
                {
                    DeckInfo deckInfo = new DeckInfo
                    {
                        Guid = deck.Guid,
                        FighterName = fighterName, // this is not ideal but it is stopgap for ease of use in the UI
                        FighterInstanceId = deck.FighterInstanceId,
                        DeckName = deck.Name,
                        IsActive = deck.IsActive,
                        ID = deck.ID,
                        Cards = new List<CardInfo>()
                    };

                    // Each stored card is an inventory instance id. Ids not found in cardList are
                    // dropped, so a deck with ids [a, b, c] where only a and c are in cardList
                    // yields two cards.
                    List<CardInfo> cards = new List<CardInfo>();
                    foreach (string id in deck.Cards)
                    {
                        var newCard = FindCard(id, cardList);
                        if (newCard != null)
                            cards.Add(newCard);
                    }
                    deckInfo.AddCards(cards);
                    return deckInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// The fighter's list is created up front because the backend success path adds the new
        /// deck to fighterDecks[fighterInstance]. The deck starts with ID 0 and gets its real ID
        /// only when the backend replies.
        /// </summary>
        public void AddDeck(string fighterInstance, DeckInfo newDeck, Action<int> OnSuccess, Action<string> OnFail)
        {
            if (!fighterDecks.ContainsKey(fighterInstance))
            {
                fighterDecks.Add(fighterInstance, new List<Deck>());
            }

            Deck deck = new Deck(newDeck.DeckName, fighterInstance, newDeck.CardInstances);
            AddDeckToBackend(deck,
                (int result) =>
                {
                    // Runs after AddDeckToBackend has already added this same Deck object to the
                    // cache, so setting the ID here updates the cached entry.
                    int id = int.Parse(result.ToString());
                    deck.ID = id;

                    OnSuccess(id);
                },
                OnFail);
        }

        /// <summary>
        /// Fails without contacting the backend if the fighter has no cached decks.
        /// </summary>
        public void UpdateDecks(string fighterInstance, List<DeckInfo> updatedDecks, Action OnSuccess, Action<string> OnFail)
        {
            if (!HasDeck(fighterInstance))
            {
                OnFail(string.Format("ClientError - UpdateDecks Fighter has no deck! {0}", fighterInstance));
                return;
            }
            var oldDecks = fighterDecks[fighterInstance];
            // Cached decks whose ID is absent from updatedDecks are deleted, the others take the
            // new name, active flag and cards. Entries in updatedDecks with IDs not in the cache
            // are ignored. Removing at j and decrementing keeps the loop from skipping a deck:
            // with IDs [1, 2, 3] and updates for [1, 3], j=1 removes 2, drops back to 0, and then
            // visits 3 at index 1.
            for (int j = 0; j < oldDecks.Count; j++)
            {
                var oldDeck = oldDecks[j];
                var newDeck = updatedDecks.Find(deck => deck.ID == oldDeck.ID);
                if (newDeck == null)
                {
                    oldDecks.Remove(oldDeck);
                    j--;
                    continue;
                }

                oldDeck.Name = newDeck.DeckName;
                oldDeck.IsActive = newDeck.IsActive;
                oldDeck.Cards = newDeck.CardInstances;
            }

            // The whole remaining list for the fighter is sent, not just the changed decks.
            UpdateDecksInBackend(fighterDecks[fighterInstance], OnSuccess, OnFail);
        }

        /// <summary>
        /// An unknown templateId gives an empty DeckInfo rather than null, and card ids missing
        /// from CardMap are skipped.
        /// </summary>
        public DeckInfo GetDeckFromTemplateId(int templateId)
        {
            DeckTemplateDefinition deckTemplateDefinition = null;
            GameDataStore gameData = GameDataStore.Instance;
            DeckInfo deck = new DeckInfo();
            if (gameData.DeckTemplateMap.TryGetValue(templateId, out deckTemplateDefinition))
            {
                for (int i = 0; i < deckTemplateDefinition.CardIds.Count; i++)
                {
                    CardDefinition definition = null;
                    if (gameData.CardMap.TryGetValue(deckTemplateDefinition.CardIds[i], out definition))
                    {
                        CardInfo newCard = new CardInfo(definition);
                        deck.AddCard(newCard);
                    }
                }
            }
            return deck;
        }

        /// <summary>
        /// Each id that has a CardMap entry adds one card; unknown ids are skipped, and an empty
        /// list gives an empty deck.
        /// </summary>
        public DeckInfo GetDeckFromProductIds(List<int> productIds)
        {
            DeckInfo deck = new DeckInfo();

            GameDataStore gameData = GameDataStore.Instance;
            for (int i = 0; i < productIds.Count; i++)
            {
                CardDefinition definition = null;
                if (gameData.CardMap.TryGetValue(productIds[i], out definition))
                {
                    CardInfo newCard = new CardInfo(definition);
                    deck.AddCard(newCard);
                }
            }

            return deck;
        }

        #region Private Methods

        /// <summary>
        /// Indexes the dictionary directly, so the fighter must already have an entry.
        /// </summary>
        private Deck GetDeckFromId(string fighterInstance, int deckId)
        {
            foreach (Deck deck in fighterDecks[fighterInstance])
            {
                if (deck.ID == deckId)
                {
                    return deck;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search by inventory instance id; returns the first match or null.
        /// </summary>
        private CardInfo FindCard(string instanceId, List<CardInfo> cards)
        {
            foreach (CardInfo info in cards)
            {
                if (info.InventoryItem.InstanceId == instanceId)
                    return info;
            }

            return null;
        }

        /// <summary>
        /// Replaces the whole cache with the server response, grouping decks by their fighter id.
        /// Fighters with no decks get no entry, so HasDeck stays false for them.
        /// </summary>
        private void DecksRetrieved(string data)
        {
            DeckData deckData = JsonConvert.DeserializeObject<DeckData>(data);

            fighterDecks = new Dictionary<string, List<Deck>>();

            foreach (Deck deck in deckData.Decks)
            {
                string instanceId = deck.FighterInstanceId;
                if (!fighterDecks.ContainsKey(instanceId))
                {
                    fighterDecks.Add(instanceId, new List<Deck>());
                }

                fighterDecks[instanceId].Add(deck);
            }
        }

        public class DeckData
        {
            [JsonProperty("decks")]
            public List<Deck> Decks;
        }

        /// <summary>
        /// Serialized form of a deck, as sent to and received from the backend through the JSON
        /// property names below.
        /// </summary>
        public class Deck
        {
            /// <summary>
            /// New decks start with ID 0 and active; the backend assigns the real ID.
            /// </summary>
            public Deck(string name, string fighterInstanceId, List<string> cards)
            {
                Name = name;
                ID = 0;
                IsActive = true;
                FighterInstanceId = fighterInstanceId;
                Cards = cards;
            }

            [JsonProperty("guid")]
            public string Guid { get; set; }

            [JsonProperty("id")]
            public int ID { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("fighter")]
            public string FighterInstanceId { get; set; }

            [JsonProperty("active")]
            public bool IsActive { get; set; }

            [JsonProperty("cards")]
            public List<string> Cards { get; set; }


        }

        /// <summary>
        /// Only one fetch may run at a time. A failure reported to the retry handler shows a
        /// try-again dialog with the supplied retry callback, and the flag stays set until a final
        /// success or failure arrives.
        /// </summary>
        public void GetDecks(Action OnSuccess, Action<string> OnFail)
        {
            if (isGettingDecks == false)
            {
                isGettingDecks = true;
                remoteCodeService.Execute(
                    new PlayfabCloudScript.ExecuteParams("getDeckData", null),
                    (object response) =>
                    {
                        // The cache is rebuilt before OnSuccess runs, so callers can read decks
                        // inside their callback.
                        DecksRetrieved(response.ToString());
                        OnSuccess();
                        isGettingDecks = false;
                    },
                    (Jalrivia.Shared.GameAPIService.GameApiError error) =>
                    {
                        OnFail(error.ErrorMessage);
                        isGettingDecks = false;
                    },
                    (Jalrivia.Shared.GameAPIService.GameApiError error, Action retryCallback) =>
                    {
                        DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                        return true;
                    }
                );
            }
            else
            {
                OnFail("GetDecks already in progress");
            }
        }

        /// <summary>
        /// Sends the deck as a JSON string inside the request arguments. On success, the returned
        /// guid and card list overwrite the local ones before the deck is added to the fighter's
        /// cached list.
        /// </summary>
        private void AddDeckToBackend(Deck deck, Action<int> OnSuccess, Action<string> OnFail)
        {
            string json = JsonConvert.SerializeObject(deck);

            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("addDeck", new { deck = json }),
                (object result) =>
                {
                    Deck convertResult = JsonConvert.DeserializeObject<Deck>(result.ToString());
                    deck.Guid = convertResult.Guid;
                    deck.Cards = convertResult.Cards;
                    fighterDecks[deck.FighterInstanceId].Add(deck);
                    OnSuccess(convertResult.ID);
                },
                (Jalrivia.Shared.GameAPIService.GameApiError error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                (Jalrivia.Shared.GameAPIService.GameApiError error, Action retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        /// <summary>
        /// Sends the list as one JSON string, and on success passes nothing back, so the cache
        /// keeps the edits UpdateDecks already made. On a final failure those local edits remain in
        /// the cache.
        /// </summary>
        private void UpdateDecksInBackend(List<Deck> decks, Action OnSuccess, Action<string> OnFail)
        {
            string json = JsonConvert.SerializeObject(decks);

            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("updateDecks", new { decks = json }),
                (object result) =>
                {
                    OnSuccess();
                },
                (Jalrivia.Shared.GameAPIService.GameApiError error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                (Jalrivia.Shared.GameAPIService.GameApiError error, Action retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }
        #endregion Private Methods
    }
}
