/*
 * Models a player's and its characters' game inventory and keeps it in sync with PlayFab.
 * PlayfabInventory fetches items through the PlayFab client API or cloud script.
 * PlayfabInventoryItemFactory turns each PlayFab ItemInstance into a typed InventoryItem, using a
 * per-class InventoryItemFactory and falling back to DefaultItemFactory. The result is cached as
 * one Inventory per owner id, and Inventory indexes the same items by instance id, product id and
 * runtime type. Later fetches and external updates reconcile the cached Inventory in place instead
 * of replacing it, so callers that hold an Inventory see the changes. Initialize must run before
 * any other PlayfabInventory call.
 */
using System;
using System.Collections.Generic;
using BattleCore;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.GameApp;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;
using Jalrivia.GameSystem.UIController;


using BattleParameters;

using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;


namespace Jalrivia.Shared.GameAPIService
{
	/// <summary>
	/// Error handed to OnFail and OnRetry callbacks. Errors built from a PlayFab error carry its
	/// HTTP code, while those built from only a message keep the default 200.
	/// </summary>
	public class GameApiError
	{
		public GameApiError(string errorMessage, int httpCode = 200)
		{
			ErrorMessage = errorMessage;
			HttpCode = httpCode;
		}

		public string ErrorMessage { get; private set; }
		public int HttpCode { get; private set; }

		/// <summary>
		/// True for the default code 200, which is what errors built from exception messages or
		/// local checks get, since they pass no code.
		/// </summary>
		public bool IsException { get { return HttpCode == 200; } }
		public bool IsBadRequest { get { return HttpCode == 400; } }
	}

	public abstract class GameAPIConfiguration
	{
		protected GameAPIConfiguration() { }

		/// <summary>
		/// Reports invalid unless a subclass overrides it.
		/// </summary>
		public virtual bool Validate()
		{
			return false;
		}
	}
}

namespace Jalrivia.Shared.GameAPIService.InventoryAPI
{
    /// <summary>
    /// Stackable item for card products that also keeps the card product's MetadataId.
    /// </summary>
    public class CardInventoryItem : StackableInventoryItem
    {
        public string MetadataId { get; private set; }
        public CardInventoryItem()
        {}

        /// <summary>
        /// MetadataId stays null until this runs, and product must be non-null because its
        /// MetadataId is read.
        /// </summary>
        public virtual void Initialize(string instanceId, uint count, Data data, CardProduct product)
        {
	        base.Initialize(instanceId, count, data, product);
            MetadataId = product.MetadataId;
	    }

        public override string ToString()
        {
            return string.Format("{0} MetadataId: {1}",base.ToString(), MetadataId);
        }
    }

    /// <summary>
    /// Result of the consumeItem cloud script. The JsonProperty attributes map its camelCase fields
    /// and let Json.NET set the private setters.
    /// </summary>
    [Serializable]
    public class ConsumableResponse
    {
        public ConsumableResponse(){ }
        [JsonProperty("success")] public bool Success { get; private set; }
        /// <summary>
        /// Remaining uses after the call. ConsumeInventoryItem copies this into the item's Count
        /// and drops the item from the cache when it is zero.
        /// </summary>
        [JsonProperty("remainingUses")] public uint Count { get; private set; }
        [JsonProperty("timeStamp")] public long ApplicationTimeStamp { get; private set; }
    }

    /// <summary>
    /// Stackable item for container products; it adds nothing beyond the base initialization.
    /// </summary>
    public class ContainerInventoryItem : StackableInventoryItem
    {
        public ContainerInventoryItem()
        {}

        public virtual void Initialize(string instanceId, uint useCount, Data data, Container product)
        {
            base.Initialize(instanceId, useCount, data, product);
        }        
    }

    /// <summary>
    /// Non-stackable item that keeps the fighter product's MetadataId and takes no count.
    /// </summary>
    public class FighterInventoryItem : InventoryItem
    {
        public string MetadataId{ get; private set; }

        public FighterInventoryItem()
        {
        }

        public void Initialize(string instanceId, Data data, FighterProduct product)
        {
            base.Initialize(instanceId, data, product);
            MetadataId = product.MetadataId;
        }

        public override string ToString()
        {
            return string.Format("{0} MetadataId: {1}",base.ToString(), MetadataId);
        }
    }

    /// <summary>
    /// Stackable item for fragment products.
    /// </summary>
    public class FragmentInventoryItem : StackableInventoryItem
    {
        public FragmentInventoryItem()
        {
        }

