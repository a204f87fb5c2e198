/*
 * Crafts or recycles the card currently shown for a fighter in the deck builder. Initialize stores
 * the inventory callback and the wallet, and OnSetCurrentCard stores the collection, card and
 * fighter; the craft and recycle actions depend on both. Crafting compares the wallet with the
 * card's craft cost, finds the card's catalog product, and asks the fighting service to craft it.
 * On success it reloads the card list, invalidates inventories and sends events. Recycling first
 * warns if the card is in a deck of any fighter sharing the current RarityOneFighterId. It then
 * exchanges the card's inventory item and reloads the fighter from the backend. Both paths end by
 * passing the fighter's active deck to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class DeckBuilderCardCraftingController : BaseMonoBehaviour
    {
        DeckBuilderCardCollection currentDeck;
        CardView currentCard;
        FighterInfo currentFighter;
        Action<DeckInfo> onInventoryUpdate;
        /// <summary>
        /// Taken from the user account service in Initialize and read for the craft cost check.
        /// </summary>
        private WalletInfo wallet;

        public void Initialize(Action<DeckInfo> inventoryUpdateCallback)
        {
            onInventoryUpdate = inventoryUpdateCallback;
            wallet = UserAccountService.Instance.Wallet;
        }

        public void OnSetCurrentCard(DeckBuilderCardCollection currentDeck, CardView currentCard, FighterInfo deckFighter)
        {
            this.currentDeck = currentDeck;
            this.currentCard = currentCard;
            currentFighter = deckFighter;
        }

        public void OnCraftCard()
        {
            // Nothing happens until OnSetCurrentCard has supplied a card and a collection.
            if (currentCard == null || currentDeck == null)
            {
                return;
            }

            // If the currency is short, only a dialog is shown and no craft request is made.
            if (wallet.CraftingCurrency < currentCard.CardInfo.CardDefinition.craftCost)
            {
                DialogModel.ShowGenericOkDialog("NOT ENOUGH CRAFTING CURRENCY", "YOU DO NOT HAVE ENOUGH CRAFTING CURRENCY FOR THIS WAZA!", "OK", null);
            }
            else
            {
                ICatalog catalog = FightingService.Instance.PlayerInfo.Catalog;
                List<Product> products = catalog.Products;
                int cardId = currentCard.CardInfo.CardDefinition.Id;

                // The product is matched by converting its MetadataId to an integer and comparing
                // it with the card id. If no product matches, the method does nothing and shows no
                // message.
                CardProduct wazaProduct = catalog.FindProductWithPredicate<CardProduct>(p => Convert.ToInt32(p.MetadataId) == cardId);
                if (wazaProduct != null)
                {
                    FightingService.Instance.CraftWaza(currentFighter.InventoryItem.InstanceId, wazaProduct.ProductId, () =>
                    {
                        // On success, the fighter's card items are read again from its inventory
                        // and added to the fighter.
                        List<CardInventoryItem> cards = currentFighter.Inventory.FindByType<CardInventoryItem>();
                        currentFighter.AddCards(cards);

                        // Every fighter with the same RarityOneFighterId, including the current
                        // one, has its inventory invalidated.
                        InvalidateAllRarityFighters();

                        if (onInventoryUpdate != null)
                        {
                            onInventoryUpdate(currentFighter.ActiveDeck);
                        }
                        ClydeEventBuilder.UnlockCardSendEventCLYDE(currentCard.CardInfo, "Card_Crafting");
                        // The craft cost reported here is read from the card definition, not from
                        // the server response.
                        ClydeEventBuilder.CurrencyOutSendEventCLYDE(wazaProduct.ProductId, wazaProduct.DisplayName, "CC", currentCard.CardInfo.CardDefinition.craftCost, "card_crafting");
                    }, 
                    (string error) => { DialogModel.ShowTryAgainLaterDialog(error); });
                }
            }
        }

        public void OnUpgradeCard()
        {
            // There is currently no logic behind this button.
        }

        public void OnRecycleCard()
        {
            if (currentCard == null || currentDeck == null)
            {
                return;
            }

            // A non-empty result means recycling needs the player's confirmation first.
            List<DeckInfo> decksContainingCurrentCard = DecksContainingCurrentCard();
            if (decksContainingCurrentCard.Count > 0)
            {
                string message = "WAZA CANNOT BE RECYCLED WHILE ASSIGNED TO A DECK. \n AFFECTED DECKS:\n";
                PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
                for (int i = 0; i < decksContainingCurrentCard.Count; i++)
                {
                    DeckInfo deck = decksContainingCurrentCard[i];
                    message += string.Format("{0} for {1} rank {2}\n", deck.DeckName, deck.FighterName, playerInfo.GetFighterInfoFromDeck(deck).FighterDefinition.Rarity);
                }

                DialogModel.ShowGenericYesNoDialog("WAZA ASSIGNED TO DECK",
                    "THIS WAZA IS CURRENTLY ASSIGNED TO A DECK. TO RECYCLE IT, IT NEEDS TO BE REPLACED.",
                    "REPLACE", 
                    "CANCEL", 
                    (bool replace) =>
                {
                    // Choosing REPLACE recycles at once; choosing CANCEL does nothing.
                    if (replace)
                    {
                        RecycleCard();
                    }
                });
            }
            else
            {
                RecycleCard();
            }
        }

        private void RecycleCard()
        {
            string currentFighterInstanceId = currentFighter.InventoryItem.InstanceId;
            // On a successful exchange, the fighter and its same-RarityOneFighterId fighters are
            // invalidated, then the fighter is reloaded from the backend before the callback runs.
            // A failure at either step shows a try-again dialog.
            ServiceLocator.Get<Jalrivia.GameSystem.Store.IInventoryExchange>().ExchangeInventoryItem(currentFighterInstanceId, currentCard.CardInfo.InventoryItem, () =>
            {
                currentFighter.InvalidateInventory();
                InvalidateAllRarityFighters();
                FightingService.Instance.UpdateFighterFromBackend(currentFighter, (FighterInfo fighterInfo) =>
                {
                    if (onInventoryUpdate != null)
                    {
                        onInventoryUpdate(currentFighter.ActiveDeck);
                    }
                }, 
                (string error) => { DialogModel.ShowTryAgainLaterDialog(error); }, false);
            }, 
            (string error) => { DialogModel.ShowTryAgainLaterDialog(error); });
        }

        private List<DeckInfo> DecksContainingCurrentCard()
        {
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            List<DeckInfo> decksContainingCard = new List<DeckInfo>();
            // The current fighter is included in this set, because it shares its own
            // RarityOneFighterId.
            List<FighterInfo> fighters = playerInfo.Fighters.Where(fighter => fighter.RarityOneFighterId == currentFighter.RarityOneFighterId).ToList();
            for (int i = 0; i < fighters.Count; i++)
            {
                FighterInfo fighter = fighters[i];
                for (int j = 0; j < fighter.Decks.Count; j++)
                {
                    DeckInfo d = fighter.Decks[j];
                    // Each matching deck is added once, however many copies of the card it holds.
                    if (d.ContainsCard(currentCard.CardInfo))
                    {
                        decksContainingCard.Add(d);
                    }
                }
            }

            return decksContainingCard;
        }

        private void InvalidateAllRarityFighters()
        {
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            List<FighterInfo> fighters = playerInfo.Fighters.Where(fighter => fighter.RarityOneFighterId == currentFighter.RarityOneFighterId).ToList();
            foreach (FighterInfo fighter in fighters)
            {
                fighter.InvalidateInventory();
            }
        }
    }
}
