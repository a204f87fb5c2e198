// Stand-in for the game's backend service: the title's cloud-script functions, answered from the service's state.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    /// <summary>
    /// ExecuteCloudScript dispatches by FunctionName to the handlers below. A handler gets the
    /// player and the FunctionParameter as JSON and gives back the "response"; the answer is the
    /// envelope {"response": ..., "auxiliar": ...} the game unwraps, the side data telling the
    /// wallet's and the inventories' changes. A function without a handler,
    /// or a handler that refuses, answers a ScriptExecutionError.
    /// </summary>
    public static partial class CloudScript
    {
        public static readonly Dictionary<string, Func<Account, JToken, JToken>> Handlers = new Dictionary<string, Func<Account, JToken, JToken>>
        {
            // ---- start-up and account
            { "getPlayerInfo", GetPlayerInfo },
            { "getAccountInfo", GetAccountInfo },
            { "openStarterPack", OpenStarterPack },
            { "segmentsReceived", (me, p) => new JObject() },
            // ---- inventory, characters, purchases
            { "getCharacterInventory", (me, p) => { PlayFabServer.InventoriesRead.Add((string)p["CharacterId"]); return JArray.FromObject(PlayFabServer.CharacterOf(me, (string)p["CharacterId"]).Inventory); } },
            { "getCharactersInfo", (me, p) => new JObject(me.Characters.Select(c => new JProperty(c.CharacterId, c.Info.DeepClone()))) },
            { "consumeItem", ConsumeItem },
            { "postPurchase", (me, p) => Process(me, p["purchasedItems"]) },
            { "purchaseMultipleItems", PurchaseMultipleItems },
            { "purchaseFeaturedStoreItem", PurchaseFeaturedStoreItem },
            { "getUnlockKey", GetUnlockKey },
            { "unlockChest", (me, p) => Grants(PlayFabServer.Unlock((string)p["chestId"], (string)p["keyId"]).GrantedItems) },
            { "craftWaza", CraftWaza },
            { "sellWaza", SellWaza },
            { "grantFighter", (me, p) => Process(me, Grants(PlayFabServer.Grant(me, me.Inventory, (string)p["fighterId"]))) },
            { "getInventoryInstanceIds", (me, p) => new JArray(me.Inventory.Select(i => i.ItemInstanceId)) },
            { "removeInventoryItem", (me, p) => { var ids = Ids(p["instanceIds"]); me.Inventory.RemoveAll(i => ids.Contains(i.ItemInstanceId)); return new JObject(); } },
            { "getCharacterIds", (me, p) => new JArray(me.Characters.Select(c => c.CharacterId)) },
            { "removeCharacters", (me, p) => { var ids = Ids(p["instanceIds"]); me.Characters.RemoveAll(c => ids.Contains(c.CharacterId)); return new JObject(); } },
            { "clearPlayer", ClearPlayer },
            { "clearCurrency", (me, p) => { foreach (var code in me.Currency.Keys.ToList()) me.Currency[code] = 0; return new JObject(); } },
            // ---- fighters: health, levels, masteries
            { "arbitrateAttacker", ArbitrateAttacker },
            { "arbitrateRoundNoPost", (me, p) => RecordFight(me, p, ArbitrateRound) },
            { "unlockFighterLevel", UnlockFighterLevel },
            { "fragmentsProcessing", FragmentsProcessing },
            { "getMasteries", (me, p) => Masteries(PlayFabServer.CharacterOf(me, (string)p["characterId"])) },
            { "grantMastery", GrantMastery },
            // ---- decks
            { "createStarterDecks", CreateStarterDecks },
            { "getDeckData", (me, p) => new JObject { ["decks"] = Decks(me) } },
            { "addDeck", AddDeck },
            { "updateDecks", UpdateDecks },
            // ---- dojo and attacks
            { "createDojo", CreateDojo },
            { "getDojo", (me, p) => me.Script["dojo"] ?? "" },
            { "updateDojo", UpdateDojo },
            { "getOpponentDojos", GetOpponentDojos },
            { "getOpponents", GetOpponents },
            { "getDefenseBarState", (me, p) => DefenseBar(me) },
            { "claimDefenseBarKey", ClaimDefenseBarKey },
            { "getAttackerStats", (me, p) => new JObject { ["Stats"] = AttackStats(me).DeepClone() } },
            { "lockAttackers", LockAttackers },
            { "clearAttackers", ClearAttackers },
            { "clearAttackInfo", (me, p) => { me.Script.Remove("attackers"); return new JObject(); } },
            { "getAttackers", (me, p) => { foreach (var c in me.Characters) Regenerate(me, c); return new JObject { ["modes"] = Modes(me).DeepClone() }; } },
            // ---- story, events, inbox, friends
            { "getStoryInfo", (me, p) => Story(me).DeepClone() },
            { "unlockStory", UnlockStory },
            { "getLiveEvents", GetLiveEvents },
            { "getFeaturedStores", (me, p) => PlayFabServer.TitleData["FeaturedStores"] ?? JObject.Parse("{\"activeFeaturedStores\":[]}") },
            { "getInboxMsgs", (me, p) => Inbox(me).DeepClone() },
            { "updateInboxMsgs", UpdateInbox },
            { "claimInboxReward", ClaimInboxReward },
            { "getFriendsList", (me, p) => new JArray(Friends(me).Select(id => PlayFabServer.State.Accounts[(string)id]).Where(a => a.Characters.Count > 0).Select(a => BackendFriend(me, a))) },
            { "getSuggestedFriendsList", (me, p) => new JArray(PlayFabServer.State.Accounts.Values.Where(a => a != me && a.Characters.Count > 0 && !Friends(me).Any(f => (string)f == a.PlayFabId)).OrderBy(a => Suggested(me).Any(s => (string)s == a.PlayFabId) ? 0 : 1).Select(a => BackendFriend(me, a))) },
            { "addFriend", AddFriend },
            { "addSuggestedFriend", AddSuggestedFriend },
            { "removeFriend", RemoveFriend },
        };

        public static ExecuteCloudScriptResult Execute(ExecuteCloudScriptRequest request)
        {
            var me = PlayFabServer.Me;
            var result = new ExecuteCloudScriptResult();
            Func<Account, JToken, JToken> handler;
            if (request.FunctionName == null || !Handlers.TryGetValue(request.FunctionName, out handler))
            {
                string message = "No function named " + request.FunctionName + " was found to execute";
                result.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", StackTrace = message };
                return result;
            }
            try
            {
                var args = request.FunctionParameter == null ? new JObject() : JToken.FromObject(request.FunctionParameter);
                var before = Holdings(me);
                var progress = Progress(me);
                var response = handler(me, args) ?? JValue.CreateNull();
                PlayFabServer.Save();
                result.FunctionResult = new JObject { ["response"] = response, ["auxiliar"] = Auxiliar(Reported(before, response), Holdings(me), progress, Progress(me)) };
            }
            catch (Exception e)
            {
                string message = request.FunctionName + ": " + e.Message;
                result.Error = new ScriptExecutionError { Error = "JavascriptException", StackTrace = message };
            }
            return result;
        }

        // ---- helpers ------------------------------------------------------------------------------

        /// <summary>
        /// What the side data compares: the wallet, and each inventory as the game caches it by
        /// owner (the player's: its items but fighter tokens, and its characters as "Fighter"
        /// items other than base fighters; a character's: its items).
        /// </summary>
        private static KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>> Holdings(Account me)
        {
            var inventories = new Dictionary<string, JArray>();
            var mine = me.Inventory.Where(i => i.ItemClass != "Fighter").Concat(me.Characters.Where(c => !c.CharacterType.StartsWith("FIGH-0"))
                .Select(c => new ItemInstance { ItemInstanceId = c.CharacterId, ItemId = c.CharacterType, DisplayName = c.CharacterName, ItemClass = "Fighter" }));
            inventories[me.PlayFabId] = JArray.FromObject(mine.ToList());
            foreach (var c in me.Characters) inventories[c.CharacterId] = JArray.FromObject(c.Inventory);
            return new KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>>(new Dictionary<string, int>(me.Currency), inventories);
        }

        /// <summary>
        /// The side data of an answer: walletUpdate, each currency's change; inventoryUpdate, the
        /// whole new item list (JSON text) of each inventory that changed and that the device has
        /// read (it only keeps those); inboxMsgUpdate and achievementsUpdate (see Progress). Null
        /// when nothing changed.
        /// </summary>
        private static JToken Auxiliar(KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>> before, KeyValuePair<Dictionary<string, int>, Dictionary<string, JArray>> after,
            KeyValuePair<JObject, JObject> progressBefore, KeyValuePair<JObject, JObject> progressAfter)
        {
            var wallet = new JObject();
            foreach (var code in before.Key.Keys.Union(after.Key.Keys))
            {
                int old, now;
                before.Key.TryGetValue(code, out old);
                after.Key.TryGetValue(code, out now);
                if (now != old) wallet[code] = now - old;
            }
            var inventory = new JObject();
            foreach (var pair in after.Value)
            {
                JArray old;
                if (PlayFabServer.InventoriesRead.Contains(pair.Key) && before.Value.TryGetValue(pair.Key, out old) && !JToken.DeepEquals(old, pair.Value))
                    inventory[pair.Key] = pair.Value.ToString(Newtonsoft.Json.Formatting.None);
            }
            var auxiliar = new JObject();
            if (wallet.Count > 0) auxiliar["walletUpdate"] = wallet;
            if (inventory.Count > 0) auxiliar["inventoryUpdate"] = inventory;
            AddProgress(auxiliar, progressBefore, progressAfter);
            return auxiliar.Count > 0 ? auxiliar : JValue.CreateNull();
        }

        private static JObject Grant(string instanceId, string itemId, string itemClass)
        {
            return new JObject { ["ItemInstanceId"] = instanceId, ["ItemId"] = itemId, ["ItemClass"] = itemClass };
        }

        /// <summary>The grant list the game reads (GrantResponse): one entry per item granted.</summary>
        private static JArray Grants(IEnumerable<ItemInstance> items)
        {
            return new JArray(items.Select(i => Grant(i.ItemInstanceId, i.ItemId, i.ItemClass)));
        }

        private static List<string> Ids(JToken list)
        {
            return list == null || list.Type == JTokenType.Null ? new List<string>() : list.ToObject<List<string>>();
        }

        private static JObject Section(Account me, string key, string initial)
        {
            if (!(me.Script[key] is JObject)) me.Script[key] = JObject.Parse(initial);
            return (JObject)me.Script[key];
        }

        private static JArray Decks(Account me)
        {
            if (!(me.Script["decks"] is JArray)) me.Script["decks"] = new JArray();
            return (JArray)me.Script["decks"];
        }

        private static JArray Friends(Account me)
        {
            if (!(me.Script["friends"] is JArray)) me.Script["friends"] = new JArray();
            return (JArray)me.Script["friends"];
        }

        private static JObject Modes(Account me) { return Section(me, "attackers", "{}"); }
        private static JObject Inbox(Account me) { return me.Script["inbox"] as JObject ?? Section(me, "inbox", NewInbox()); }

        private static JObject Story(Account me)
        {
            var first = PlayFabServer.TitleData["FirstStoryChapter"];
            return Section(me, "story", "{\"activeChapter\":" + (first != null ? (int)first : 0) + ",\"currentPath\":[],\"chapters\":{}}");
        }

        /// <summary>
        /// A player's fighter as another game reads it: its sheet, masteries and decks, a deck's
        /// cards given by their catalog item (the reader doesn't hold the owner's instances).
        /// </summary>
        private static JObject Fighter(Account a, Character c)
        {
            Regenerate(a, c);
            var decks = new JArray(Decks(a).Where(d => (string)d["fighter"] == c.CharacterId).Select(d => d.DeepClone()));
            foreach (var deck in decks)
                deck["cards"] = new JArray(Ids(deck["cards"]).Select(id => c.Inventory.Where(i => i.ItemInstanceId == id).Select(i => i.ItemId).FirstOrDefault() ?? id));
            return new JObject
            {
                ["productid"] = c.CharacterType, ["instanceid"] = c.CharacterId, ["characterInfo"] = c.Info.DeepClone(), ["masteryInfo"] = Masteries(c), ["decks"] = decks,
            };
        }

        private static int CustomInt(CatalogItem item, string key, int fallback)
        {
            var value = PlayFabServer.CustomValue(item, key);
            return value != null ? int.Parse(value) : fallback;
        }

        /// <summary>
        /// Makes a character of a fighter item: its sheet starts at full health (the catalog
        /// item's "_maxHp" and "_regenRate"), level 1 with 1 skill point, and it gets the title
        /// data's FighterStarterItems for that fighter in its own inventory, and its starter deck once
        /// the player has decks.
        /// </summary>
        private static Character NewCharacter(Account me, string fighterItemId)
        {
            var item = PlayFabServer.Item(fighterItemId);
            int maxHp = CustomInt(item, "_maxHp", 1000);
            var c = new Character { CharacterId = PlayFabServer.NewId(), CharacterName = item.DisplayName, CharacterType = item.ItemId };
            c.Info = JObject.FromObject(new
            {
                health = new { hp = maxHp, isKnockedOut = false, timeStamp = PlayFabServer.NowMs() },
                cachedInfo = new { maxHp = maxHp, regenRate = CustomInt(item, "_regenRate", 0) },
                masteries = new { }, boosts = new { },
                progression = new { level = 1, skillPoints = 1 },
                masteryGuid = Guid.NewGuid().ToString(), masteryIds = new string[0],
            });
            me.Characters.Add(c);
            var starter = PlayFabServer.TitleData["FighterStarterItems"] != null ? PlayFabServer.TitleData["FighterStarterItems"][fighterItemId] : null;
            foreach (var id in Ids(starter)) PlayFabServer.Grant(me, c.Inventory, id);
            if (me.Script["decks"] != null) CreateStarterDecks(me, null);
            return c;
        }

        /// <summary>The character a card goes to: the first whose fighter item's "_id" is the card's "_fighterId".</summary>
        private static Character CardOwner(Account me, string cardItemId)
        {
            var fighterId = PlayFabServer.CustomValue(PlayFabServer.Item(cardItemId), "_fighterId");
            if (fighterId == null) return null;
            return me.Characters.FirstOrDefault(c => PlayFabServer.CustomValue(PlayFabServer.Item(c.CharacterType), "_id") == fighterId);
        }

        /// <summary>
        /// What postPurchase does with granted items still in the player's inventory: a fighter
        /// item becomes a character (the grant then names the character id), and a card moves to
        /// its fighter's character. Other grants pass unchanged.
        /// </summary>
        private static JArray Process(Account me, JToken grants)
        {
            var result = new JArray();
            foreach (var g in grants ?? new JArray())
            {
                string instanceId = (string)g["ItemInstanceId"], itemId = (string)g["ItemId"], itemClass = (string)g["ItemClass"];
                var held = me.Inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId);
                if (held != null && itemClass == "Fighter")
                {
                    me.Inventory.Remove(held);
                    instanceId = NewCharacter(me, itemId).CharacterId;
                }
                else if (held != null && itemClass == "Card")
                {
                    var owner = CardOwner(me, itemId);
                    if (owner != null)
                    {
                        PlayFabServer.Consume(me.Inventory, held, 1);
                        instanceId = PlayFabServer.Grant(me, owner.Inventory, itemId)[0].ItemInstanceId;
                    }
                }
                result.Add(Grant(instanceId, itemId, itemClass));
            }
            return result;
        }

        // ---- handlers -----------------------------------------------------------------------------

        /// <summary>The title data's PlayerInfo (metadata and asset URLs, catalog and store versions) plus the player's own counts.</summary>
        private static JToken GetPlayerInfo(Account me, JToken p)
        {
            var info = (JObject)(PlayFabServer.TitleData["PlayerInfo"] ?? new JObject()).DeepClone();
            info["externalIds"] = new JObject { ["customId"] = me.CustomId, ["fbId"] = JValue.CreateNull() };
            info["sessionCount"] = me.Sessions;
            info["totalCardsUnlocked"] = me.Characters.SelectMany(c => c.Inventory).Concat(me.Inventory).Where(i => i.ItemClass == "Card").Select(i => i.ItemId).Distinct().Count();
            info["segmentInfo"] = JObject.Parse("{\"entered\":[],\"exited\":[],\"current\":[]}");
            return info;
        }

        private static JToken GetAccountInfo(Account me, JToken p)
        {
            string status = me.Script["starterPackOpened"] == null ? "NewPlayer"
                : me.Characters.Count == 0 ? "MissingFighters"
                : me.Script["decks"] == null ? "NoDecks"
                : me.Script["dojo"] == null ? "NoDojo" : "Pass";
            return new JObject { ["accountStatus"] = status };
        }

        /// <summary>Grants the title data's StarterPack (Items, VirtualCurrency) once.</summary>
        private static JToken OpenStarterPack(Account me, JToken p)
        {
            if (me.Script["starterPackOpened"] != null) throw new ServerException(PlayFabErrorCode.InvalidParams, "The starter pack was already opened");
            var pack = PlayFabServer.TitleData["StarterPack"] ?? new JObject();
            var granted = new List<ItemInstance>();
            PlayFabServer.GrantContents(me, me.Inventory, Ids(pack["Items"]), null, pack["VirtualCurrency"] != null ? pack["VirtualCurrency"].ToObject<Dictionary<string, uint>>() : null, granted);
            me.Script["starterPackOpened"] = true;
            return Process(me, Grants(granted));
        }

        /// <summary>{ItemInstanceId, CharacterId (owner), TargetCharacterId, Mode, Count}: a timed power-up starts its boost on the target, a healing one heals it.</summary>
        private static JToken ConsumeItem(Account me, JToken p)
        {
            var inventory = PlayFabServer.InventoryOf(me, (string)p["CharacterId"]);
            var item = PlayFabServer.Find(inventory, (string)p["ItemInstanceId"]);
            var target = me.Characters.FirstOrDefault(c => c.CharacterId == (string)p["TargetCharacterId"]);
            if (target != null && item.ItemClass == "TimedPowerup")
                target.Info["boosts"][item.ItemId] = new JObject { ["timeStamp"] = (long)PlayFabServer.NowMs() };
            int left = PlayFabServer.Consume(inventory, item, (int?)p["Count"] ?? 1);
            if (target != null) Heal(target, item.ItemId, (int?)p["Count"] ?? 1);
            return new JObject { ["success"] = true, ["remainingUses"] = left, ["timeStamp"] = (long)PlayFabServer.NowMs() };
        }

        /// <summary>The unit price of an item in a currency: the catalog's, else the first store's that lists it.</summary>
        private static uint UnitPrice(string itemId, string currency)
        {
            uint price;
            var item = PlayFabServer.Item(itemId);
            if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue(currency, out price)) return price;
            foreach (var store in PlayFabServer.TitleStores())
                foreach (var s in store.Where(s => s.ItemId == itemId && s.VirtualCurrencyPrices != null))
                    if (s.VirtualCurrencyPrices.TryGetValue(currency, out price)) return price;
            throw new ServerException(PlayFabErrorCode.WrongVirtualCurrency, "Item " + itemId + " is not sold for " + currency);
        }

        /// <summary>{productId, amount, purchaseCurrencyAmount (unit price), purchaseCurrencyCode}</summary>
        private static JToken PurchaseMultipleItems(Account me, JToken p)
        {
            string itemId = (string)p["productId"], currency = (string)p["purchaseCurrencyCode"];
            int amount = (int)p["amount"];
            uint unit = UnitPrice(itemId, currency);
            if (amount < 1) throw new ServerException(PlayFabErrorCode.InvalidParams, "Amount must be at least 1");
            if ((int)p["purchaseCurrencyAmount"] != unit) throw new ServerException(PlayFabErrorCode.WrongPrice, "Price does not match " + unit);
            PlayFabServer.Spend(me, currency, (int)unit * amount);
            var granted = new List<ItemInstance>();
            for (int i = 0; i < amount; i++) granted.AddRange(PlayFabServer.Grant(me, me.Inventory, itemId));
            return Process(me, Grants(granted));
        }

        /// <summary>
        /// {featuredStoreId, amount (the price), purchaseCurrencyCode, productId}: the featured price is the one the game shows.
        /// A featured store of the title data with a purchaseLimit sells its item that many times to a player.
        /// </summary>
        private static JToken PurchaseFeaturedStoreItem(Account me, JToken p)
        {
            PlayFabServer.Item((string)p["productId"]);
            string storeId = (string)p["featuredStoreId"];
            var store = (PlayFabServer.TitleData.SelectToken("FeaturedStores.activeFeaturedStores") ?? new JArray()).FirstOrDefault(s => (string)s["metadataId"] == storeId);
            var bought = Section(me, "featuredPurchases", "{}");
            int limit = (int?)store?["purchaseLimit"] ?? -1;
            if (limit != -1 && ((int?)bought[storeId] ?? 0) >= limit)
                throw new ServerException(PlayFabErrorCode.InvalidParams, "The purchase limit (" + limit + ") of featured store " + storeId + " is reached");
            PlayFabServer.Spend(me, (string)p["purchaseCurrencyCode"], (int)p["amount"]);
            bought[storeId] = ((int?)bought[storeId] ?? 0) + 1;
            return Grants(PlayFabServer.Grant(me, me.Inventory, (string)p["productId"]));
        }

        /// <summary>{chestId} -> {UnlockProductId}: the product that opens the chest for the time left on it, or an Error.</summary>
        private static JToken GetUnlockKey(Account me, JToken p)
        {
            var chest = PlayFabServer.Find(me.Inventory, (string)p["chestId"]);
            var container = PlayFabServer.Item(chest.ItemId).Container;
            if (container == null || string.IsNullOrEmpty(container.KeyItemId)) return new JObject { ["Error"] = chest.ItemId + " needs no key" };
            return new JObject { ["UnlockProductId"] = UnlockProduct(chest) ?? container.KeyItemId };
        }

        /// <summary>{fighterInstanceId, wazaProductId}: pays the card's "CC" catalog price and puts the card in the fighter's inventory.</summary>
        private static JToken CraftWaza(Account me, JToken p)
        {
            var c = PlayFabServer.CharacterOf(me, (string)p["fighterInstanceId"]);
            string itemId = (string)p["wazaProductId"];
            PlayFabServer.Spend(me, "CC", (int)UnitPrice(itemId, "CC"));
            return Grants(PlayFabServer.Grant(me, c.Inventory, itemId));
        }

        /// <summary>
        /// {ownerInstanceId, itemInstanceId}: takes one card from the fighter and pays its
        /// "_sellValue" in "CC"; a card gone from the inventory leaves every deck that held it.
        /// </summary>
        private static JToken SellWaza(Account me, JToken p)
        {
            var inventory = PlayFabServer.InventoryOf(me, (string)p["ownerInstanceId"]);
            var card = PlayFabServer.Find(inventory, (string)p["itemInstanceId"]);
            if (PlayFabServer.Consume(inventory, card, 1) == 0)
                foreach (var cards in Decks(me).Select(d => d["cards"]).OfType<JArray>())
                    foreach (var held in cards.Where(t => (string)t == card.ItemInstanceId).ToList()) held.Remove();
            PlayFabServer.AddCurrency(me, new Dictionary<string, uint> { { "CC", (uint)CustomInt(PlayFabServer.Item(card.ItemId), "_sellValue", 0) } });
            return new JObject();
        }

        private static JToken ClearPlayer(Account me, JToken p)
        {
            me.Inventory.Clear();
            me.Characters.Clear();
            me.Data.Clear();
            me.Script = new JObject();
            return new JObject();
        }

        private static void SetHealth(Character c, int hp)
        {
            var health = (JObject)c.Info["health"];
            health["hp"] = Math.Max(hp, 0);
            health["isKnockedOut"] = hp <= 0;
            health["timeStamp"] = PlayFabServer.NowMs();
            LockedCopiesInStep(PlayFabServer.Me, c);
        }

        /// <summary>{origin, instanceId, savedHP} -> {SavedHP, TimeStamp, IsKnockedOut}</summary>
        private static JToken ArbitrateAttacker(Account me, JToken p)
        {
            var c = AttackerCharacter(me, (string)p["instanceId"]);
            SetHealth(c, (int)p["savedHP"]);
            var health = c.Info["health"];
            return new JObject { ["SavedHP"] = health["hp"], ["TimeStamp"] = health["timeStamp"], ["IsKnockedOut"] = health["isKnockedOut"] };
        }

        /// <summary>
        /// {arbitrateInfo}: keeps the player fighter's health; a story fight's outcome comes from
        /// ArbitrateStory (CloudScript.Story.cs); a dojo challenge or live event fight goes to its
        /// own record (DojoRound, LiveEventRound), which grants their rewards.
        /// </summary>
        private static JToken ArbitrateRound(Account me, JToken p)
        {
            var info = p["arbitrateInfo"];
            var c = me.Characters.FirstOrDefault(ch => ch.CharacterId == (string)info["fighterInstanceId"]);
            var health = info["health"] as JObject;
            if (c != null && health != null) SetHealth(c, (int)health["playerCurrentHp"]);
            var response = new JObject
            {
                ["fightGranted"] = new JArray(), ["fightCurrencyGranted"] = new JObject(), ["granted"] = new JArray(), ["currencyGranted"] = new JObject(),
                ["completed"] = false, ["story"] = null,
            };
            if (info["story"] is JObject) ArbitrateStory(me, info, response);
            DojoRound(me, info, response);
            LiveEventRound(me, info, response);
            return response;
        }

        /// <summary>{fighterInstanceId}: paid (PayLevel), one level and one skill point more; answers the character sheet.</summary>
        private static JToken UnlockFighterLevel(Account me, JToken p)
        {
            var c = PlayFabServer.CharacterOf(me, (string)p["fighterInstanceId"]);
            PayLevel(me, c);
            var progression = c.Info["progression"];
            progression["level"] = (int)progression["level"] + 1;
            progression["skillPoints"] = (int)progression["skillPoints"] + 1;
            return c.Info.DeepClone();
        }

        private static JObject Masteries(Character c)
        {
            return new JObject { ["guid"] = c.Info["masteryGuid"], ["masteryIds"] = c.Info["masteryIds"].DeepClone() };
        }

        /// <summary>
        /// {Item1: fighter instance id, Item2: node id, Item3: sub node id}: one level of the node
        /// and its sub node (each level is their ids once more) for one skill point; a sub node of
        /// a node the fighter holds with another of its sub nodes is a re-spec: it takes their
        /// place, levels kept, and costs its "nodeCost" in the fighter's shards (MasteryNodes).
        /// </summary>
        private static JToken GrantMastery(Account me, JToken p)
        {
            var c = PlayFabServer.CharacterOf(me, (string)p["Item1"]);
            var progression = c.Info["progression"];
            var ids = (JArray)c.Info["masteryIds"];
            string node = (string)p["Item2"], sub = (string)p["Item3"];
            var subNode = Metadata("MasteryNodes").First(n => (string)n["_id"] == sub);
            var others = ids.Where(t => (string)t != sub && Metadata("MasteryNodes").Any(n => (string)n["_id"] == (string)t && n["nodeUnlockDependency"].Any(d => (string)d == node) && (string)n["nodeHierarchyType"] == "SubNode")).ToList();
            if (ids.Any(t => (string)t == node) && others.Count > 0)
            {
                PlayFabServer.Spend(me, PlayFabServer.CustomValue(PlayFabServer.Item(c.CharacterType), "_elementCurrency"), (int)subNode["nodeCost"]);
                foreach (var other in others) other.Replace(sub);
            }
            else
            {
                if ((int)progression["skillPoints"] < 1) throw new ServerException(PlayFabErrorCode.InsufficientFunds, "Not enough skill points");
                progression["skillPoints"] = (int)progression["skillPoints"] - 1;
                ids.Add(node);
                ids.Add(sub);
            }
            return new JObject { ["CharInfo"] = c.Info.DeepClone(), ["MasteryInfo"] = Masteries(c) };
        }

        /// <summary>One deck per character that has none: "Deck 1", active, holding the character's cards (at most the title data's DeckSize).</summary>
        private static JToken CreateStarterDecks(Account me, JToken p)
        {
            var decks = Decks(me);
            int size = (int?)PlayFabServer.TitleData["DeckSize"] ?? int.MaxValue;
            foreach (var c in me.Characters.Where(ch => !decks.Any(d => (string)d["fighter"] == ch.CharacterId)))
            {
                var cards = c.Inventory.Where(i => i.ItemClass == "Card").Select(i => i.ItemInstanceId).Take(size);
                decks.Add(new JObject { ["guid"] = Guid.NewGuid().ToString(), ["id"] = 1, ["name"] = "Deck 1", ["fighter"] = c.CharacterId, ["active"] = true, ["cards"] = new JArray(cards) });
            }
            return new JObject { ["decks"] = decks.DeepClone() };
        }

        /// <summary>{deck: JSON text}: stored with a new guid and the fighter's next id; an active one leaves the fighter's other decks inactive.</summary>
        private static JToken AddDeck(Account me, JToken p)
        {
            var deck = JObject.Parse((string)p["deck"]);
            var decks = Decks(me);
            if ((bool?)deck["active"] == true) foreach (var d in decks.Where(d => (string)d["fighter"] == (string)deck["fighter"])) d["active"] = false;
            deck["guid"] = Guid.NewGuid().ToString();
            deck["id"] = decks.Where(d => (string)d["fighter"] == (string)deck["fighter"]).Select(d => (int)d["id"]).DefaultIfEmpty(0).Max() + 1;
            decks.Add(deck);
            return deck.DeepClone();
        }

        /// <summary>{decks: JSON text of a list}: each replaces the stored deck with its guid; its fighters' decks not listed are deleted.</summary>
        private static JToken UpdateDecks(Account me, JToken p)
        {
            var decks = Decks(me);
            var list = JArray.Parse((string)p["decks"]);
            foreach (var gone in decks.Where(d => list.Any(n => (string)n["fighter"] == (string)d["fighter"]) && !list.Any(n => (string)n["guid"] == (string)d["guid"])).ToList()) gone.Remove();
            foreach (JObject deck in list)
            {
                var old = decks.FirstOrDefault(d => (string)d["guid"] == (string)deck["guid"]);
                if (old != null) old.Replace(deck);
                else decks.Add(deck);
            }
            return new JObject { ["decks"] = decks.DeepClone() };
        }

        /// <summary>The player's dojo, defended by its first characters (at most the title data's DojoSize, 3 by default).</summary>
        private static JToken CreateDojo(Account me, JToken p)
        {
            if (me.Script["dojo"] == null)
            {
                int size = (int?)PlayFabServer.TitleData["DojoSize"] ?? 3;
                me.Script["dojo"] = new JObject
                {
                    ["guid"] = Guid.NewGuid().ToString(), ["name"] = me.DisplayName ?? "Dojo",
                    ["fighters"] = new JArray(me.Characters.Take(size).Select(c => Fighter(me, c))), ["upgrades"] = new JArray(),
                };
            }
            return me.Script["dojo"].DeepClone();
        }

        /// <summary>{fighterInstanceIds} -> {dojoGuid, dojoRating}</summary>
        private static JToken UpdateDojo(Account me, JToken p)
        {
            var dojo = (JObject)CreateDojo(me, p);
            dojo["fighters"] = new JArray(Ids(p["fighterInstanceIds"]).Select(id => Fighter(me, PlayFabServer.CharacterOf(me, id))));
            me.Script["dojo"] = dojo;
            me.Script.Remove("defense");
            return new JObject { ["dojoGuid"] = dojo["guid"], ["dojoRating"] = Rating((JArray)dojo["fighters"]).ToString() };
        }

        /// <summary>{attackers: {playerAttackers, friendId}, mode} -> the locked team (guid, playerTeam, friendTeam).</summary>
        private static JToken LockAttackers(Account me, JToken p)
        {
            var attackers = p["attackers"];
            JObject friendTeam = null;
            string friendId = (string)attackers["friendId"];
            if (friendId != null)
            {
                Account friend;
                if (!PlayFabServer.State.Accounts.TryGetValue(friendId, out friend) || friend.Characters.Count == 0) throw new ServerException(PlayFabErrorCode.AccountNotFound, "Friend not found: " + friendId);
                friendTeam = new JObject { ["playerId"] = friendId, ["attackers"] = new JArray(Fighter(friend, friend.Characters[0])) };
            }
            var team = new JObject
            {
                ["guid"] = Guid.NewGuid().ToString(),
                ["playerTeam"] = new JObject { ["playerId"] = me.PlayFabId, ["attackers"] = new JArray(Ids(attackers["playerAttackers"]).Select(id => Fighter(me, PlayFabServer.CharacterOf(me, id)))) },
                ["friendTeam"] = friendTeam,
            };
            Modes(me)[(string)p["mode"]] = team;
            return team.DeepClone();
        }

        /// <summary>{ToRead, ToDelete}: instance ids of inbox messages to mark read or to drop.</summary>
        private static JToken UpdateInbox(Account me, JToken p)
        {
            var inbox = Inbox(me);
            foreach (var id in Ids(p["ToRead"])) if (inbox[id] != null) inbox[id]["isRead"] = true;
            foreach (var id in Ids(p["ToDelete"])) inbox.Remove(id);
            return new JObject();
        }

        private static JToken BackendFriend(Account me, Account a)
        {
            return new JObject { ["playerId"] = a.PlayFabId, ["name"] = a.DisplayName ?? a.PlayFabId, ["level"] = 1, ["coolDownEnd"] = (long?)Cooldowns(me)[a.PlayFabId] ?? 0, ["fighter"] = Fighter(a, a.Characters[0]) };
        }

        /// <summary>
        /// {friendId}: another player of this service. The friend slot item's uses are one more
        /// than the free slots (the game counts them so); a friend takes one of them.
        /// </summary>
        private static JToken AddFriend(Account me, JToken p)
        {
            string id = (string)p["friendId"];
            if (id == me.PlayFabId || !PlayFabServer.State.Accounts.ContainsKey(id)) throw new ServerException(PlayFabErrorCode.AccountNotFound, "Player not found: " + id);
            if (Friends(me).Any(f => (string)f == id)) return new JObject();
            var slots = me.Inventory.FirstOrDefault(i => i.ItemId == "FRIEND-1000");
            if (slots == null || (slots.RemainingUses ?? 1) < 2) throw new ServerException(PlayFabErrorCode.NoRemainingUses, "No free friend slot");
            PlayFabServer.Consume(me.Inventory, slots, 1);
            Friends(me).Add(id);
            return new JObject();
        }

        /// <summary>{friendId}: the friend goes, and its slot is free again.</summary>
        private static JToken RemoveFriend(Account me, JToken p)
        {
            var friend = Friends(me).FirstOrDefault(t => (string)t == (string)p["friendId"]);
            if (friend == null) return new JObject();
            friend.Remove();
            PlayFabServer.Grant(me, me.Inventory, "FRIEND-1000");
            return new JObject();
        }
    }
}