        public virtual void Initialize(string instanceId, uint count, Data data, FragmentProduct fragmentProduct)
        {
            base.Initialize(instanceId, count, data, fragmentProduct);
        }
    }

    /// <summary>
    /// One item granted by the server, read from JSON or built directly. Origin is null when the
    /// item is built through the constructor.
    /// </summary>
    [Serializable]
    public class GrantResponse
    {
        public GrantResponse(string instanceId, string productId, string itemClass)
        {
            ItemInstanceId = instanceId;
            ItemId = productId;
            ItemClass = itemClass;
            Origin = null;
        }
        
        [JsonProperty("ItemInstanceId")] public string ItemInstanceId { get; private set; }
        [JsonProperty("ItemId")] public string ItemId { get; private set; }
        [JsonProperty("ItemClass")] public string ItemClass { get; private set; }
        [JsonProperty("Origin")] public GrantResponse Origin { get; private set; }

        /// <summary>
        /// Enum.Parse matches the name case-sensitively and throws on a null, empty or unknown
        /// ItemClass. Every such failure becomes Unsupported instead of reaching the caller.
        /// </summary>
        public Product.Class GetProductClass()
        {
            try
            {
                return (Product.Class)System.Enum.Parse(typeof(Product.Class), ItemClass);
            }
            catch
            {
                return Product.Class.Unsupported;
            }
        }
        
        /// <summary>
        /// Reads a JSON array of grants; malformed JSON makes Json.NET throw to the caller.
        /// </summary>
        public static List<GrantResponse> ExtractGrantResponse(string result)
        {
            return JsonConvert.DeserializeObject<List<GrantResponse>>(result);
        }
    }

    /// <summary>
    /// Holds one owner's items, indexed three ways: by product id, by runtime type name and by
    /// instance id, plus a flat list. Every add and remove goes through all the indexes so they
    /// stay in step.
    /// </summary>
    public class Inventory
    {
        /// <summary>
        /// Product id to a typed list whose element type is the runtime type of the first item
        /// added under that id.
        /// </summary>
        private readonly Dictionary<string, InventoryTypeList> inventoryProductIdMap;
        /// <summary>
        /// Simple runtime type name (Type.Name) to a list of items of exactly that type; each
        /// subclass gets its own entry.
        /// </summary>
        private readonly Dictionary<string, InventoryTypeList> inventoryTypeMap;
        /// <summary>
        /// Instance id to item; membership checks and duplicate rejection use this map.
        /// </summary>
        private readonly Dictionary<string, InventoryItem> inventoryInstanceMap;
        /// <summary>
        /// The same items as the instance map, used by Size and scanned by RemoveDeleted.
        /// </summary>
        private readonly List<InventoryItem> inventoryItemList = new List<InventoryItem>();

        /// <summary>
        /// Indexes items in order. A repeated instance id throws from AddToInstanceMap, which
        /// aborts construction.
        /// </summary>
        public Inventory(List<InventoryItem> items)
        {
            inventoryProductIdMap = new Dictionary<string, InventoryTypeList>();
            inventoryTypeMap = new Dictionary<string, InventoryTypeList>();
            inventoryInstanceMap = new Dictionary<string, InventoryItem>();
            ClearMaps();
            for (int i = 0; i < items.Count; ++i)
            {
                AddInventoryItem(items[i]);
            }
        }

        /// <summary>
        /// Counts the flat list, which holds exactly the instance map's items.
        /// </summary>
        public int Size { get { return inventoryItemList.Count; } }

        /// <summary>
        /// Removes every item whose instance id the predicate flags. It walks a copy because
        /// RemoveFromInstanceMap removes from inventoryItemList, and changing the live list would
        /// break the enumeration.
        /// </summary>
        public void RemoveDeleted(Func<string, bool> shouldDelete)
        {
            var copy = new List<InventoryItem>(inventoryItemList);
            foreach (var item in copy)
            {
                if (shouldDelete(item.InstanceId))
                {
                    RemoveFromProductMap(item);
                    RemoveFromTypeMap(item);
                    RemoveFromInstanceMap(item);
                }
            }
        }

        /// <summary>
        /// Unknown instance ids are ignored.
        /// </summary>
        public void RemoveInventoryItem(string instanceId)
        {
            if (inventoryInstanceMap.ContainsKey(instanceId))
            {
                InventoryItem item = inventoryInstanceMap[instanceId];
                RemoveFromProductMap(item);
                RemoveFromTypeMap(item);
                RemoveFromInstanceMap(item);
            }
        }

