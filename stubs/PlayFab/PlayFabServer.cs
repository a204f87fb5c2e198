// Stand-in for the game's backend service: accounts, player data, inventory, currency, catalog and stores, kept in this process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;

namespace PlayFab.Internal
{
    public class ServerException : Exception
    {
        public PlayFabErrorCode Code { get; private set; }
        public ServerException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
    }

    public class Character
    {
        public string CharacterId, CharacterName, CharacterType;
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        /// <summary>The character sheet the cloud-script functions answer (health, progression...).</summary>
        public JObject Info = new JObject();
    }

    public class Account
    {
        public string PlayFabId, CustomId, DisplayName;
        public int Sessions;
        public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
        public List<ItemInstance> Inventory = new List<ItemInstance>();
        public Dictionary<string, int> Currency = new Dictionary<string, int>();
        public List<Character> Characters = new List<Character>();
        /// <summary>What the cloud-script functions keep for this player (decks, dojo, story...).</summary>
        public JObject Script = new JObject();
    }

    public class ServerState
    {
        public long NextId = 1;
        public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    }

    public class DropTableEntry { public string ItemId; public int Weight = 1; }

    /// <summary>
    /// The service's state. The title's catalog, drop tables, stores and title data are read once
    /// from the PlayFabData folder beside the program; the players' state lives in the server's
    /// own folder (DataPath, which the host sets; every device's game reaches the same one) as
    /// playfab-state.json. It is read again whenever another program has written it, and a
    /// device logs out when the host moves to another device or server folder.
    /// </summary>
    public static partial class PlayFabServer
    {
        // The build copies Data/ beside the program as PlayFabData/ (or keeps its PlayFab/Data/ path).
        private static readonly string dataFolder = Directory.Exists(Path.Combine(AppContext.BaseDirectory, "PlayFabData"))
            ? Path.Combine(AppContext.BaseDirectory, "PlayFabData") : Path.Combine(AppContext.BaseDirectory, "PlayFab", "Data");
        private static List<CatalogItem> catalog;
        private static Dictionary<string, List<DropTableEntry>> dropTables;
        private static Dictionary<string, List<StoreItem>> stores;
        private static JObject titleData;
        private static readonly Random random = new Random();
        /// <summary>Held while the state is worked on (the game's own backend stand-in answers from another thread).</summary>
        public static readonly object Gate = new object();

        /// <summary>The server's folder; ServerData under the working folder unless the host names one.</summary>
        public static string DataPath;
        private static string statePath, device, currentId;
        private static DateTime stateStamp;
        private static ServerState state;
        /// <summary>The owners whose inventory the logged-in device has read since its login (the ones it keeps).</summary>
        public static readonly HashSet<string> InventoriesRead = new HashSet<string>();

        public static List<CatalogItem> Catalog { get { LoadTitle(); return catalog; } }
        public static JObject TitleData { get { LoadTitle(); return titleData; } }

        private static void LoadTitle()
        {
            if (catalog != null) return;
            var cat = ReadJson(Path.Combine(dataFolder, "catalog.json"));
            catalog = cat["Catalog"] != null ? cat["Catalog"].ToObject<List<CatalogItem>>() : new List<CatalogItem>();
            dropTables = cat["DropTables"] != null ? cat["DropTables"].ToObject<Dictionary<string, List<DropTableEntry>>>() : new Dictionary<string, List<DropTableEntry>>();
            stores = ReadJson(Path.Combine(dataFolder, "stores.json")).ToObject<Dictionary<string, List<StoreItem>>>();
            titleData = ReadJson(Path.Combine(dataFolder, "titledata.json"));
        }

        private static JObject ReadJson(string path)
        {
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        public static ServerState State
        {
            get
            {
                string path = Path.Combine(DataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "ServerData"), "playfab-state.json");
                var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != statePath || UnityEngine.Application.persistentDataPath != device) currentId = null;
                if (path != statePath || stamp != stateStamp || state == null)
                {
                    statePath = path;
                    stateStamp = stamp;
                    state = File.Exists(path) ? JsonConvert.DeserializeObject<ServerState>(File.ReadAllText(path)) : new ServerState();
                }
                device = UnityEngine.Application.persistentDataPath;
                return state;
            }
        }

