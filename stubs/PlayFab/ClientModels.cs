// Stand-in for the backend service's client SDK: the request/result models of PlayFab.ClientModels.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public partial class GetPlayerCombinedInfoRequestParams { public bool GetUserAccountInfo; public bool GetUserVirtualCurrency; }
    public partial class GetPlayerCombinedInfoResultPayload { public UserAccountInfo AccountInfo; public Dictionary<string, int> UserVirtualCurrency; }
    public partial class UserAccountInfo { public UserTitleInfo TitleInfo; public UserFacebookInfo FacebookInfo; }
    public partial class UserTitleInfo { public string DisplayName; }
    public partial class UserFacebookInfo { public string FacebookId; }

    public partial class LoginWithCustomIDRequest { public string TitleId; public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public partial class LoginWithFacebookRequest { public string TitleId; public string AccessToken; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public partial class LoginResult { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
    public partial class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
    public partial class LinkFacebookAccountResult { }
    public partial class UnlinkFacebookAccountRequest { }
    public partial class UnlinkFacebookAccountResult { }
    public partial class GetPlayerCombinedInfoRequest { public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
    public partial class GetPlayerCombinedInfoResult { public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    /// <summary>
    /// Lacks the SDK's Latest value, and the classes in this stub derive from nothing, while the
    /// SDK's requests and results derive from PlayFabRequestCommon and PlayFabResultCommon.
    /// </summary>
    public enum CloudScriptRevisionOption { Live, Specific }
    public partial class ExecuteCloudScriptRequest
    {
        public string FunctionName; public object FunctionParameter; public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection; public int? SpecificRevision;
    }
    public partial class ExecuteCloudScriptResult { public object FunctionResult; public ScriptExecutionError Error; }
    public partial class ScriptExecutionError { public string Error; public string StackTrace; }

    public partial class ItemInstance
    {
        /// <summary>
        /// Holds only some of the SDK's ItemInstance fields: CatalogVersion, Expiration, UnitPrice
        /// and Annotation, among others, are absent.
        /// </summary>
        public string ItemId; public string ItemInstanceId; public string ItemClass; public string DisplayName;
        public Dictionary<string, string> CustomData; public int? RemainingUses; public int? UsesIncrementedBy; public DateTime? PurchaseDate;
    }
    public partial class GetUserInventoryRequest { }
    public partial class GetUserInventoryResult { public List<ItemInstance> Inventory; }
    public partial class GetCharacterInventoryRequest { public string CharacterId; }
    public partial class GetCharacterInventoryResult { public List<ItemInstance> Inventory; }
    public partial class ListUsersCharactersRequest { }
    public partial class ListUsersCharactersResult { public List<CharacterResult> Characters; }
    public partial class CharacterResult { public string CharacterId; public string CharacterName; public string CharacterType; }
    public partial class ConsumeItemRequest { public string ItemInstanceId; public int ConsumeCount; public string CharacterId; }
    public partial class ConsumeItemResult { public int RemainingUses; }

    public partial class CatalogItem
    {
        /// <summary>
        /// Omits SDK fields such as Description, CatalogVersion, ItemImageUrl and
        /// RealCurrencyPrices, so code that reads them does not compile against this stub.
        /// </summary>
        public string ItemId; public string ItemClass; public string DisplayName; public List<string> Tags; public string CustomData; public bool IsStackable;
        public Dictionary<string, uint> VirtualCurrencyPrices; public CatalogItemConsumableInfo Consumable;
        public CatalogItemContainerInfo Container; public CatalogItemBundleInfo Bundle;
    }
    public partial class CatalogItemConsumableInfo { public uint? UsageCount; }
    public partial class CatalogItemContainerInfo
    {
        public string KeyItemId; public List<string> ItemContents; public List<string> ResultTableContents; public Dictionary<string, uint> VirtualCurrencyContents;
    }
    public partial class CatalogItemBundleInfo
    {
        public List<string> BundledItems; public List<string> BundledResultTables; public Dictionary<string, uint> BundledVirtualCurrencies;
    }
    public partial class GetCatalogItemsRequest { public string CatalogVersion; }
    public partial class GetCatalogItemsResult { public List<CatalogItem> Catalog; }
    public partial class StoreItem { public string ItemId; public Dictionary<string, uint> VirtualCurrencyPrices; }
    public partial class GetStoreItemsRequest { public string CatalogVersion; public string StoreId; }
    public partial class GetStoreItemsResult { public List<StoreItem> Store; }
    public partial class PurchaseItemRequest { public string CatalogVersion; public string StoreId; public string ItemId; public string VirtualCurrency; public int Price; }
    public partial class PurchaseItemResult { public List<ItemInstance> Items; }
    public partial class UnlockContainerInstanceRequest { public string ContainerItemInstanceId; }
    public partial class UnlockContainerItemResult { public List<ItemInstance> GrantedItems; }

    public partial class UserDataRecord { public string Value; }
    public partial class GetUserDataRequest { public List<string> Keys; }
    public partial class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public partial class UpdateUserDataRequest { public Dictionary<string, string> Data; public List<string> KeysToRemove; }
    public partial class UpdateUserDataResult { }
    public partial class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public partial class UpdateUserTitleDisplayNameResult { public string DisplayName; }

    public partial class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken; }
    public partial class AndroidDevicePushNotificationRegistrationResult { }
    public partial class RegisterForIOSPushNotificationRequest { public string DeviceToken; }
    public partial class RegisterForIOSPushNotificationResult { }
    public partial class ValidateGooglePlayPurchaseRequest { public string ReceiptJson; public string Signature; public string CurrencyCode; public uint? PurchasePrice; }
    public partial class ValidateGooglePlayPurchaseResult { }
    public partial class ValidateIOSReceiptRequest { public string ReceiptData; public string CurrencyCode; public int PurchasePrice; }
    public partial class ValidateIOSReceiptResult { }
}