        public void AddInventoryItem(InventoryItem item)
        {
            AddToProductMap(item);
            AddToTypeMap(item);
            AddToInstanceMap(item);
        }

        /// <summary>
        /// Looks up the exact runtime type name of T, so FindByType&lt;StackableInventoryItem&gt;
        /// does not return CardInventoryItem items, which sit under "CardInventoryItem". It returns
        /// the live internal list, so changing it changes the index. A type never added gives a
        /// fresh empty list.
        /// </summary>
        public List<T> FindByType<T>() where T : InventoryItem
        {
            string key = typeof(T).Name;
            if (inventoryTypeMap.ContainsKey(key))
            {
                var typeList = inventoryTypeMap[key] as InventoryTypeList<T>;
                return typeList.GetItems();
            }
            return new List<T>();
        }

        /// <summary>
        /// T must be the runtime type the product's list was created with, since the list is typed
        /// by it and the as cast does not convert. Like FindByType, it hands back the live list.
        /// </summary>
        public List<T> FindByProductId<T>(string productId) where T : InventoryItem
        {
            if (inventoryProductIdMap.ContainsKey(productId))
            {
                var typeList = inventoryProductIdMap[productId] as InventoryTypeList<T>;
                return typeList.GetItems();
            }
            return new List<T>();
        }

        /// <summary>
        /// Unlike the Find methods, a missing instance id throws instead of returning empty; use
        /// HasInstance first when absence is expected.
        /// </summary>
        public InventoryItem FindByInstanceId(string instanceId)
        {
            if(inventoryInstanceMap.ContainsKey(instanceId))
            {
                return inventoryInstanceMap[instanceId];
            }
            throw new Exception(string.Format("Instance id {0} not found in inventory", instanceId));
        }

        public bool HasInstance(string instanceId)
        {
            return inventoryInstanceMap.ContainsKey(instanceId);
        }

        /// <summary>
        /// Captures the instance ids before clearing and returns them, then empties every index.
        /// </summary>
        public List<string> ClearInventory()
        {
            var clearedInstance = new List<string>(inventoryInstanceMap.Keys);
            ClearMaps();
            return clearedInstance;
        }

        /// <summary>
        /// Creates the product's typed list on first use.
        /// </summary>
        private void AddToProductMap(InventoryItem item)
        {
            string key = item.ProductId;
            if (!inventoryProductIdMap.ContainsKey(key))
            {
                inventoryProductIdMap.Add(key, CreateInventoryTypeList(item.GetType()));
            }
            inventoryProductIdMap[key].Add(item);
        }

        /// <summary>
        /// An emptied list stays in the map, so a later FindByProductId returns that empty list.
        /// </summary>
        private void RemoveFromProductMap(InventoryItem item)
        {
            string key = item.ProductId;
            if (inventoryProductIdMap.ContainsKey(key))
            {
                inventoryProductIdMap[key].Remove(item);
            }
        }

        private void AddToTypeMap(InventoryItem item)
        {
            string key = item.GetType().Name;
            if (!inventoryTypeMap.ContainsKey(key))
            {
                inventoryTypeMap.Add(key, CreateInventoryTypeList(item.GetType()));
            }
            inventoryTypeMap[key].Add(item);
        }

        private void RemoveFromTypeMap(InventoryItem item)
        {
            string key = item.GetType().Name;
            if (inventoryTypeMap.ContainsKey(key))
            {
                inventoryTypeMap[key].Remove(item);
            }
        }

        /// <summary>
        /// Adds to both the instance map and the flat list together; an instance id already present
        /// throws.
        /// </summary>
        private void AddToInstanceMap(InventoryItem item)
        {
            if(!inventoryInstanceMap.ContainsKey(item.InstanceId))
            {
                inventoryInstanceMap.Add(item.InstanceId, item);
                inventoryItemList.Add(item);
            }
            else
            {
                throw new Exception("Duplicate instance id added to inventory");
            }
        }

        private void RemoveFromInstanceMap(InventoryItem item)
        {
            if(inventoryInstanceMap.ContainsKey(item.InstanceId))
            {
                inventoryInstanceMap.Remove(item.InstanceId);
                inventoryItemList.Remove(item);
            }
        }

