/*
 * Builds analytics event objects from the player's current game state and passes each one to
 * ClientSideAnalytics.Instance.CreateEvent. Most event kinds use the same route: a public send
 * method calls a private collect step, which resets and fills a static struct, and then a private
 * create step copies that struct into a new event object and sends it. The static struct is the
 * only link between the two steps, so they must run in that order and must not overlap. Currency
 * in and out events are routed by currency code to per-currency builders that read the wallet
 * balance at send time. Fight begin, mode begin and mode end reuse lazily created static event
 * objects, and the fight end event copies the fight_uuid left in the fight begin object.
 */
#define DEBUG_LEVEL_ERROR

using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using static Jalrivia.GameSystem.UI.MasteryTreeView;
using Jalrivia.Shared.Analytics.Events;
using Jalrivia.Shared.Client;
using Jalrivia.Shared.Utilities;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Linq;
using System;
using Jalrivia.Shared.Storage;
using Newtonsoft.Json.Linq;

using ZalviDor.Common;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.Analytics
{
    /// <summary>
    /// Responsible for creating and sending events to the analytics service depending on the specified trigger
    /// </summary>
    public class ClydeEventBuilder
    {
        #region ChestsInEvent

        /// <summary>
        /// Carries the chest-in values from ChestsInCollectDataCLYDE to ChestsInCreateEventCLYDE.
        /// The instance fields change on every send. The constants hold the fixed quantity, amount,
        /// source and empty subsource for this event kind.
        /// </summary>
        private struct ChestsInStruct
        {
            /// <summary>
            /// Number of container entries the player holds when the data is collected, not a sum
            /// of stack counts.
            /// </summary>
            public int ChestsWallet;
            public string ItemId;
            public string ItemName;
            /// <summary>
            /// Absolute difference between the derived slot total and the container count. It is
            /// worked through in the collect step.
            /// </summary>
            public int SlotsRemaining;

            // Hardcoded
            public const int Quantity = 1;
            public const int Amount = 1;
            /// <summary>
            /// Same text the create step writes into the event's source field.
            /// </summary>
            public const string Source = "dojo_attack";
            public const string SubSource = "";
        }

        /// <summary>
        /// Only state shared by the chest-in collect and create steps. Each send overwrites it
        /// completely, so only the most recently collected values are ever sent.
        /// </summary>
        private static ChestsInStruct chestsInValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        /// <param name="container"></param>
        private static void ChestsInCollectDataCLYDE(ContainerInfo container)
        {
            // Resets every field, so nothing from an earlier chest-in send survives into this one.
            chestsInValues = new ChestsInStruct();

            // Finds slot inventory items by a fixed product id. Only the first match is used
            // below, and an empty result is handled.
            var slots = FightingService.Instance.PlayerInfo.Inventory.Value.FindByProductId<SlotInventoryItem>("SLOT-1000");
            // The length of the player's container list is used both as the chest wallet and in
            // the slot arithmetic.
            var containers = FightingService.Instance.PlayerInfo.Containers;

            // Stays 0 when no slot item exists. SlotsRemaining then equals the container count,
            // for example 3 containers give 3.
            int totalSlots = 0;
            if (slots.Count > 0)
            {
                // Takes one less than the first slot item's Count and truncates it to int. For
                // example, Count 5 gives a slot total of 4.
                totalSlots = (int) slots[0].Count - 1;
            }

            // calculate slot remaining
            chestsInValues.ChestsWallet = containers.Count;
            // The item id and name come from the container's inventory item, so the caller must
            // pass a container with InventoryItem set.
            chestsInValues.ItemId = container.InventoryItem.ProductId;
            chestsInValues.ItemName = container.InventoryItem.DisplayName;
            // Math.Abs keeps the result non-negative whichever side is larger. A slot total of 4
            // with 3 containers gives 1, and a total of 4 with 6 containers gives 2.
            chestsInValues.SlotsRemaining = Math.Abs(totalSlots - containers.Count);
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void ChestsInCreateEventCLYDE()
        {
            // A new event object is made per send. The braces that follow are a plain statement
            // block, not an object initializer, so each field is assigned in turn.
            Event_Chests_In chestsInEvent = new Event_Chests_In();
            {
                chestsInEvent.chests_wallet = chestsInValues.ChestsWallet;
                chestsInEvent.item_id = chestsInValues.ItemId;
                chestsInEvent.item_name = chestsInValues.ItemName;
                chestsInEvent.slots_remaining = chestsInValues.SlotsRemaining;
                // This literal, like quantity, amount and subsource below, matches the struct's
                // constants but is written directly.
                chestsInEvent.source = "dojo_attack";
                chestsInEvent.quantity = 1;
                chestsInEvent.amount = 1;
                chestsInEvent.subsource = string.Empty;
            }

            // The finished event goes to the analytics client. This class keeps no reference to it
            // afterwards.
            ClientSideAnalytics.Instance.CreateEvent(chestsInEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void ChestsInSendEventCLYDE(ContainerInfo container)
        {
            // Gather all the data needed for the event.
            ChestsInCollectDataCLYDE(container);

            // Create a new analytics event
            ChestsInCreateEventCLYDE();
        }

        #endregion

        #region ChestsOutEvent

        /// <summary>
        /// Same layout as the chest-in struct. It differs only in the source constant, which marks
        /// chests leaving rather than arriving.
        /// </summary>
        private struct ChestsOutStruct
        {
            public int ChestsWallet;
            public string ItemId;
            public string ItemName;
            public int SlotsRemaining;

            // Hardcoded
            public const int Quantity = 1;
            public const int Amount = 1;
            public const string Source = "open_chest";
            public const string SubSource = "";
        }

        /// <summary>
        /// Shared by the chest-out collect and create steps and overwritten on each send, so the
        /// two steps must run back to back.
        /// </summary>
        private static ChestsOutStruct chestsOutValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        /// <param name="container"></param>
        private static void ChestsOutCollectDataCLYDE(ContainerInfo container)
        {
            // Reset so no value from an earlier chest-out send is reused.
            chestsOutValues = new ChestsOutStruct();

            // Same slot lookup as the chest-in path. The first matching slot item supplies the
            // count.
            var slots = FightingService.Instance.PlayerInfo.Inventory.Value.FindByProductId<SlotInventoryItem>("SLOT-1000");
            var containers = FightingService.Instance.PlayerInfo.Containers;

            int totalSlots = 0;
            if (slots.Count > 0)
            {
                // One less than the first slot item's Count. For example, Count 8 gives 7.
                totalSlots = (int)slots[0].Count - 1;
            }

            // calculate slot remaining
            chestsOutValues.ChestsWallet = containers.Count;
            chestsOutValues.ItemId = container.InventoryItem.ProductId;
            chestsOutValues.ItemName = container.InventoryItem.DisplayName;
            // Non-negative difference, as in the chest-in path. A slot total of 7 with 2
            // containers gives 5.
            chestsOutValues.SlotsRemaining = Math.Abs(totalSlots - containers.Count);
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void ChestsOutCreateEventCLYDE()
        {
            // Event fields are assigned one by one inside a plain block.
            Event_Chests_Out chestsOutEvent = new Event_Chests_Out();
            {
                chestsOutEvent.chests_wallet = chestsOutValues.ChestsWallet;
                chestsOutEvent.item_id = chestsOutValues.ItemId;
                chestsOutEvent.item_name = chestsOutValues.ItemName;
                chestsOutEvent.slots_remaining = chestsOutValues.SlotsRemaining;
                chestsOutEvent.quantity = 1;
                chestsOutEvent.amount = 1;
                // The fixed source text identifies the chest-out trigger. Quantity and amount are
                // always 1 here.
                chestsOutEvent.source = "open_chest";
                chestsOutEvent.subsource = string.Empty;
            }

            // Sends the chest-out event through the shared analytics client.
            ClientSideAnalytics.Instance.CreateEvent(chestsOutEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void ChestsOutSendEventCLYDE(ContainerInfo container)
        {
            // Gather all the data needed for the event.
            ChestsOutCollectDataCLYDE(container);

            // Create a new analytics event
            ChestsOutCreateEventCLYDE();
        }

        #endregion

        #region CurrencyInEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void CurrencyInCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void CurrencyInCreateEventCLYDE(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            // Reads the balance for the code before routing. A failure to read it stops every
            // branch, including the shard route, before any event is built.
            int wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];

            // Exact, case-sensitive routing. HC goes to the gems builder, SC to coins, CC to
            // essence, and the codes IsShardCurrency accepts go to shards. Any other code sends
            // nothing.
            switch (currencyCode)
            {
                case "HC":
                {
                    // Each builder reads the wallet again itself, so the balance sent is the one
                    // at build time.
                    BuildGemsInEvent(itemId, itemName, currencyCode, amount, source);
                    break;
                }
                case "SC":
                {
                    BuildCoinsInEvent(itemId, itemName, currencyCode, amount, source);
                    break;
                }
                case "CC":
                {
                    BuildEssencesInEvent(itemId, itemName, currencyCode, amount, source);
                    break;
                }
                default:
                {
                    // Codes that are neither the three named ones nor a shard code fall through
                    // without an event or a log.
                    if (IsShardCurrency(currencyCode))
                    {
                        BuildShardsInEvent(itemId, itemName, currencyCode, amount, source);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true for exactly four codes, compared with ordinal string equality. Null, empty
        /// or differently cased codes return false.
        /// </summary>
        private static bool IsShardCurrency(string currencyCode)
        {
            bool isShard = false;
            // The four checks are independent alternatives. The order does not matter, because
            // each one only sets the flag to true.
            if (currencyCode == "FC")
            {
                isShard = true;
            }
            else if (currencyCode == "LC")
            {
                isShard = true;
            }
            else if (currencyCode == "WC")
            {
                isShard = true;
            }
            else if (currencyCode == "EC")
            {
                isShard = true;
            }

            return isShard;
        }

        /// <summary>
        /// Builds a gems-in event. The wallet field is the current balance for the code, and
        /// quantity is always 1.
        /// </summary>
        private static void BuildGemsInEvent(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            Event_Gems_In e = new Event_Gems_In();
            {
                // The balance is whatever the wallet holds at this moment, whether or not the
                // grant has already been applied to it.
                e.gems_wallet = (int) UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = 1;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds an essence-in event in the same way as the gems builder, with the balance read
        /// for the passed code.
        /// </summary>
        private static void BuildEssencesInEvent(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            Event_Essence_In e = new Event_Essence_In();
            {
                e.essence_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = 1;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds a shards-in event. Unlike the other builders, its wallet value does not use the
        /// code's own entry.
        /// </summary>
        private static void BuildShardsInEvent(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            Event_Shards_In e = new Event_Shards_In();
            {
                WalletInfo wallet = UserAccountService.Instance.Wallet;
                // Sums the four element balances from the wallet properties and then adds the
                // granted amount. For example, balances 10, 5, 0 and 2 with amount 3 give 20.
                e.shards_wallet = (int)(wallet.EarthCurrency + wallet.FireCurrency + wallet.WaterCurrency + wallet.LightningCurrency) + amount;
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = 1;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds a coins-in event with the current balance for the code, and quantity fixed at 1.
        /// </summary>
        private static void BuildCoinsInEvent(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            Event_Coins_In e = new Event_Coins_In();
            {
                // The cast truncates any fractional balance to int.
                e.coins_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = 1;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Sends the normal per-product currency events for each granted item, then works out how
        /// much more of each currency the caller reports than the granted bundles list. It sends
        /// one extra event per currency with that surplus, using fixed bonus ids and the source
        /// fight_bonus. An empty source, a null list or an empty list sends nothing.
        /// </summary>
        public static void CurrencyInSendEventCLYDE(List<GrantResponse> granted, Dictionary<string, int> currencies, string source)
        {
            // Only string.Empty stops here. A null source is not equal to string.Empty, so it
            // continues.
            if (source == string.Empty)
            {
                return;
            }

            // A switch on a bool with only a true case, so a null list falls through and does
            // nothing.
            switch (granted != null)
            {
                case true:
                {
                    if (granted.Count > 0)
                    {
                        // Collects surplus amounts per currency code across all granted items
                        // before any bonus event is sent.
                        Dictionary<string, int> bundleValues = new Dictionary<string, int>();

                        foreach (GrantResponse item in granted)
                        {
                            // Catalog lookup by the grant's ItemId. Granted items that are not in
                            // the catalog are skipped entirely, with no event and no surplus.
                            Product p = FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(item.ItemId);

                            // Gold, gems, ect
                            switch (p != null)
                            {
                                case true:
                                {
                                    // Sends the listed bundle quantities through the Product
                                    // overload before the surplus is calculated. Non-bundle
                                    // products reach here but produce no currency event.
                                    CurrencyInSendEventCLYDE(p, source);

                                    // if was in a bundle we need to calculate the value differently from the above.
                                    switch (p.ProductClass)
                                    {
                                        case Product.Class.CurrencyBundle:
                                        {
                                            // include the rest of the bundle in the calculation
                                            var currencyBundle = p as CurrencyBundle;

                                            // Only codes the caller put in currencies take part. A
                                            // bundle currency the caller did not report adds no
                                            // surplus.
                                            if (currencies.Keys.Contains(currencyBundle.CurrencyCode))
                                            {
                                                // The surplus is the reported total minus the
                                                // bundle's listed quantity. For example, 150
                                                // reported and 100 listed gives 50, while 100
                                                // reported and 100 listed gives 0 and is dropped.
                                                int value = currencies[currencyBundle.CurrencyCode] - (int)currencyBundle.Quantity;

                                                if (value > 0)
                                                {
                                                    // The same code from several granted items is
                                                    // summed. Each item subtracts its own quantity from
                                                    // the full reported total, so two 100-coin bundles
                                                    // against 150 reported add 50 twice, giving 100.
                                                    if (bundleValues.Keys.Contains(currencyBundle.CurrencyCode))
                                                    {
                                                        bundleValues[currencyBundle.CurrencyCode] += value;
                                                    }
                                                    else
                                                    {
                                                        bundleValues.Add(currencyBundle.CurrencyCode, value);
                                                    }
                                                }
                                            }

                                            break;
                                        }
                                        case Product.Class.Bundle:
                                        {
                                            // look for currencies in the bundle
                                            var bundle = p as Bundle;

                                            // check all content for currencies
                                            for (int i = 0; i < bundle.Contents.Count; i++)
                                            {
                                                // Exact type comparison, so only entries whose
                                                // runtime type is ContentCurrency itself are
                                                // counted, not subclasses.
                                                if (bundle.Contents[i].GetType() == typeof(Bundle.ContentCurrency))
                                                {
                                                    var currency = (Bundle.ContentCurrency)bundle.Contents[i];

                                                    if (currencies.Keys.Contains(currency.CurrencyCode))
                                                    {
                                                        // Same surplus rule as for currency bundles: the
                                                        // reported amount minus this content entry's listed
                                                        // quantity.
                                                        int value = currencies[currency.CurrencyCode] - (int) currency.Quantity;

                                                        if (value > 0)
                                                        {
                                                            // Accumulates with any surplus already recorded for
                                                            // this code from earlier items or entries.
                                                            if (bundleValues.Keys.Contains(currency.CurrencyCode))
                                                            {
                                                                bundleValues[currency.CurrencyCode] += value;
                                                            }
                                                            else
                                                            {
                                                                bundleValues.Add(currency.CurrencyCode, value);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // fire off any bundle currencies we need to grant limited source text
                        foreach (KeyValuePair<string, int> bundleValue in bundleValues)
                        {
                            // Sends one event per code with a positive surplus. It goes through
                            // the normal routing, so a code that routes nowhere produces no bonus
                            // event.
                            CurrencyInCreateEventCLYDE("bonus_000", "bonus", bundleValue.Key, bundleValue.Value, "fight_bonus");
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyInSendEventCLYDE(List<GrantResponse> granted, string source)
        {
            // Returns only for exactly string.Empty. A null source continues.
            if (source == string.Empty)
            {
                return;
            }

            switch (granted != null)
            {
                case true:
                {
                    if (granted.Count > 0)
                    {
                        foreach (GrantResponse item in granted)
                        {
                            // Granted items that are not in the catalog are skipped.
                            Product p = FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(item.ItemId);

                            // Gold, gems, ect
                            switch (p != null)
                            {
                                case true:
                                {
                                    // The currency bundle check uses the class from the grant
                                    // response, while the bundle check below uses the catalog
                                    // product's class.
                                    if (item.GetProductClass() == Product.Class.CurrencyBundle)
                                    {
                                        var data = p as CurrencyBundle;
                                        // The event uses the catalog entry's listed quantity, not
                                        // an amount from the grant response.
                                        CurrencyInCreateEventCLYDE(data.ProductId, data.DisplayName, data.CurrencyCode, (int)data.Quantity, source);
                                    }
                                    else if (p.ProductClass == Product.Class.Bundle)
                                    {
                                        // look for currencies in the bundle
                                        var data = p as Bundle;

                                        // check all content for currencies
                                        for (int j = 0; j < data.Contents.Count; j++)
                                        {
                                            // Exact runtime type match selects the currency
                                            // entries of the bundle.
                                            if (data.Contents[j].GetType() == typeof(Bundle.ContentCurrency))
                                            {
                                                var currency = (Bundle.ContentCurrency)data.Contents[j];

                                                // Every currency entry reuses the bundle's id and
                                                // name. A bundle holding coins and gems therefore
                                                // yields two events with the same item id, one per
                                                // currency route.
                                                CurrencyInCreateEventCLYDE(data.ProductId, data.DisplayName, currency.CurrencyCode, (int)currency.Quantity, source);
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyInSendEventCLYDE(Product product, string source)
        {
            if (source == string.Empty)
            {
                return;
            }

            // Only CurrencyBundle and Bundle classes send anything. Every other class returns
            // silently.
            if (product.ProductClass == Product.Class.CurrencyBundle)
            {
                var data = product as CurrencyBundle;
                CurrencyInCreateEventCLYDE(data.ProductId, data.DisplayName, data.CurrencyCode, (int)data.Quantity, source);
            }
            else if (product.ProductClass == Product.Class.Bundle)
            {
                // look for currencies in the bundle
                var data = product as Bundle;

                // check all content for currencies
                for (int j = 0; j < data.Contents.Count; j++)
                {
                    // Only entries whose runtime type is exactly ContentCurrency are sent. Other
                    // bundle contents are ignored.
                    if (data.Contents[j].GetType() == typeof(Bundle.ContentCurrency))
                    {
                        var currency = (Bundle.ContentCurrency)data.Contents[j];

                        // One event per currency entry, each carrying the bundle's own id and
                        // name.
                        CurrencyInCreateEventCLYDE(data.ProductId, data.DisplayName, currency.CurrencyCode, (int)currency.Quantity, source);
                    }
                }
            }
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyInSendEventCLYDE(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            // Skips only on exactly string.Empty and otherwise routes by code. Codes that route
            // nowhere send nothing.
            if (source != string.Empty)
            {
                CurrencyInCreateEventCLYDE(itemId, itemName, currencyCode, amount, source);
            }
        }

        #endregion

        #region CurrencyOutEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void CurrencyOutCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void CurrencyOutCreateEventCLYDE(string itemId, string itemName, string currencyCode, int amount, string source, int quantity = 1)
        {
            // The balance is read before routing, as on the currency-in side, so a failure to read
            // it stops every branch.
            int wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];

            // HC, SC and CC go to their builders, shard codes go to the shard builder, and
            // anything else sends nothing.
            switch (currencyCode)
            {
                case "HC":
                {
                    BuildGemsOutEvent(itemId, itemName, currencyCode, amount, source, quantity);
                    break;
                }
                case "SC":
                {
                    BuildCoinsOutEvent(itemId, itemName, currencyCode, amount, source, quantity);
                    break;
                }
                case "CC":
                {
                    BuildEssencesOutEvent(itemId, itemName, currencyCode, amount, source, quantity);
                    break;
                }
                default:
                {
                    if (IsShardCurrency(currencyCode))
                    {
                        BuildShardsOutEvent(itemId, itemName, currencyCode, amount, source, quantity);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a gems-out event with the current balance for the code and the caller's quantity.
        /// </summary>
        private static void BuildGemsOutEvent(string itemId, string itemName, string currencyCode, int amount, string source, int quantity)
        {
            Event_Gems_Out e = new Event_Gems_Out();
            {
                e.gems_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = quantity;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds an essence-out event from the code's current balance, and passes amount and
        /// quantity through unchanged.
        /// </summary>
        private static void BuildEssencesOutEvent(string itemId, string itemName, string currencyCode, int amount, string source, int quantity)
        {
            Event_Essence_Out e = new Event_Essence_Out();
            {
                e.essence_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = quantity;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds a shards-out event. Unlike shards-in, it starts from the code's own balance
        /// rather than the four-element sum.
        /// </summary>
        private static void BuildShardsOutEvent(string itemId, string itemName, string currencyCode, int amount, string source, int quantity)
        {
            Event_Shards_Out e = new Event_Shards_Out();
            {
                e.shards_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                // Adds the spent amount to the current balance. For example, a balance of 12 and a
                // spend of 3 give 15.
                e.shards_wallet = e.shards_wallet + amount;
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = quantity;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Builds a coins-out event with the current balance for the code.
        /// </summary>
        private static void BuildCoinsOutEvent(string itemId, string itemName, string currencyCode, int amount, string source, int quantity)
        {
            Event_Coins_Out e = new Event_Coins_Out();
            {
                e.coins_wallet = (int)UserAccountService.Instance.Wallet.Currencies[currencyCode];
                e.item_id = itemId;
                e.item_name = itemName;
                e.amount = amount;
                e.quantity = quantity;
                e.source = source;
            }

            ClientSideAnalytics.Instance.CreateEvent(e);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyOutSendEventCLYDE(string itemId, string itemName, string currencyCode, int amount, string source)
        {
            // Passes the arguments straight to routing without checking source, so an empty source
            // still produces an event.
            CurrencyOutCreateEventCLYDE(itemId, itemName, currencyCode, amount, source);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyOutSendEventCLYDE(Offer offer, string source)
        {
            // see if any currency prices have been set
            foreach (var currencyCode in offer.Pricepoints.CurrencyCodes)
            {
                // send an event for each currency whose amount is greater than zero
                int amount = (int)offer.Pricepoints[currencyCode];

                if (amount > 0)
                {
                    // Each event carries the offer's product id and name, so an offer priced in
                    // two currencies produces two events with the same item id.
                    CurrencyOutCreateEventCLYDE(offer.Product.ProductId, offer.Product.DisplayName, currencyCode, amount, source);
                }
            }
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void CurrencyOutSendEventCLYDE(Offer offer, int quantity, string source)
        {
            // see if any currency prices have been set
            foreach (var currencyCode in offer.Pricepoints.CurrencyCodes)
            {
                // send an event for each currency whose amount is greater than zero
                int amount = (int)offer.Pricepoints[currencyCode];

                if (amount > 0)
                {
                    // The amount sent is the total for all units, while quantity records how many
                    // units were bought.
                    CurrencyOutCreateEventCLYDE(offer.Product.ProductId, offer.Product.DisplayName, currencyCode, amount * quantity, source, quantity);
                }
            }
        }

        #endregion

        #region DefenderTeamUpdateEvent

        /// <summary>
        /// Public struct carrying the defender-update values between collect and create. Only the
        /// static field below holds an instance.
        /// </summary>
        public struct DefenderTeamUpdateStruct
        {
            public string DojoUuid;
            public string CharacterId;
            public string CharacterName;
            public int MasteriesInvested;
        }

        /// <summary>
        /// Shared by the defender collect and create steps, and overwritten on every send.
        /// </summary>
        private static DefenderTeamUpdateStruct DefenderTeamUpdateValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void DefenderTeamUpdateCollectDataCLYDE(FighterInfo fighter)
        {
            // Reset so no field from an earlier defender update carries over.
            DefenderTeamUpdateValues = new DefenderTeamUpdateStruct();

            // Reads the dojo id from the dojo service at send time, so a defensive dojo must exist
            // when this runs.
            DefenderTeamUpdateValues.DojoUuid = DojoService.Instance.DojoDataModel.DefensiveDojo.Guid;
            // The character id is the definition id as text, not the fighter instance id.
            DefenderTeamUpdateValues.CharacterId = fighter.FighterDefinition.Id.ToString();
            DefenderTeamUpdateValues.CharacterName = fighter.FighterDefinition.Name;
            DefenderTeamUpdateValues.MasteriesInvested = fighter.MasteriesInvested;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void DefenderTeamUpdateCreateEventCLYDE()
        {
            // Fields are copied one by one from the static struct.
            Event_Dojo_Defender_Team_Update defenderTeamUpdateEvent = new Event_Dojo_Defender_Team_Update();
            {
                defenderTeamUpdateEvent.dojo_uuid = DefenderTeamUpdateValues.DojoUuid;
                defenderTeamUpdateEvent.character_id = DefenderTeamUpdateValues.CharacterId;
                defenderTeamUpdateEvent.character_name = DefenderTeamUpdateValues.CharacterName;
                defenderTeamUpdateEvent.masteries_invested = DefenderTeamUpdateValues.MasteriesInvested;
            }

            // Sends the defender update through the analytics client.
            ClientSideAnalytics.Instance.CreateEvent(defenderTeamUpdateEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void DefenderTeamUpdateSendEventCLYDE(FighterInfo fighter)
        {
            // Gather all the data needed for the event.
            DefenderTeamUpdateCollectDataCLYDE(fighter);

            // Create a new analytics event
            DefenderTeamUpdateCreateEventCLYDE();
        }

        #endregion

        #region FightBeginEvent

        /// <summary>
        /// Lazily creates one fight-begin event that every send reuses. Fields persist between
        /// sends, so any field a branch does not write keeps the previous fight's value.
        /// </summary>
        public static Event_Fight_Begin FightBeginEvent
        {
            get
            {
                if (fightBeginEvent == null)
                {
                    fightBeginEvent = new Event_Fight_Begin();
                }

                return fightBeginEvent;
            }
        }

        /// <summary>
        /// Backing field for the shared fight-begin event. It stays null until the property is
        /// first read.
        /// </summary>
        private static Event_Fight_Begin fightBeginEvent;

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        public static void FightBeginSendEventCLYDE(BattleContext context)
        {
            // The context stores its origin separately, and it is cast to the enum here.
            BattleContext.FightOrigin fightMode = (BattleContext.FightOrigin)context.Origin;

            // Without an attack service nothing is sent, and the shared event is not touched.
            if (AttackService.Instance == null)
            {
                return;
            }

            // The mode id is written before the origin switch, so it is updated even when the
            // default branch throws.
            FightBeginEvent.mode_uuid = AttackService.Instance.GetModeGuid(fightMode);

            // Each known origin fills step_id, step_name and reward from its own source. A missing
            // source object leaves those three fields unchanged.
            switch (fightMode)
            {
                case BattleContext.FightOrigin.Story:
                {
                    var node = context.ChapterNode;
                    // A null chapter node leaves the step fields as they were from the previous
                    // fight.
                    if (node != null)
                    {
                        // The step id is the node definition's id as text, and the name comes from
                        // the node's fighter.
                        FightBeginEvent.step_id = node.Definition.Id.ToString();
                        FightBeginEvent.step_name = node.FighterInfo.FighterDefinition.Name;
                        // The reward recorded is the chapter's top-tier reward.
                        FightBeginEvent.reward = node.ChapterInfo.GetTopTierReward();
                    }
                    break;
                }
                case BattleContext.FightOrigin.DojoChallenge:
                {
                    var challenge = context.ChallengeInfo;
                    if (challenge != null)
                    {
                        // For dojo challenges, the challenge's own id and name become the step.
                        FightBeginEvent.step_id = challenge.Guid;
                        FightBeginEvent.step_name = challenge.ChallengeName;
                        FightBeginEvent.reward = challenge.GetRewardBundle();
                    }
                    break;
                }
                // For live events, the step fields are set only when active details exist, and the
                // reward is set separately only when a reward definition exists.
                case BattleContext.FightOrigin.LiveEvent:
                {
                    var liveEvent = context.LiveEvent;
                    if (liveEvent != null)
                    {
                        if (liveEvent.ActiveDetails != null)
                        {
                            FightBeginEvent.step_id = liveEvent.ActiveDetails.Definition.Id.ToString();
                            FightBeginEvent.step_name = liveEvent.ActiveDetails.FighterInfo.FighterDefinition.Name;
                        }
                        {
                            // The reward definition is fetched here for the null check and fetched
                            // again below for its product id.
                            var rewardDefinition = liveEvent.GetRewardDefinition();
                            if (rewardDefinition != null)
                            {
                                FightBeginEvent.reward = liveEvent.GetRewardDefinition().ProductId;
                            }
                        }
                    }
                    break;
                }
                default:
                    // An unknown origin throws after mode_uuid has already been written to the
                    // shared event. No begin event is sent in that case.
                    throw new Exception("Invalid Fight Mode!");
            }

            // Derives the fight id from step_id through MD5.GenerateGuid. FightEndCollectDataCLYDE
            // later copies this value, so a fight-end event carries the id of the latest
            // fight-begin event.
            FightBeginEvent.fight_uuid = MD5.GenerateGuid(FightBeginEvent.step_id);

            // Fighter index 0 is read as the player, so the context needs at least one fighter.
            var player1 = context.Fighters[0].Fighter;
            // Float division gives a fraction of maximum health, for example 75 of 100 gives 0.75.
            // Unlike the fight-end value, it is not clamped.
            FightBeginEvent.starting_health = player1.FighterHPCurrent / (float)player1.FighterHPMax;
            // The deck id also comes from fighter index 0.
            FightBeginEvent.deck_uuid = context.Fighters[0].Deck.Guid;

            // The same shared instance is sent each time, with whatever fields the latest fight
            // wrote.
            ClientSideAnalytics.Instance.CreateEvent(FightBeginEvent);
        }

        #endregion

        #region FightEndEvent

        /// <summary>
        /// Holds fight-end values between collect and create. CardsUsed and RageUsed are constants
        /// that the create step writes as they are.
        /// </summary>
        private struct FightEndStruct
        {
            public string ModeUuid;
            public string FightUuid;
            public string DeckUuid;
            public string MasteryUuid;
            public string DojoUuid;
            public string CharacterId;
            public string CharacterName;
            public int MasteriesInvested;
            public int DifficultyLevel;
            public float EndingHealth;
            public string Result;
            public int DamageDealt;
            public int DamageTaken;
            public int OpponentEndingHealth;
            public int Duration;
            public bool IsFriend;

            // Hardcoded
            public const int CardsUsed = -1;   // We are not currently tracking cards used through anayltics, hardcoded to -1 for this story.
            public const bool RageUsed = false; // We are not implementing the rage feature, hardcoding this to false
        }

        /// <summary>
        /// Shared by the fight-end collect and create steps, and overwritten on each send.
        /// </summary>
        private static FightEndStruct fightEndValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void FightEndCollectDataCLYDE(BattleResults result)
        {
            // Reset first, so string fields not set below are null, and the create step turns
            // those nulls into "-".
            fightEndValues = new FightEndStruct();

            // Index 0 is the player and index 1 the opponent, so the context needs at least two
            // fighters.
            var player = result.Context.Fighters[0];
            var opponent = result.Context.Fighters[1];

            // Damage is health lost since the initial value. For example, 100 initial and 40
            // current give 60. It is not clamped, so current health above initial gives a negative
            // figure.
            int opponentDmgTaken = opponent.FighterInitialHP - opponent.Fighter.FighterHPCurrent;
            int playerDmgTaken = player.FighterInitialHP - player.Fighter.FighterHPCurrent;

            // Casts before dividing so the result is a fraction. For example, 30 of 120 gives
            // 0.25.
            float endingHealth = (float)player.Fighter.FighterHPCurrent / player.Fighter.FighterHPMax;
            int opponentEndingHealth = opponent.Fighter.FighterHPCurrent;

            fightEndValues.CharacterId = player.Fighter.FighterDefinition.Id.ToString();
            fightEndValues.CharacterName = player.Fighter.FighterDefinition.Name;
            fightEndValues.MasteriesInvested = player.Fighter.MasteriesInvested;
            // Negative fractions become 0. Values above 1 pass through unchanged.
            fightEndValues.EndingHealth = endingHealth < 0 ? 0 : endingHealth;
            fightEndValues.Result = result.TypeOfResult.ToString();
            fightEndValues.DamageDealt = opponentDmgTaken;
            fightEndValues.DamageTaken = playerDmgTaken;
            // Negative opponent health is reported as 0.
            fightEndValues.OpponentEndingHealth = opponentEndingHealth >= 0 ? opponentEndingHealth : 0;
            // The battle duration is truncated to a whole number.
            fightEndValues.Duration = (int)result.Context.BattleDuration;
            // Any owner id other than the literal "LocalFighter" marks the player fighter as a
            // friend.
            fightEndValues.IsFriend = player.Fighter.OwnerId == "LocalFighter" ? false : true;

            // Defaults for origins the switch below does not handle: an empty mode id, difficulty
            // -1 and an empty dojo id. Unlike the begin event, no exception is raised.
            string modeUuid = string.Empty;
            int difficultyLevel = -1;
            string dojoUuid = string.Empty;

            switch ((BattleContext.FightOrigin)result.Context.Origin)
            {
                case (BattleContext.FightOrigin.Story):
                {
                    modeUuid = AttackService.Instance.Story.Guid;
                    // Turns the zero-based difficulty id into a one-based level. For example, id 0
                    // becomes 1 and id 2 becomes 3.
                    difficultyLevel = result.Context.ChapterNode.ChapterInfo.Definition.ChapterDifficultyId + 1;
                    break;
                }
                case (BattleContext.FightOrigin.DojoChallenge):
                {
                    modeUuid = AttackService.Instance.Challenge.Guid;
                    // For dojo challenges, the dojo id field holds the challenge's id.
                    dojoUuid = result.Context.ChallengeInfo.Guid;
                    break;
                }
                case (BattleContext.FightOrigin.LiveEvent):
                {
                    modeUuid = AttackService.Instance.LiveEvent.Guid;
                    break;
                }
            }

            fightEndValues.DifficultyLevel = difficultyLevel;
            fightEndValues.DojoUuid = dojoUuid;

            // Copies the id written by the latest fight-begin send. If no begin event was sent in
            // this run, the getter creates a blank one here and its default is copied.
            fightEndValues.FightUuid = FightBeginEvent.fight_uuid;

            // A mode guid of null leaves ModeUuid null, which the create step sends as "-". An
            // empty string is kept as it is.
            if (modeUuid != null)
            {
                fightEndValues.ModeUuid = modeUuid;
            }

            // The deck and mastery ids are copied only when non-null, which leaves the reset null
            // that the create step replaces.
            if (player.Deck.Guid != null)
            {
                fightEndValues.DeckUuid = player.Deck.Guid;
            }

            if (player.Fighter.MasteryGuid != null)
            {
                fightEndValues.MasteryUuid = player.Fighter.MasteryGuid;
            }
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void FightEndCreateEventCLYDE()
        {
            Event_Fight_End fightEndEvent = new Event_Fight_End();
            {
                fightEndEvent.character_id = fightEndValues.CharacterId;
                fightEndEvent.character_name = fightEndValues.CharacterName;
                fightEndEvent.masteries_invested = fightEndValues.MasteriesInvested;
                fightEndEvent.difficulty_level = fightEndValues.DifficultyLevel;
                fightEndEvent.result = fightEndValues.Result;
                fightEndEvent.dmg_dealt = fightEndValues.DamageDealt;
                fightEndEvent.dmg_taken = fightEndValues.DamageTaken;
                fightEndEvent.ending_health = fightEndValues.EndingHealth;
                fightEndEvent.opponent_ending_health = fightEndValues.OpponentEndingHealth;
                fightEndEvent.duration = fightEndValues.Duration;

                // Null ids are sent as "-". Empty strings are not replaced, so a non-challenge
                // fight sends an empty dojo id rather than "-".
                fightEndEvent.mode_uuid = fightEndValues.ModeUuid != null ? fightEndValues.ModeUuid : "-";
                fightEndEvent.fight_uuid = fightEndValues.FightUuid != null ? fightEndValues.FightUuid : "-";
                fightEndEvent.deck_uuid = fightEndValues.DeckUuid != null ? fightEndValues.DeckUuid : "-";
                fightEndEvent.mastery_uuid = fightEndValues.MasteryUuid != null ? fightEndValues.MasteryUuid : "-";
                fightEndEvent.dojo_uuid = fightEndValues.DojoUuid != null ? fightEndValues.DojoUuid : "-";

                fightEndEvent.is_friend = fightEndValues.IsFriend;

                // Neither of these values is tracked yet, so they are sent hardcoded.
                fightEndEvent.cards_used = FightEndStruct.CardsUsed;
                fightEndEvent.rage_used = FightEndStruct.RageUsed;
            }

            // Sends the fight-end event.
            ClientSideAnalytics.Instance.CreateEvent(fightEndEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void FightEndSendEventCLYDE(BattleResults result)
        {
            // Gather all the data needed for the event.
            FightEndCollectDataCLYDE(result);

            // Create a new analytics event
            FightEndCreateEventCLYDE();
        }

        #endregion

        #region InstallEvent

        /// <summary>
        /// Attribution fields filled from the install conversion data. Any field whose key is
        /// absent stays null.
        /// </summary>
        private struct InstallStruct
        {
            public string Network;
            public string Tracker;
            public string CampaignName;
            public string AdgroupName;
            public string AdName;
            public string CampaignId;
            public string AdgroupId;
            public string AdId;
        }

        /// <summary>
        /// Shared by the install collect and create steps. The processing method writes into it by
        /// reference.
        /// </summary>
        private static InstallStruct installValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void InstallCollectDataCLYDE(JObject installObject)
        {
            // Reset so an earlier install payload cannot leak into this one.
            installValues = new InstallStruct();

            // The object must contain the af_status key. JObject's indexer returns null for a
            // missing key, and calling ToString on that throws. The comparison is exact and
            // case-sensitive.
            if (installObject["af_status"].ToString() == "Organic")
            {
                ProcessAFConversionData(installObject, true, ref installValues);
            }
            else
            {
                ProcessAFConversionData(installObject, false, ref installValues);
            }
        }

        /// <summary>
        /// Walks every property of the conversion data. For non-organic installs, eight known keys
        /// are copied into matching fields and all others are ignored. For organic installs, only
        /// Network is set.
        /// </summary>
        private static void ProcessAFConversionData(JObject installObject, bool isOrganic, ref InstallStruct installValues)
        {
            foreach (var installData in installObject)
            {
                // JToken.ToString renders a nested object or array as JSON text, so such values
                // are stored as JSON strings.
                string data = installData.Value.ToString() ?? string.Empty;

                // The organic flag is checked inside the loop, but it is the same for every
                // property.
                if (!isOrganic)
                {
                    switch (installData.Key)
                    {
                        case "media_source":
                        {
                            installValues.Network = data;
                            break;
                        }
                        case "clickid":
                        {
                            installValues.Tracker = data;
                            break;
                        }
                        case "campaign":
                        {
                            installValues.CampaignName = data;
                            break;
                        }
                        case "adset":
                        {
                            installValues.AdgroupName = data;
                            break;
                        }
                        case "ad":
                        {
                            installValues.AdName = data;
                            break;
                        }
                        case "campaign_id":
                        {
                            installValues.CampaignId = data;
                            break;
                        }
                        case "adset_id":
                        {
                            installValues.AdgroupId = data;
                            break;
                        }
                        case "ad_id":
                        {
                            installValues.AdId = data;
                            break;
                        }
                    }
                }
                else
                {
                    // Written once per property with the same value. Since af_status must be
                    // present, an organic install always ends with Network set and every other
                    // field null.
                    installValues.Network = "Organic";
                }
            }
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void InstallCreateEventCLYDE()
        {
            // Copies the eight attribution fields, including nulls, into a new install event.
            Event_Install installEvent = new Event_Install();
            {
                installEvent.network = installValues.Network;
                installEvent.tracker = installValues.Tracker;
                installEvent.campaign_name = installValues.CampaignName;
                installEvent.adgroup_name = installValues.AdgroupName;
                installEvent.ad_name = installValues.AdName;
                installEvent.campaign_id = installValues.CampaignId;
                installEvent.adgroup_id = installValues.AdgroupId;
                installEvent.ad_id = installValues.AdId;
            }

            // Sends the install event.
            ClientSideAnalytics.Instance.CreateEvent(installEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void InstallEventCLYDE(JObject installObject)
        {
            // check the first install variable to determine if we need to trigger the event or not
            PersistentValue<bool> hasInstalled = new PersistentValue<bool>(Priority.Critical, "ANALYTICS.NEWINSTALL", false);

            // A switch on the negated flag, where true means no install event has been recorded
            // yet.
            switch (!hasInstalled.Value)
            {
                case true:
                {
                    D.Log("New Install", new object[0]);

                    // get the data for the install
                    InstallCollectDataCLYDE(installObject);

                    // process to CLYDE
                    InstallCreateEventCLYDE();

                    // Set only after collecting and sending succeed. If either step throws, the
                    // flag stays false and the next call tries again.
                    hasInstalled.Value = true;

                    break;
                }
                case false:
                {
                    D.Log("Not New Install", new object[0]);
                    break;
                }
            }
        }

        #endregion

        #region ItemsInEvent

        /// <summary>
        /// Values for an item-in event, copied straight from the product and the caller's
        /// arguments.
        /// </summary>
        private struct ItemsInStruct
        {
            public string item_id;
            public string item_name;
            public string item_type;
            public int quantity;
            public string source;
        }

        /// <summary>
        /// Shared by the item-in collect and create steps, and overwritten on each send.
        /// </summary>
        private static ItemsInStruct itemsInValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void ItemsInCollectDataCLYDE(Product product, int quantity, string source)
        {
            itemsInValues = new ItemsInStruct();

            // The product must be non-null, because its fields are read without a check.
            itemsInValues.item_id = product.ProductId;
            itemsInValues.item_name = product.DisplayName;
            // item_type is the name of the ProductClass enum value, for example "Bundle" or
            // "CurrencyBundle".
            itemsInValues.item_type = product.ProductClass.ToString();
            itemsInValues.quantity = quantity;
            itemsInValues.source = source;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void ItemsInCreateEventCLYDE()
        {
            // Copies the five collected fields into a new item-in event.
            Event_Items_In itemInEvent = new Event_Items_In();
            {
                itemInEvent.item_id = itemsInValues.item_id;
                itemInEvent.item_name = itemsInValues.item_name;
                itemInEvent.item_type = itemsInValues.item_type;
                itemInEvent.quantity = itemsInValues.quantity;
                itemInEvent.source = itemsInValues.source;
            }

            // Sends the item-in event.
            ClientSideAnalytics.Instance.CreateEvent(itemInEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void ItemsInSendEventCLYDE(Product product, int quantity, string source)
        {
            // Gather all the data needed for the event.
            ItemsInCollectDataCLYDE(product, quantity, source);

            // Create a new analytics event
            ItemsInCreateEventCLYDE();
        }

        #endregion

        #region ItemsOutEvent

        /// <summary>
        /// Values for an item-out event, with the same layout as the item-in struct.
        /// </summary>
        private struct ItemsOutStruct
        {
            public string item_id;
            public string item_name;
            public string item_type;
            public int quantity;
            public string source;
        }

        /// <summary>
        /// Shared by the item-out collect and create steps.
        /// </summary>
        private static ItemsOutStruct itemsOutValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void ItemsOutCollectDataCLYDE(Product product, int quantity, string source)
        {
            itemsOutValues = new ItemsOutStruct();

            itemsOutValues.item_id = product.ProductId;
            itemsOutValues.item_name = product.DisplayName;
            // The product class enum name becomes item_type, as on the item-in side.
            itemsOutValues.item_type = product.ProductClass.ToString();
            itemsOutValues.quantity = quantity;
            itemsOutValues.source = source;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void ItemsOutCreateEventCLYDE()
        {
            // Copies the collected fields into a new item-out event.
            Event_Items_Out itemOutEvent = new Event_Items_Out();
            {
                itemOutEvent.item_id = itemsOutValues.item_id;
                itemOutEvent.item_name = itemsOutValues.item_name;
                itemOutEvent.item_type = itemsOutValues.item_type;
                itemOutEvent.quantity = itemsOutValues.quantity;
                itemOutEvent.source = itemsOutValues.source;
            }

            // Sends the item-out event.
            ClientSideAnalytics.Instance.CreateEvent(itemOutEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void ItemsOutSendEventCLYDE(Product product, int quantity, string source)
        {
            // Gather all the data needed for the event.
            ItemsOutCollectDataCLYDE(product, quantity, source);

            // Create a new analytics event
            ItemsOutCreateEventCLYDE();
        }

        #endregion

        #region KeysInEvent

        /// <summary>
        /// Values for a key-in event. The constants give fixed quantity, amount, source and
        /// subsource.
        /// </summary>
        private struct KeysInStruct
        {
            public int keysInKeysWallet;
            public string keysInItemId;
            public string keysInItemName;

            // Hardcoded
            public const int keysInQuantity = 1;
            public const int keysInAmount = 1;
            public const string keysInSource = "dojo_defend";
            public const string keysInSubSource = "";
        }

        /// <summary>
        /// Shared by the key-in collect and create steps, and overwritten each send.
        /// </summary>
        private static KeysInStruct keysInValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void KeysInCollectDataCLYDE(List<KeyContainerInventoryItem> keyContainers, GrantResponse item)
        {
            keysInValues = new KeysInStruct();

            // Starts the key total at zero before summing the supplied containers.
            keysInValues.keysInKeysWallet = 0;

            // Sums the stack Count of every supplied key container, for example counts 2 and 3
            // give 5. This differs from the session events, which count entries.
            foreach (KeyContainerInventoryItem key in keyContainers)
            {
                keysInValues.keysInKeysWallet += (int)key.Count;
            }

            // The item id comes from the grant, not from the matched container.
            keysInValues.keysInItemId = item.ItemId;
            // Finds the container whose InstanceId equals the grant's ItemInstanceId. The caller's
            // list must include the granted instance, because FirstOrDefault returns null
            // otherwise and DisplayName is then read from null.
            keysInValues.keysInItemName = keyContainers.FirstOrDefault(key => key.InstanceId == item.ItemInstanceId).DisplayName;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void KeysInCreateEventCLYDE()
        {
            // Writes the collected values plus the fixed quantity, amount, source and empty
            // subsource.
            Event_Keys_In keysInEvent = new Event_Keys_In();
            {
                keysInEvent.keys_wallet = keysInValues.keysInKeysWallet;
                keysInEvent.item_id = keysInValues.keysInItemId;
                keysInEvent.item_name = keysInValues.keysInItemName;
                keysInEvent.quantity = 1;
                keysInEvent.amount = 1;
                keysInEvent.source = "dojo_defend";
                keysInEvent.subsource = string.Empty;
            }

            // Sends the key-in event.
            ClientSideAnalytics.Instance.CreateEvent(keysInEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void KeyInSendEventCLYDE(List<KeyContainerInventoryItem> keyContainers, GrantResponse item)
        {
            // Gather all the data needed for the event.
            KeysInCollectDataCLYDE(keyContainers, item);

            // Create a new analytics event
            KeysInCreateEventCLYDE();
        }

        #endregion

        #region KeysOutEvent

        /// <summary>
        /// Public struct for key-out values. Only the static field below holds an instance.
        /// </summary>
        public struct KeysOutStruct
        {
            public int KeysWallet;
            public string ItemId;
            public string ItemName;

            // Hardcoded
            public const int Quantity = 1;
            public const int Amount = 1;
            public const string Source = "open_chest";
            public const string SubSource = "";
        }

        /// <summary>
        /// Shared by the key-out collect and create steps.
        /// </summary>
        private static KeysOutStruct keysOutValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void KeysOutCollectDataCLYDE(KeyContainerInventoryItem item)
        {
            keysOutValues = new KeysOutStruct();

            // Starts the key total at zero before summing the inventory's key containers.
            keysOutValues.KeysWallet = 0;
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            // Unlike key-in, the key containers are read from the player's own inventory rather
            // than passed in by the caller.
            List<KeyContainerInventoryItem> keyContainers = playerInfo.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList<KeyContainerInventoryItem>();

            foreach (KeyContainerInventoryItem key in keyContainers)
            {
                // Sums stack counts, so two containers holding 4 and 1 give 5.
                keysOutValues.KeysWallet += (int) key.Count;
            }

            // The id and name come from the passed item. The item does not have to appear in the
            // inventory list that was summed.
            keysOutValues.ItemId = item.ProductId;
            keysOutValues.ItemName = item.DisplayName;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void KeysOutCreateEventCLYDE()
        {
            // Fixed quantity 1, amount 1 and source text for every key-out event.
            Event_Keys_Out keysOutEvent = new Event_Keys_Out();
            {
                keysOutEvent.keys_wallet = keysOutValues.KeysWallet;
                keysOutEvent.item_id = keysOutValues.ItemId;
                keysOutEvent.item_name = keysOutValues.ItemName;
                keysOutEvent.quantity = 1;
                keysOutEvent.amount = 1;
                keysOutEvent.source = "open_chest";
                keysOutEvent.subsource = string.Empty;
            }

            // Sends the key-out event.
            ClientSideAnalytics.Instance.CreateEvent(keysOutEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void KeyOutSendEventCLYDE(KeyContainerInventoryItem item)
        {
            // Gather all the data needed for the event.
            KeysOutCollectDataCLYDE(item);

            // Create a new analytics event
            KeysOutCreateEventCLYDE();
        }

        #endregion

        #region MasteryUpdateEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void MasteryUpdateCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void MasteryUpdateCreateEventCLYDE(FighterInfo fighterInfo, List<MasteryInfo> newMasteryList)
        {
            // Builds the mastery update directly from its arguments, with no intermediate struct.
            Event_Mastery_Update masteryUpdateEvent = new Event_Mastery_Update();
            {
                masteryUpdateEvent.masteries_invested = fighterInfo.MasteriesInvested;
                masteryUpdateEvent.character_id = fighterInfo.FighterDefinition.Id.ToString();
                masteryUpdateEvent.mastery_uuid = fighterInfo.MasteryGuid;
                masteryUpdateEvent.character_name = fighterInfo.FighterDefinition.Name;
                // The mastery list is sent as a single JSON string produced by
                // JsonHelper.SerializeNormal.
                masteryUpdateEvent.new_mastery_list = JsonHelper.SerializeNormal(newMasteryList);
            }

            // Sends the mastery update event.
            ClientSideAnalytics.Instance.CreateEvent(masteryUpdateEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void MasteryUpdateSendEventCLYDE(FighterInfo fighterInfo, List<MasteryInfo> newMasteryList)
        {
            // Create a new analytics event
            MasteryUpdateCreateEventCLYDE(fighterInfo, newMasteryList);
        }

        #endregion

        #region MessageInEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void MessageInCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void MessageInCreateEventCLYDE(InboxMessageModel message)
        {
            // Builds the message-in event directly from the message, with quantity and amount
            // fixed at 1.
            Event_Messages_In messageInEvent = new Event_Messages_In();
            {
                // The item id is the definition id as text, and the source is the name of the
                // definition's Type enum value.
                messageInEvent.item_id = message.Definition.Id.ToString();
                messageInEvent.item_name = message.Definition.title;
                messageInEvent.quantity = 1;
                messageInEvent.amount = 1;
                messageInEvent.source = message.Definition.Type.ToString();
                // The subsource is empty for every payload type except None. For None, it holds
                // the payload's Id as text.
                messageInEvent.subsource = (message.Payload.PayloadType != MessagePayload.Type.None) ? string.Empty : message.Payload.Id.ToString();
            }

            // Sends the message-in event.
            ClientSideAnalytics.Instance.CreateEvent(messageInEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void MessageInSendEventCLYDE(InboxMessageModel message)
        {
            // Create a new analytics event
            MessageInCreateEventCLYDE(message);
        }

        #endregion

        #region MessageOutEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void MessageOutCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void MessageOutCreateEventCLYDE(InboxMessageModel message)
        {
            // Same field mapping as the message-in event, for a message that is leaving.
            Event_Messages_Out messageOutEvent = new Event_Messages_Out();
            {
                messageOutEvent.item_id = message.Definition.Id.ToString();
                messageOutEvent.item_name = message.Definition.title;
                messageOutEvent.quantity = 1;
                messageOutEvent.amount = 1;
                messageOutEvent.source = message.Definition.Type.ToString();
                // Empty unless the payload type is None, in which case the payload Id text is
                // used.
                messageOutEvent.subsource = (message.Payload.PayloadType != MessagePayload.Type.None) ? string.Empty : message.Payload.Id.ToString();
            }

            // Sends the message-out event.
            ClientSideAnalytics.Instance.CreateEvent(messageOutEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void MessageOutSendEventCLYDE(InboxMessageModel message)
        {
            // Create a new analytics event
            MessageOutCreateEventCLYDE(message);
        }

        #endregion

        #region ModeBeginEvent

        /// <summary>
        /// Lazily creates one mode-begin event shared across sends. Fields a branch does not write
        /// keep the previous mode's values.
        /// </summary>
        public static Event_Mode_Begin ModeBeginEvent
        {
            get
            {
                if (modeBeginEvent == null)
                {
                    modeBeginEvent = new Event_Mode_Begin();
                }

                return modeBeginEvent;
            }
        }

        /// <summary>
        /// Backing field for the shared mode-begin event. It stays null until first read.
        /// </summary>
        private static Event_Mode_Begin modeBeginEvent;

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        public static void ModeBeginSendEventCLYDE(BattleContext.FightOrigin mode)
        {
            // Must be set before SendLockedCharactersEvents runs, because each lock event copies
            // this mode_uuid.
            ModeBeginEvent.mode_uuid = AttackService.Instance.GetModeGuid(mode);
            // mode_type is the enum's integer value.
            ModeBeginEvent.mode_type = (int)mode;

            switch (mode)
            {
                case BattleContext.FightOrigin.Story:
                {
                    // Story mode reads the active chapter, which must be set when this runs.
                    var chapter = StoryService.Instance.ActiveChapter.Definition;
                    ModeBeginEvent.mode_id = chapter.Id.ToString();
                    ModeBeginEvent.mode_name = chapter.Name;
                    break;
                }
                case BattleContext.FightOrigin.DojoChallenge:
                {
                    // Dojo challenges send empty mode ids and names.
                    ModeBeginEvent.mode_id = string.Empty;
                    ModeBeginEvent.mode_name = string.Empty;
                    break;
                }
                case BattleContext.FightOrigin.LiveEvent:
                {
                    // Live-event mode reads the active event without a null check.
                    // ModeEndSendEventCLYDE does check it.
                    var liveEvent = LiveEventsService.Instance.ActiveEvent.Definition;
                    ModeBeginEvent.mode_id = liveEvent.Id.ToString();
                    ModeBeginEvent.mode_name = liveEvent.Name;
                    break;
                }
            }

            // The lock-character events are sent before the mode-begin event itself.
            SendLockedCharactersEvents(mode);

            ClientSideAnalytics.Instance.CreateEvent(ModeBeginEvent);
        }

        /// <summary>
        /// Sends one lock event per attacker that AttackService returns for the mode. An empty list
        /// sends none.
        /// </summary>
        private static void SendLockedCharactersEvents(BattleContext.FightOrigin mode)
        {
            List <FighterInfo> attackers = AttackService.Instance.GetAttackers(mode);

            foreach (var fighter in attackers)
            {
                Event_Mode_Lock_Character modeLockCharacterEvent = new Event_Mode_Lock_Character();
                {
                    // Copies the mode id the caller has just written to the shared mode-begin
                    // event.
                    modeLockCharacterEvent.mode_uuid = ModeBeginEvent.mode_uuid;
                    modeLockCharacterEvent.mastery_uuid = fighter.MasteryGuid;
                    modeLockCharacterEvent.character_id = fighter.FighterDefinition.Id.ToString();
                    modeLockCharacterEvent.character_name = fighter.FighterDefinition.Name;
                    modeLockCharacterEvent.masteries_invested = fighter.MasteriesInvested;
                    // Any owner id other than the literal "LocalFighter" counts as a friend, the
                    // same rule used for fight-end events.
                    modeLockCharacterEvent.is_friend = (fighter.OwnerId == "LocalFighter") ? false : true;
                }

                ClientSideAnalytics.Instance.CreateEvent(modeLockCharacterEvent);
            }
        }

        #endregion

        #region ModeEndEvent

        /// <summary>
        /// Lazily creates one mode-end event shared across sends, so fields not written by a send
        /// keep earlier values.
        /// </summary>
        public static Event_Mode_End ModeEndEvent
        {
            get
            {
                if (modeEndEvent == null)
                {
                    modeEndEvent = new Event_Mode_End();
                }

                return modeEndEvent;
            }
        }

        /// <summary>
        /// Backing field for the shared mode-end event.
        /// </summary>
        private static Event_Mode_End modeEndEvent;

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        public static void ModeEndSendEventCLYDE(BattleContext.FightOrigin mode, bool abandoned)
        {
            // The mode id and the abandoned flag are written on every send.
            ModeEndEvent.mode_uuid = AttackService.Instance.GetModeGuid(mode);
            ModeEndEvent.abandoned = abandoned;

            // Days remaining are written only for live-event mode with an active event. Other
            // modes keep whatever value the shared object last held.
            if (mode == BattleContext.FightOrigin.LiveEvent)
            {
                var liveEvent = LiveEventsService.Instance.ActiveEvent;

                if (liveEvent != null)
                {
                    // Reads the active event through the service again rather than using the local
                    // that was checked.
                    ModeEndEvent.event_days_left = LiveEventsService.Instance.ActiveEvent.GetDaysRemaining();
                }
            }

            ClientSideAnalytics.Instance.CreateEvent(ModeEndEvent);
        }

        #endregion

        #region PurchaseEvent

        /// <summary>
        /// Values gathered from a store purchase. The create step sends id, name, amount, currency
        /// type, raw revenue and transaction id.
        /// </summary>
        private struct PurchaseStruct
        {
            public string ItemID;
            public string ItemName;
            public int Amount;
            public string CurrencyType;
            public float RevenueRaw;
            public float Revenue;
            public string TransactionID;
            public int TimeLeft;
        }

        /// <summary>
        /// Shared by the purchase collect and create steps.
        /// </summary>
        private static PurchaseStruct purchaseValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void PurchaseCollectDataCLYDE(PurchaseEventArgs args)
        {
            // Reset, so Amount stays 0 unless a matching currency offer is found below.
            purchaseValues = new PurchaseStruct();
            // Each logging line below calls ToString on the collected value. A null value there
            // throws, and the catch in PurchaseEventCLYDE then drops the whole event.
            D.Log("[Purchase args]" + args.ToString(), new object[0]);
            // The item id is the store product's definition id from the Unity purchasing
            // arguments.
            purchaseValues.ItemID = args.purchasedProduct.definition.id;
            D.Log("[Purchase ItemID] " + purchaseValues.ItemID.ToString(), new object[0]);
            purchaseValues.ItemName = args.purchasedProduct.metadata.localizedTitle;
            D.Log("[Purchase ItemName] " + purchaseValues.ItemName.ToString(), new object[0]);
            purchaseValues.CurrencyType = args.purchasedProduct.metadata.isoCurrencyCode;
            D.Log("[Purchase CurrencyType] " + purchaseValues.CurrencyType.ToString(), new object[0]);
            // The localized price is cast to float and sent as raw revenue in the store currency
            // named above.
            purchaseValues.RevenueRaw = (float)args.purchasedProduct.metadata.localizedPrice;
            D.Log("[Purchase RevenueRaw] " + purchaseValues.RevenueRaw.ToString(), new object[0]);
            purchaseValues.TransactionID = args.purchasedProduct.transactionID;
            D.Log("[Purchase TransactionID] " + purchaseValues.TransactionID.ToString(), new object[0]);

            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            
            D.Log("[Purchase playerInfo] " + playerInfo.ToString(), new object[0]);

            // Takes the quantity of the first offer whose product is a CurrencyBundle with the
            // same id as the purchased product. Purchases that match no such offer keep Amount 0.
            foreach (Offer o in playerInfo.Offers)
            {
                CurrencyBundle currencyBundle = o.Product as CurrencyBundle;

                if (currencyBundle != null && currencyBundle.ProductId == purchaseValues.ItemID)
                {
                    // The bundle quantity is truncated to int, and the search stops at the first
                    // match.
                    purchaseValues.Amount = (int)currencyBundle.Quantity;
                    break;
                }
            }
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void PurchaseCreateEventCLYDE()
        {
            // Copies the collected purchase values into a new purchase event.
            Event_Purchase purchaseEvent = new Event_Purchase();
            {
                purchaseEvent.item_id = purchaseValues.ItemID;
                purchaseEvent.item_name = purchaseValues.ItemName;
                purchaseEvent.currency_type = purchaseValues.CurrencyType;
                purchaseEvent.revenue_raw = purchaseValues.RevenueRaw;
                purchaseEvent.transaction_id = purchaseValues.TransactionID;
                purchaseEvent.amount = purchaseValues.Amount;
            }

            // Sends the purchase event.
            ClientSideAnalytics.Instance.CreateEvent(purchaseEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void PurchaseEventCLYDE(PurchaseEventArgs args)
        {
            // The try covers both steps, so any exception while collecting or sending means no
            // purchase event and one error log instead.
            try
            {
                // Gather all the data needed for the event.
                PurchaseCollectDataCLYDE(args);

                // Create a new analytics event
                PurchaseCreateEventCLYDE();
            }
            catch
            {
                // Logs the player's UserId from the service locator. If that lookup itself throws,
                // the exception leaves this method.
                D.Error("Error with purchase event for player: " + ServiceLocator.Get<IPlayer>().UserId, new object[0]);
            }
        }

        #endregion

        #region SessionBeginEvent

        /// <summary>
        /// Session-begin values: wallet balances, key and chest counts, and the user agent.
        /// </summary>
        private struct SessionBeginStruct
        {
            public int CoinsWallet;
            public int GemsWallet;
            public int ChestsWallet;
            public int EssenceWallet;
            public int ShardsWallet;
            public int KeysWallet;
            public string UserAgent;

            // Hardcoded
            public const string Source = "";
            public const string SubSource = "";
        }

        /// <summary>
        /// Shared by the session-begin collect and create steps.
        /// </summary>
        private static SessionBeginStruct sessionBeginValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void SessionBeginCollectDataCLYDE(string userAgent)
        {
            // Reset before each session-begin collection.
            sessionBeginValues = new SessionBeginStruct();

            sessionBeginValues.UserAgent = userAgent;

            WalletInfo wallet = UserAccountService.Instance.Wallet;
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            List<KeyContainerInventoryItem> keyContainers = playerInfo.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();

            // Coins, gems and essence come from the wallet's named balance properties rather than
            // from the currency-code entries.
            sessionBeginValues.CoinsWallet = (int)wallet.SoftCurrency;
            sessionBeginValues.GemsWallet = (int)wallet.HardCurrency;
            sessionBeginValues.EssenceWallet = (int)wallet.CraftingCurrency;
            // Shards are the sum of the four element balances, truncated to int. For example, 3,
            // 4, 0 and 1 give 8.
            sessionBeginValues.ShardsWallet = (int)(wallet.EarthCurrency + wallet.FireCurrency + wallet.WaterCurrency + wallet.LightningCurrency);
            // The number of key container entries, not the sum of their counts. Two containers
            // holding 5 keys each give 2.
            sessionBeginValues.KeysWallet = keyContainers.Count;
            // The number of container entries.
            sessionBeginValues.ChestsWallet = playerInfo.Containers.Count;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void SessionBeginCreateEventCLYDE()
        {
            // Copies the user agent and all six wallet figures into a new session-begin event.
            Event_Session_Begin sessionBeginEvent = new Event_Session_Begin();
            {
                sessionBeginEvent.user_agent = sessionBeginValues.UserAgent;
                sessionBeginEvent.coins_wallet = sessionBeginValues.CoinsWallet;
                sessionBeginEvent.gems_wallet = sessionBeginValues.GemsWallet;
                sessionBeginEvent.chests_wallet = sessionBeginValues.ChestsWallet;
                sessionBeginEvent.essence_wallet = sessionBeginValues.EssenceWallet;
                sessionBeginEvent.shards_wallet = sessionBeginValues.ShardsWallet;
                sessionBeginEvent.keys_wallet = sessionBeginValues.KeysWallet;
            }

            // Sends the session-begin event.
            ClientSideAnalytics.Instance.CreateEvent(sessionBeginEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void SessionBeginEventCLYDE(string userAgent)
        {
            // Gather all the data needed for the event.
            SessionBeginCollectDataCLYDE(userAgent);

            // Create a new analytics event
            SessionBeginCreateEventCLYDE();
        }

        #endregion

        #region SessionEndEvent

        /// <summary>
        /// Same layout as the session-begin struct. The collect step does not fill its UserAgent
        /// field.
        /// </summary>
        private struct SessionEndStruct
        {
            public int CoinsWallet;
            public int GemsWallet;
            public int ChestsWallet;
            public int EssenceWallet;
            public int ShardsWallet;
            public int KeysWallet;
            public string UserAgent;

            // Hardcoded
            public const string Source = "";
            public const string SubSource = "";
        }

        /// <summary>
        /// Shared by the session-end collect and create steps.
        /// </summary>
        private static SessionEndStruct sessionEndValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void SessionEndCollectDataCLYDE()
        {
            // Reset before each session-end collection.
            sessionEndValues = new SessionEndStruct();

            WalletInfo wallet = UserAccountService.Instance.Wallet;
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            List<KeyContainerInventoryItem> keyContainers = playerInfo.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();

            sessionEndValues.CoinsWallet = (int)wallet.SoftCurrency;
            sessionEndValues.GemsWallet = (int)wallet.HardCurrency;
            // Essence comes from the crafting currency balance, as in the session-begin event.
            sessionEndValues.EssenceWallet = (int)wallet.CraftingCurrency;
            // Same four-element shard sum as the session-begin event.
            sessionEndValues.ShardsWallet = (int)(wallet.EarthCurrency + wallet.FireCurrency + wallet.WaterCurrency + wallet.LightningCurrency);
            // Counts key container entries rather than keys.
            sessionEndValues.KeysWallet = keyContainers.Count;
            sessionEndValues.ChestsWallet = playerInfo.Containers.Count;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void SessionEndCreateEventCLYDE()
        {
            // Copies the six wallet figures. No user agent is written to the session-end event.
            Event_Session_End sessionEndEvent = new Event_Session_End();
            {
                sessionEndEvent.coins_wallet = sessionEndValues.CoinsWallet;
                sessionEndEvent.gems_wallet = sessionEndValues.GemsWallet;
                sessionEndEvent.chests_wallet = sessionEndValues.ChestsWallet;
                sessionEndEvent.essence_wallet = sessionEndValues.EssenceWallet;
                sessionEndEvent.shards_wallet = sessionEndValues.ShardsWallet;
                sessionEndEvent.keys_wallet = sessionEndValues.KeysWallet;
            }

            // Sends the session-end event.
            ClientSideAnalytics.Instance.CreateEvent(sessionEndEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void SessionEndEventCLYDE()
        {
            // Gather all the data needed for the event.
            SessionEndCollectDataCLYDE();

            // Create a new analytics event
            SessionEndCreateEventCLYDE();
        }

        #endregion

        #region SocialEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void SocialCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void SocialCreateEventCLYDE(int friendCount, bool hitFriendCap, string playerAction, string targetID, string source, string subsource)
        {
            // Passes every argument through unchanged into a new social event.
            Event_Social socialEvent = new Event_Social();
            {
                socialEvent.friends_count = friendCount;
                socialEvent.hit_cap = hitFriendCap;
                socialEvent.action_name = playerAction;
                socialEvent.target_user_id = targetID;
                socialEvent.source = source;
                socialEvent.subsource = subsource;
            }

            // Sends the social event.
            ClientSideAnalytics.Instance.CreateEvent(socialEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void SocialSendEventCLYDE(int friendCount, bool hitFriendCap, string playerAction, string targetID, string source, string subsource)
        {
            // Create a new analytics event
            SocialCreateEventCLYDE(friendCount, hitFriendCap, playerAction, targetID, source, subsource);
        }

        #endregion

        #region TutorialEvent

        /// <summary>
        /// Public struct holding only the tutorial step name.
        /// </summary>
        public struct TutorialEventStruct
        {
            public string TutorialEventName;
        }

        /// <summary>
        /// Shared by the tutorial collect and create steps.
        /// </summary>
        private static TutorialEventStruct TutorialEventValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void TutorialEventCollectDataCLYDE(string tutorialEventName)
        {
            // Reset, then filled with the caller's step name.
            TutorialEventValues = new TutorialEventStruct();

            TutorialEventValues.TutorialEventName = tutorialEventName;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void TutorialEventCreateEventCLYDE()
        {
            // Unlike the other create steps, this one uses an object initializer. The action name
            // is fixed and the step name becomes the description.
            Event_Action tutorialActionEvent = new Event_Action
            {
                action_name = "tutorial_step",
                action_desc = TutorialEventValues.TutorialEventName,
                source = string.Empty,
                subsource = string.Empty
            };

            // Sends the tutorial step as a generic action event.
            ClientSideAnalytics.Instance.CreateEvent(tutorialActionEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void TutorialEventSendEventCLYDE(string tutorialEventName)
        {
            // Gather all the data needed for the event.
            TutorialEventCollectDataCLYDE(tutorialEventName);

            // Create a new analytics event
            TutorialEventCreateEventCLYDE();
        }

        #endregion

        #region UnlockCardEvent

        /// <summary>
        /// Card unlock values: card id, name and source.
        /// </summary>
        private struct UnlockCardStruct
        {
            public string card_id;
            public string card_name;
            public string source;
        }

        /// <summary>
        /// Shared by the card-unlock collect and create steps.
        /// </summary>
        private static UnlockCardStruct unlockCardValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void UnlockCardCollectDataCLYDE(CardInfo card, string source)
        {
            unlockCardValues = new UnlockCardStruct();

            // The card id is sent as text, with the name taken from the card definition.
            unlockCardValues.card_id = card.CardId.ToString();
            unlockCardValues.card_name = card.CardDefinition.Name;
            unlockCardValues.source = source;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void UnlockCardCreateEventCLYDE()
        {
            // Copies the collected values into a new card-unlock event.
            Event_Unlock_Card unlockCardEvent = new Event_Unlock_Card();
            {
                unlockCardEvent.card_name = unlockCardValues.card_name;
                unlockCardEvent.card_id = unlockCardValues.card_id;
                unlockCardEvent.source = unlockCardValues.source;
            }

            // Sends the card-unlock event.
            ClientSideAnalytics.Instance.CreateEvent(unlockCardEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void UnlockCardSendEventCLYDE(CardInfo card, string source)
        {
            // Gather all the data needed for the event.
            UnlockCardCollectDataCLYDE(card, source);

            // Create a new analytics event
            UnlockCardCreateEventCLYDE();
        }

        #endregion

        #region UnlockCharacterEvent

        /// <summary>
        /// Character unlock values: character id, name and source.
        /// </summary>
        private struct UnlockCharacterStruct
        {
            public string character_id;
            public string character_name;
            public string source;
        }

        /// <summary>
        /// Shared by the character-unlock collect and create steps.
        /// </summary>
        private static UnlockCharacterStruct unlockCharacterValues;

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void UnlockCharacterCollectDataCLYDE(FighterInfo fighter, string source)
        {
            unlockCharacterValues = new UnlockCharacterStruct();

            // Uses the fighter's FighterId, while the other character events in this class use the
            // definition id.
            unlockCharacterValues.character_id = fighter.FighterId.ToString();
            unlockCharacterValues.character_name = fighter.FighterDefinition.Name;
            unlockCharacterValues.source = source;
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void UnlockCharacterCreateEventCLYDE()
        {
            // Copies the collected values into a new character-unlock event.
            Event_Unlock_Character unlockCharacterEvent = new Event_Unlock_Character();
            {
                unlockCharacterEvent.character_name = unlockCharacterValues.character_name;
                unlockCharacterEvent.character_id = unlockCharacterValues.character_id;
                unlockCharacterEvent.source = unlockCharacterValues.source;
            }

            // Sends the character-unlock event.
            ClientSideAnalytics.Instance.CreateEvent(unlockCharacterEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void UnlockCharacterSendEventCLYDE(FighterInfo fighter, string source)
        {
            // Gather all the data needed for the event.
            UnlockCharacterCollectDataCLYDE(fighter, source);

            // Create a new analytics event
            UnlockCharacterCreateEventCLYDE();
        }

        #endregion

        #region AchievementEvent

        /// <summary>
        /// Assemble data for event
        /// </summary>
        private static void AchievementCollectDataCLYDE()
        {
        }

        /// <summary>
        /// Create and Send the event to Clyde
        /// </summary>
        private static void AchievementCreateEventCLYDE(AchievementDefinition def)
        {
            // Builds the achievement event directly from the definition's id and title.
            Event_Achievement achievementEvent = new Event_Achievement();
            {
                achievementEvent.achievement_id = def.Id;
                achievementEvent.achievement_name = def.Title;
            }

            // Sends the achievement event.
            ClientSideAnalytics.Instance.CreateEvent(achievementEvent);
        }

        /// <summary>
        /// Send Events to Analytics service
        /// </summary>
        public static void AchievementSendEventCLYDE(AchievementDefinition def)
        {
            AchievementCreateEventCLYDE(def);
        }

        #endregion


    }
}