        /// <summary>The logged-in player.</summary>
        public static Account Me
        {
            get
            {
                Account current;
                if (!State.Accounts.TryGetValue(currentId ?? "", out current)) throw new ServerException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                return current;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(statePath));
            File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
            stateStamp = File.GetLastWriteTimeUtc(statePath);
        }

        public static string NewId()
        {
            return (State.NextId++).ToString("X16");
        }

        public static double NowMs()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        // ---- accounts ---------------------------------------------------------------------------

        public static LoginResult Login(string titleId, string customId, bool create, GetPlayerCombinedInfoRequestParams info)
        {
            // Only emptiness is checked. Any non-empty title id is accepted, whereas the service
            // rejects a title id it does not know.
            if (string.IsNullOrEmpty(titleId ?? PlayFabSettings.TitleId)) throw new ServerException(PlayFabErrorCode.InvalidParams, "TitleId must be set");
            if (string.IsNullOrEmpty(customId)) throw new ServerException(PlayFabErrorCode.InvalidParams, "CustomId must be set");
            var account = State.Accounts.Values.FirstOrDefault(a => a.CustomId == customId);
            bool created = account == null;
            if (created)
            {
                if (!create) throw new ServerException(PlayFabErrorCode.AccountNotFound, "User not found");
                account = new Account { PlayFabId = NewId(), CustomId = customId };
                // A new account takes its starting balances from the title data's
                // StartingVirtualCurrency object, whereas the service takes each currency's
                // initial deposit from that currency's definition.
                var start = TitleData["StartingVirtualCurrency"] as JObject;
                if (start != null) account.Currency = start.ToObject<Dictionary<string, int>>();
                state.Accounts[account.PlayFabId] = account;
            }
            account.Sessions++;
            currentId = account.PlayFabId;
            InventoriesRead.Clear();
            Save();
            return new LoginResult
            {
                PlayFabId = account.PlayFabId,
                SessionTicket = account.PlayFabId + "-" + Guid.NewGuid().ToString("N"),
                NewlyCreated = created,
                InfoResultPayload = Payload(account, info),
            };
        }