        /// <summary>
        /// Builds InventoryTypeList&lt;t&gt; by reflection because the item's type is known only at
        /// runtime, e.g. a CardInventoryItem gets an InventoryTypeList&lt;CardInventoryItem&gt;.
        /// </summary>
        private InventoryTypeList CreateInventoryTypeList(Type t)
        {
            Type listType = typeof (InventoryTypeList<>);
            Type constructed = listType.MakeGenericType(t);
            return Activator.CreateInstance(constructed) as InventoryTypeList;
        }

        private void ClearMaps()
        {
            inventoryInstanceMap.Clear();
            inventoryProductIdMap.Clear();
            inventoryTypeMap.Clear();
            inventoryItemList.Clear();
        }

        /// <summary>
        /// Non-generic base so one dictionary can hold typed lists of different element types; the
        /// base Add and Remove do nothing.
        /// </summary>
        public abstract class InventoryTypeList
        {
            protected InventoryTypeList()
            {
            }

            public virtual void Add(InventoryItem item)
            {}

            public virtual void Remove(InventoryItem item)
            {}
        }

        /// <summary>
        /// Typed list behind the maps; its as casts rely on callers passing items of type T.
        /// </summary>
        private class InventoryTypeList<T> : InventoryTypeList where T: InventoryItem
        {
            private List<T> items = new List<T>();
            public InventoryTypeList() : base()
            {
            }

            public override void Add(InventoryItem item)
            {
                items.Add(item as T);
            }

            public override void Remove(InventoryItem item)
            {
                items.Remove(item as T);
            }

            public List<T> GetItems()
            {
                return items;
            }
        }
    }

    /// <summary>
    /// Base item holding an instance id, a catalog product and a copy of the PlayFab custom data.
    /// The parameterless constructor leaves Product null, so ProductId, DisplayName, ProductClass
    /// and ToString throw until Initialize sets it.
    /// </summary>
    public class InventoryItem
    {
        /// <summary>
        /// String-to-string custom data; the dictionary constructor copies the given entries.
        /// </summary>
        public class Data : Dictionary<string, string>
        {
            public Data() : base()
            {}

            public Data(Dictionary<string, string> val) : base(val)
            {}
        }

        private Data customData;

        public InventoryItem()
        {
        }

        public InventoryItem(string instanceId)
        {
            InstanceId = instanceId;
        }

        public InventoryItem(string instanceId, Product product)
        {
            InstanceId = instanceId;
            Product = product;
        }

        public string InstanceId {get; private set;}
        public Product Product {get; private set;}
        public string ProductId { get { return Product.ProductId; } }
        public string DisplayName { get { return Product.DisplayName; } }
        public Product.Class ProductClass { get { return Product.ProductClass; } }
        public Data CustomData { get { return customData;} }
        /// <summary>
        /// The factories call this both on creation and on refresh, and it overwrites all three
        /// values each time.
        /// </summary>
        public virtual void Initialize(string instanceId, Data data, Product product)
        {
            InstanceId = instanceId;
            Product = product;
            customData = data;
        }

        public override string ToString()
        {

            return string.Format("{0} Class: {1} Name:\"{2}\" Instance: {3}", ProductId, ProductClass, DisplayName, InstanceId);
        }
    }

    /// <summary>
    /// Container item that also records a tier read from the game data store's catalog metadata.
    /// </summary>
    public class KeyContainerInventoryItem : StackableInventoryItem
    {
        public int Tier{ get; private set; }
        public KeyContainerInventoryItem()
        {}

        /// <summary>
        /// Runs the base initialization, then sets Tier from the catalog entry's Rarity converted
        /// to int. A product id missing from CatalogMetaMap gives Tier 1 and a log line.
        /// GameDataStore.Instance must be set up before this runs.
        /// </summary>
        public virtual void Initialize(string instanceId, uint useCount, Data data, Container product)
        {
            base.Initialize(instanceId, useCount, data, product);
            
            if (GameDataStore.Instance.CatalogMetaMap.ContainsKey(product.ProductId))
            {
                Tier = Convert.ToInt32(GameDataStore.Instance.CatalogMetaMap[product.ProductId].Rarity);
            }
            else
            {
                Tier = 1;
                D.Log("Can't find tier for this container");
            }
	    }
    }

    /// <summary>
    /// Stackable item for pack container products.
    /// </summary>
    public class PackContainerInventoryItem : StackableInventoryItem
    {
        public PackContainerInventoryItem()
        {}

        public virtual void Initialize(string instanceId, uint useCount, Data data, Container product)
        {
            base.Initialize(instanceId, useCount, data, product);
        }        
    }

    /// <summary>
    /// PlayFab implementation of IInventoryAPI that caches one Inventory per owner id and keeps it
    /// current across fetches, consumption and external updates.
    /// </summary>
    public class PlayfabInventory : IInventoryAPI
    {
        /// <summary>
        /// Prefix of the character types that are left out of the player's inventory. For example,
        /// a type FIGH-01 is skipped while FIGH-12 is kept.
        /// </summary>
        private const string BASE_FIGHTER = "FIGH-0";
        private IInventoryItemFactory inventoryFactory;
        /// <summary>
        /// Owner id, either the player's user id or a character id, mapped to its Inventory. It is
        /// filled on the first fetch and updated in place afterwards.
        /// </summary>
        private Dictionary<string, Inventory> cachedInventory;
        private string playfabId;
        private IRemoteCode remoteCode;
        
        /// <summary>
        /// Sets the factory, the player id that tells player requests from character requests, and
        /// the cloud script runner. It also resets the cache and hooks OnExternalUpdate to the
        /// updater.
        /// </summary>
        public void Initialize(IInventoryItemFactory factory, IPlayer player, IRemoteCode remoteCode, IInventoryUpdater updater)
        {
            inventoryFactory = factory;
            cachedInventory = new Dictionary<string, Inventory>();
            playfabId = player.UserId;
            this.remoteCode = remoteCode;
            updater.RegisterUpdateCallback(OnExternalUpdate);
            this.isOpenContainerRunning = false;
        }

        /// <summary>
        /// The player's own id fetches the user inventory plus characters. Any other id is treated
        /// as a character and fetched through the getCharacterInventory cloud script.
        /// </summary>
        public void GetInventory(string ownerId, Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            if (ownerId == playfabId)
            {
                GetPlayerInventoryInternal(ownerId, OnSuccess, OnFail, OnRetry);   
            }
            else
            {                
                GetCharacterInventoryInternal(ownerId, OnSuccess, OnFail, OnRetry);
            }
        }

        public void GetPlayerInventory(Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            GetInventory(playfabId, OnSuccess, OnFail, OnRetry);
        }