        public static GetPlayerCombinedInfoResultPayload Payload(Account a, GetPlayerCombinedInfoRequestParams info)
        {
            if (info == null) return null;
            // Only the display name and the currency balances are filled. Every other part the
            // request parameters may ask for stays null, unlike the service, which returns each
            // requested part.
            return new GetPlayerCombinedInfoResultPayload
            {
                AccountInfo = info.GetUserAccountInfo ? new UserAccountInfo { TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName } } : null,
                UserVirtualCurrency = info.GetUserVirtualCurrency ? new Dictionary<string, int>(a.Currency) : null,
            };
        }

        public static string SetDisplayName(string name)
        {
            var me = Me;
            if (name == null || name.Length < 3 || name.Length > 25) throw new ServerException(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters");
            if (state.Accounts.Values.Any(a => a != me && a.DisplayName == name)) throw new ServerException(PlayFabErrorCode.NameNotAvailable, "Name not available");
            me.DisplayName = name;
            Save();
            return name;
        }

        public static GetUserDataResult GetData(Dictionary<string, UserDataRecord> data, List<string> keys)
        {
            var result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            foreach (var pair in data)
                if (keys == null || keys.Count == 0 || keys.Contains(pair.Key)) result.Data[pair.Key] = pair.Value;
            return result;
        }

        public static void UpdateData(Dictionary<string, string> values, List<string> keysToRemove)
        {
            var me = Me;
            if (values != null)
                foreach (var pair in values)
                {
                    if (pair.Value == null) me.Data.Remove(pair.Key);
                    else me.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
                }
            if (keysToRemove != null)
                foreach (var key in keysToRemove) me.Data.Remove(key);
            Save();
        }

        // ---- catalog, inventory, currency ------------------------------------------------------

        public static CatalogItem Item(string itemId)
        {
            var item = Catalog.FirstOrDefault(c => c.ItemId == itemId);
            if (item == null) throw new ServerException(PlayFabErrorCode.ItemNotFound, "Item not found in catalog: " + itemId);
            return item;
        }

        /// <summary>A value of the catalog item's CustomData JSON object, or null.</summary>
        public static string CustomValue(CatalogItem item, string key)
        {
            if (string.IsNullOrEmpty(item.CustomData)) return null;
            var value = JObject.Parse(item.CustomData)[key];
            return value == null ? null : value.ToString();
        }

        public static List<StoreItem> Store(string storeId)
        {
            List<StoreItem> store;
            LoadTitle();
            if (storeId == null || !stores.TryGetValue(storeId, out store)) throw new ServerException(PlayFabErrorCode.StoreNotFound, "Store not found: " + storeId);
            return store;
        }

        public static IEnumerable<List<StoreItem>> TitleStores() { LoadTitle(); return stores.Values; }

        /// <summary>The item's prices: the store's when a store is named, else the catalog's.</summary>
        public static Dictionary<string, uint> Prices(string storeId, string itemId)
        {
            var item = Item(itemId);
            if (storeId == null) return item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
            var storeItem = Store(storeId).FirstOrDefault(s => s.ItemId == itemId);
            if (storeItem == null) throw new ServerException(PlayFabErrorCode.ItemNotFound, "Item " + itemId + " is not sold in store " + storeId);
            return storeItem.VirtualCurrencyPrices ?? item.VirtualCurrencyPrices ?? new Dictionary<string, uint>();
        }

        /// <summary>Takes price units of a currency, answering InsufficientFunds when short.</summary>
        public static void Spend(Account a, string currency, int price)
        {
            int balance;
            if (currency == null || !a.Currency.TryGetValue(currency, out balance)) throw new ServerException(PlayFabErrorCode.WrongVirtualCurrency, "Unknown virtual currency: " + currency);
            if (balance < price) throw new ServerException(PlayFabErrorCode.InsufficientFunds, "Insufficient funds: " + currency + " " + balance + " < " + price);
            a.Currency[currency] = balance - price;
        }

        public static void AddCurrency(Account a, Dictionary<string, uint> amounts)
        {
            if (amounts == null) return;
            foreach (var pair in amounts)
            {
                int balance;
                a.Currency.TryGetValue(pair.Key, out balance);
                a.Currency[pair.Key] = balance + (int)pair.Value;
            }
        }

        public static PurchaseItemResult Purchase(PurchaseItemRequest request)
        {
            var me = Me;
            var prices = Prices(request.StoreId, request.ItemId);
            uint price;
            if (request.VirtualCurrency == null || !prices.TryGetValue(request.VirtualCurrency, out price) || !me.Currency.ContainsKey(request.VirtualCurrency))
                throw new ServerException(PlayFabErrorCode.WrongVirtualCurrency, "Item " + request.ItemId + " is not sold for " + request.VirtualCurrency);
            if (request.Price != price) throw new ServerException(PlayFabErrorCode.WrongPrice, "Price " + request.Price + " does not match " + price);
            Spend(me, request.VirtualCurrency, (int)price);
            var items = Grant(me, me.Inventory, request.ItemId);
            Save();
            return new PurchaseItemResult { Items = items };
        }

        /// <summary>
        /// Grants one catalog item into an inventory and returns the instances it touched. A
        /// stackable item adds its uses to the instance already held; a bundle grants its contents
        /// (items, drop-table rolls, currencies) and is listed first among them, but not kept.
        /// </summary>
        public static List<ItemInstance> Grant(Account a, List<ItemInstance> inventory, string itemId)
        {
            var item = Item(itemId);
            var granted = new List<ItemInstance>();
            if (item.Bundle != null)
            {
                granted.Add(new ItemInstance { ItemId = item.ItemId, ItemInstanceId = NewId(), ItemClass = item.ItemClass, DisplayName = item.DisplayName, PurchaseDate = DateTime.UtcNow });
                GrantContents(a, inventory, item.Bundle.BundledItems, item.Bundle.BundledResultTables, item.Bundle.BundledVirtualCurrencies, granted);
                return granted;
            }
            int? uses = item.Consumable != null && item.Consumable.UsageCount != null ? (int?)item.Consumable.UsageCount : null;
            var held = item.IsStackable ? inventory.FirstOrDefault(i => i.ItemId == itemId) : null;
            if (held != null)
            {
                held.RemainingUses = (held.RemainingUses ?? 1) + (uses ?? 1);
                held.UsesIncrementedBy = uses ?? 1;
            }
            else
            {
                held = new ItemInstance
                {
                    ItemId = item.ItemId, ItemInstanceId = NewId(), ItemClass = item.ItemClass, DisplayName = item.DisplayName,
                    RemainingUses = uses, UsesIncrementedBy = uses, PurchaseDate = DateTime.UtcNow,
                };
                inventory.Add(held);
            }
            granted.Add(held);
            return granted;
        }

        public static void GrantContents(Account a, List<ItemInstance> inventory, List<string> items, List<string> tables, Dictionary<string, uint> currencies, List<ItemInstance> granted)
        {
            foreach (var id in items ?? new List<string>()) granted.AddRange(Grant(a, inventory, id));
            foreach (var table in tables ?? new List<string>()) granted.AddRange(Grant(a, inventory, Roll(table)));
            AddCurrency(a, currencies);
        }

        /// <summary>One weighted draw from a drop table.</summary>
        public static string Roll(string tableId)
        {
            List<DropTableEntry> table;
            LoadTitle();
            if (!dropTables.TryGetValue(tableId, out table) || table.Count == 0) throw new ServerException(PlayFabErrorCode.ItemNotFound, "Drop table not found: " + tableId);
            int pick = random.Next(table.Sum(e => e.Weight));
            foreach (var entry in table)
            {
                if (pick < entry.Weight) return entry.ItemId;
                pick -= entry.Weight;
            }
            return table[table.Count - 1].ItemId;
        }

        /// <summary>The inventory of the player (ownerId null or the player's id) or of one of its characters.</summary>
        public static List<ItemInstance> InventoryOf(Account a, string ownerId)
        {
            if (ownerId == null || ownerId == a.PlayFabId) return a.Inventory;
            return CharacterOf(a, ownerId).Inventory;
        }

        public static Character CharacterOf(Account a, string characterId)
        {
            var c = a.Characters.FirstOrDefault(ch => ch.CharacterId == characterId);
            if (c == null) throw new ServerException(PlayFabErrorCode.InvalidParams, "Character not found: " + characterId);
            return c;
        }

        public static ItemInstance Find(List<ItemInstance> inventory, string instanceId)
        {
            var item = inventory.FirstOrDefault(i => i.ItemInstanceId == instanceId);
            if (item == null) throw new ServerException(PlayFabErrorCode.ItemNotFound, "Item instance not found: " + instanceId);
            return item;
        }

        /// <summary>Uses up count uses of an instance; one without uses goes away whole.</summary>
        public static int Consume(List<ItemInstance> inventory, ItemInstance item, int count)
        {
            int left = (item.RemainingUses ?? 1) - count;
            if (count <= 0 || left < 0) throw new ServerException(PlayFabErrorCode.NoRemainingUses, "Not enough uses left on " + item.ItemInstanceId);
            if (item.RemainingUses != null) item.RemainingUses = left;
            if (left == 0) inventory.Remove(item);
            return left;
        }

        public static UnlockContainerItemResult Unlock(string containerInstanceId, string keyInstanceId)
        {
            var me = Me;
            var container = me.Inventory.FirstOrDefault(i => i.ItemInstanceId == containerInstanceId);
            if (container == null) throw new ServerException(PlayFabErrorCode.ContainerNotOwned, "Container not in inventory: " + containerInstanceId);
            var info = Item(container.ItemId).Container;
            if (info == null) throw new ServerException(PlayFabErrorCode.InvalidParams, container.ItemId + " is not a container");
            ItemInstance key = null;
            if (!string.IsNullOrEmpty(info.KeyItemId))
            {
                key = me.Inventory.FirstOrDefault(i => (i.ItemId == info.KeyItemId || i.ItemId == CloudScript.UnlockProduct(container)) && (keyInstanceId == null || i.ItemInstanceId == keyInstanceId));
                if (key == null) throw new ServerException(PlayFabErrorCode.KeyNotOwned, "Opening " + container.ItemId + " needs the key " + info.KeyItemId);
                Consume(me.Inventory, key, 1);
            }
            Consume(me.Inventory, container, 1);
            var granted = new List<ItemInstance>();
            GrantContents(me, me.Inventory, info.ItemContents, info.ResultTableContents, info.VirtualCurrencyContents, granted);
            Save();
            return new UnlockContainerItemResult { GrantedItems = granted };
        }
    }
}