        /// <summary>
        /// Clamps count to the item's remaining uses, e.g. Count 3 with count 5 sends 3. A clamped
        /// count of zero, from a zero request or an empty stack, calls OnFail without a server
        /// call.
        /// </summary>
        public virtual void ConsumeInventoryItem(string ownerId, string targetId, int mode, uint count, StackableInventoryItem item, Action<ConsumableResponse> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {            
            count = Math.Min(item.Count, count);
            if(count > 0)
            {
                ConsumeItemCall(ownerId, targetId, mode, count, item.InstanceId, result =>
                {
                    // Count comes from the server's remaining uses, not from local arithmetic.
                    item.Count = result.Count;
                    // At zero, the item leaves the owner's cached Inventory before OnSuccess runs.
                    // The item object itself keeps Count 0.
                    if (item.Count == 0 && cachedInventory.ContainsKey(ownerId))
                    {
                        Inventory inventory = cachedInventory[ownerId];
                        inventory.RemoveInventoryItem(item.InstanceId);
                    }

                    OnSuccess(result);
                }, OnFail, OnRetry);
            }
            else
            {
                OnFail(new GameApiError("ConsumeInventoryItem count is larger than remaining uses"));
            }
        }

        /// <summary>
        /// Blocks overlapping OpenContainer calls. It is set before the request and cleared on the
        /// success, failure, error and retry paths.
        /// </summary>
        private bool isOpenContainerRunning;

        public void OpenContainer(string instanceId, Action<List<GrantResponse>> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            // A call made while another is running returns at once and invokes no callback.
            if(isOpenContainerRunning) return;
            
            isOpenContainerRunning = true;

            var request = new UnlockContainerInstanceRequest();
            request.ContainerItemInstanceId = instanceId;

            NotificationService.RequestStart("UnlockContainerInstance");
            PlayfabRateLimitedClientAPI.UnlockContainerInstance(request, result =>
                    {
                        NotificationService.RequestEnd("UnlockContainerInstance");

                        // Granted items are converted into PurchaseResponse entries and then into
                        // GrantResponse.
                        var list = new List<PurchaseResponse>(result.GrantedItems.Count);
                        foreach (var itemGranted in result.GrantedItems)
                        {
                            var res = new PurchaseResponse(itemGranted.ItemInstanceId, itemGranted.ItemId, itemGranted.ItemClass, itemGranted.UsesIncrementedBy);
                            list.Add(res);
                        }

                        // OnSuccess runs inside this try, so an exception thrown by the caller's
                        // handler is reported through OnFail.
                        try
                        {
                            List<GrantResponse> responses = PurchaseResponse.ExtractGrantResponse(list);
                            isOpenContainerRunning = false;
                            OnSuccess(responses);
                        }
                        catch (Exception e)
                        {
                            isOpenContainerRunning = false;
                            OnFail(new GameApiError(e.Message));
                        }
                    }, 
                    error =>
                    {
                        NotificationService.RequestEnd("UnlockContainerInstance - Error");
                        isOpenContainerRunning = false;
                        OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                    }, (error, retryCallback) =>
                    {
                        isOpenContainerRunning = false;
                        return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
                    });
        }

        /// <summary>
        /// Consumes one use of the container instance through PlayFab's ConsumeItem; this method
        /// does not touch the cached Inventory.
        /// </summary>
        public void DiscardContainer(string instanceId, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            var request = new ConsumeItemRequest ();
            request.ItemInstanceId = instanceId;
            request.ConsumeCount = 1; 
            
            NotificationService.RequestStart("ConsumeItem");
            PlayfabRateLimitedClientAPI.ConsumeInventoryItem(request, 
                    result =>
                    {
                        NotificationService.RequestEnd("ConsumeItem");
                        OnSuccess("Discard container successfully!");
                    }, 
                    error =>
                    {
                        NotificationService.RequestEnd("ConsumeItem - Error");
                        OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                    }, (error, retryCallback) =>
                    {
                        return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
                    }, null);
        }

        /// <summary>
        /// Update callback registered in Initialize; items is a JSON array of PlayFab ItemInstance
        /// objects for ownerId.
        /// </summary>
        private void OnExternalUpdate(string ownerId, string items)
        {
            var itemsResult = JsonConvert.DeserializeObject<List<ItemInstance>>(items);
            UpdateInventory(ownerId, itemsResult);
        }

        /// <summary>
        /// Reconciles the cached Inventory with the full incoming list: it removes cached items
        /// absent from the list, creates new ones through the factory and re-initializes existing
        /// ones in place. E.g. cached {A, B} with incoming {B, C} removes A, refreshes B and adds
        /// C. The owner must already be cached or the indexer throws KeyNotFoundException, and
        /// duplicate instance ids in the list make Add throw.
        /// </summary>
        private void UpdateInventory(string ownerId, List<ItemInstance> incomingItems)
        {
            var incomingMap = new Dictionary<string, ItemInstance>(incomingItems.Count);
            for(int i = 0; i < incomingItems.Count; ++i)
            {
                var itemInstance = incomingItems[i];
                incomingMap.Add(itemInstance.ItemInstanceId, itemInstance);
            }

            cachedInventory[ownerId].RemoveDeleted(instanceId => {
                return !incomingMap.ContainsKey(instanceId);
            });

            for (int i = 0; i < incomingItems.Count; ++i)
            {
                ItemInstance item = incomingItems[i];
                if (!cachedInventory[ownerId].HasInstance(item.ItemInstanceId))
                {
                    InventoryItem inventoryItem = inventoryFactory.Create(item);
                    cachedInventory[ownerId].AddInventoryItem(inventoryItem);
                }
                else
                {
                    var inventoryItem = cachedInventory[ownerId].FindByInstanceId(item.ItemInstanceId);
                    inventoryFactory.Update(inventoryItem, item);
                }
            }
        }

        /// <summary>
        /// Builds a new Inventory for the owner from scratch, replacing any cached one.
        /// </summary>
        private void CreateInventory(string ownerId, List<ItemInstance> incomingItems)
        {
            List<InventoryItem> inventory = new List<InventoryItem>(incomingItems.Count);
            for(int i = 0; i < incomingItems.Count; ++i)
            {
                ItemInstance item = incomingItems[i];
                inventory.Add(inventoryFactory.Create(item));
            }

            cachedInventory[ownerId] = new Inventory(inventory);
        }

        /// <summary>
        /// First of two chained calls. It fetches the user inventory and drops fighter-class items,
        /// then GetUserCharacters adds the characters and fills the cache.
        /// </summary>
        private void GetPlayerInventoryInternal(string ownerId, Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            var request = new GetUserInventoryRequest();

            NotificationService.RequestStart("GetPlayerInventory");
            PlayfabRateLimitedClientAPI.GetUserInventory(request, result =>
            {
                NotificationService.RequestEnd("GetPlayerInventory");
                GetUserCharacters(ownerId, FilterFighterTokens(result.Inventory), OnSuccess, OnFail, OnRetry);
            }, error =>
            {
                NotificationService.RequestEnd("GetPlayerInventory - Error");
                OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
            }, (error, retryCallback) =>
            {
                return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
            }, null);
        }

        /// <summary>
        /// Second step of the player fetch: it appends non-base characters as Fighter items, then
        /// creates or reconciles the cache and returns the cached Inventory. UpdateInventory
        /// removes anything missing from the list it gets, so items and characters must be passed
        /// together.
        /// </summary>
        private void GetUserCharacters(string ownerId, List<ItemInstance> userItems, Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            var request = new ListUsersCharactersRequest();

            NotificationService.RequestStart("GetUserCharacters");
            PlayfabRateLimitedClientAPI.GetAllUsersCharacters(request, result =>
            {
                NotificationService.RequestEnd("GetUserCharacters");
                CreateOrUpdateInventory(ownerId, AddCharacterItems(userItems, result.Characters));
                OnSuccess(cachedInventory[ownerId]);
            }, error =>
            {
                NotificationService.RequestEnd("GetUserCharacters - Error");
                OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
            }, (error, retryCallback) =>
            {
                return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
            }, null);
        }

        /// <summary>
        /// Adds each character not matching BASE_FIGHTER as a new ItemInstance of class Fighter,
        /// with the character id as instance id and the character type as item id. It appends to
        /// the list it was given and returns that same list.
        /// </summary>
        private List<ItemInstance> AddCharacterItems(List<ItemInstance> userItems, List<CharacterResult> characters)
        {
            for(int i = 0; i < characters.Count; ++i)
            {
                CharacterResult character = characters[i];
                if(!IsBaseFighter(character))
                {
                    var item = new ItemInstance();
                    item.ItemInstanceId = character.CharacterId;
                    item.ItemId = character.CharacterType;
                    item.DisplayName = character.CharacterName;
                    item.ItemClass = "Fighter";
                    userItems.Add(item);
                }                
            }            
            return userItems;
        }

        private bool IsBaseFighter(CharacterResult character)
        {
            return character.CharacterType.StartsWith(BASE_FIGHTER);
        }

        /// <summary>
        /// The first fetch for an owner builds the Inventory. Later fetches reconcile it, so
        /// existing InventoryItem objects and Inventory references stay in use.
        /// </summary>
        private void CreateOrUpdateInventory(string ownerId, List<ItemInstance> inventory)
        {
            if (!cachedInventory.ContainsKey(ownerId))
            {
                CreateInventory(ownerId, inventory);
            }
            else
            {
                UpdateInventory(ownerId, inventory);
            }
        }

        /// <summary>
        /// Drops inventory items of class Fighter and logs each one as an error, so in a player
        /// fetch Fighter entries come only from characters.
        /// </summary>
        private List<ItemInstance> FilterFighterTokens(List<ItemInstance> inventory)
        {
            var filteredInventory = new List<ItemInstance>();
            
            foreach (var item in inventory)
            {
                if (item.ItemClass == "Fighter")
                {
                    D.Error($"FighterTokenNotExchange!! We have a fighter token that has not been procesed! ProductId: {item.ItemId}");
                }
                else
                {
                    filteredInventory.Add(item);
                }
            }

            return filteredInventory;
        }

        /// <summary>
        /// Character inventories come from the getCharacterInventory cloud script, whose result is
        /// read as a JSON array of ItemInstance.
        /// </summary>
        private void GetCharacterInventoryInternal(string ownerId, Action<Inventory> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            remoteCode.Execute(new PlayfabCloudScript.ExecuteParams("getCharacterInventory", new{CharacterId = ownerId}),
            result =>
            {
                List<ItemInstance> items = JsonConvert.DeserializeObject<List<ItemInstance>>(result.ToString());
                CreateOrUpdateInventory(ownerId, items);
                OnSuccess(cachedInventory[ownerId]);
            }, 
            error =>
            {
                OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
            }, (error, retryCallback) =>
            {
                return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
            });
        }

        /// <summary>
        /// Runs the consumeItem cloud script with the instance, owner character, target, mode and
        /// count, and parses its result into a ConsumableResponse.
        /// </summary>
        private void ConsumeItemCall(string ownerId, string targetId, int mode, uint count, string itemInstanceId, Action<ConsumableResponse> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError,Action,bool> OnRetry)
        {
            remoteCode.Execute(new PlayfabCloudScript.ExecuteParams("consumeItem",
            new { 
                ItemInstanceId = itemInstanceId,
                CharacterId = ownerId,
                TargetCharacterId = targetId,
                Mode = mode,
                Count = count
            }),
            result =>
            {
                var response = JsonConvert.DeserializeObject<ConsumableResponse>(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
            }, (error, retryCallback) =>
            {
                return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), retryCallback);
            });
        }
    }

    /// <summary>
    /// Picks the InventoryItemFactory subclass for an item's class through FactoryUtility,
    /// defaulting to DefaultItemFactory, and uses it to build or refresh items.
    /// </summary>
    public class PlayfabInventoryItemFactory : IInventoryItemFactory
    {
        private ICatalog catalog;

        /// <summary>
        /// A null catalog is only logged and leaves the field unchanged; Create and Update pass
        /// whatever catalog the field holds.
        /// </summary>
        public void Initialize(ICatalog catalog)
        {
            if(catalog != null)
            {
                this.catalog = catalog;
            }
            else
            {
                D.Error("Catalog not valid, is PlayfabStore initialized???");
            }
        }

        /// <summary>
        /// Create makes the empty subclass instance and Initialize fills it from the ItemInstance
        /// and catalog. Both steps use the same factory, so the casts in Initialize match.
        /// </summary>
        public InventoryItem Create(ItemInstance item)
        {
            string factoryClass = FactoryUtility.CreateFactoryTypeNameFromItem(this, item.ItemClass);
            InventoryItemFactory factory = FactoryUtility.GetFactoryInstance<InventoryItemFactory>(factoryClass, typeof(DefaultItemFactory));
            InventoryItem inventoryItem = factory.Create();
            factory.Initialize(inventoryItem, item, catalog);
            return inventoryItem;
        }

        /// <summary>
        /// Re-runs Initialize on the existing object, so its identity is kept for anyone holding
        /// the Inventory.
        /// </summary>
        public void Update(InventoryItem inventoryItem, ItemInstance item)
        {
            string factoryClass = FactoryUtility.CreateFactoryTypeNameFromItem(this, item.ItemClass);
            InventoryItemFactory factory = FactoryUtility.GetFactoryInstance<InventoryItemFactory>(factoryClass, typeof(DefaultItemFactory));
            factory.Initialize(inventoryItem, item, catalog);
        }
    }

    /// <summary>
    /// Base for per-class factories: Create returns an empty item of the factory's type, and
    /// Initialize fills it.
    /// </summary>
    public abstract class InventoryItemFactory : FactoryUtility.Factory
    {
        public abstract InventoryItem Create();
        public abstract void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog);
        protected InventoryItemFactory() : base() { }

        public override Type GetFactoryType()
        {
            return typeof(InventoryItemFactory);
        }

        /// <summary>
        /// Copies the PlayFab custom data, or gives an empty Data when there is none, so items
        /// built here never hold a null dictionary.
        /// </summary>
        protected InventoryItem.Data GetCustomData(ItemInstance item)
        {
            return item.CustomData != null ? new InventoryItem.Data(item.CustomData) : new InventoryItem.Data();
        }

        /// <summary>
        /// A missing RemainingUses counts as 1, e.g. an item without that value becomes a stack of
        /// one, while 5 stays 5.
        /// </summary>
        protected uint GetRemainingUses(ItemInstance item)
        {
            return (uint)(item.RemainingUses ?? 1);
        }
    }

    /// <summary>
    /// Fallback for item classes with no dedicated factory: it builds a plain InventoryItem whose
    /// product is looked up as a generic Product.
    /// </summary>
    public class DefaultItemFactory : InventoryItemFactory
    {
        public DefaultItemFactory() : base()
        { }

        public override InventoryItem Create()
        {
            return new InventoryItem();
        }

        public override void Initialize(InventoryItem input, ItemInstance item, ICatalog catalog)
        {
            input.Initialize(item.ItemInstanceId, GetCustomData(item), catalog.FindProductWithId<Product>(item.ItemId));
        }
    }
}
