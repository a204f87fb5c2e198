// Stand-in for the backend service's client SDK: PlayFabClientAPI, answered by the in-process service.
using System;
using System.Linq;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    /// <summary>
    /// Each call is worked out at once against the service's state (so a request object the game
    /// reuses may change right after), and its callback comes at a later engine frame, as a network
    /// answer would. Errors come with HTTP code 400, like the service's API errors. customData
    /// is not used by the game's callbacks here.
    /// </summary>
    public static partial class PlayFabClientAPI
    {
        private static void Call<T>(Func<T> work, Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData)
        {
            T result = default(T);
            PlayFabError error = null;
            try
            {
                // A copy, so the game never holds the service's own objects.
                lock (PlayFabServer.Gate) result = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(work()));
            }
            catch (ServerException e)
            {
                error = new PlayFabError { HttpCode = 400, Error = e.Code, ErrorMessage = e.Message };
            }
            // The customData argument is never set on the result or the error here, unlike the
            // SDK, which copies it into their CustomData.
            PlayFabCallbackRunner.Post(() =>
            {
                if (error == null) { if (resultCallback != null) resultCallback(result); }
                else if (errorCallback != null) errorCallback(error);
            });
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => PlayFabServer.Login(request.TitleId, request.CustomId, request.CreateAccount == true, request.InfoRequestParameters), resultCallback, errorCallback, customData);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // This call always fails with FacebookAPIError, whereas the service signs the player
            // in with the Facebook access token in the request.
            Call<LoginResult>(() => { throw new ServerException(PlayFabErrorCode.FacebookAPIError, "No Facebook sign-in service is reachable"); }, resultCallback, errorCallback, customData);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // Linking always fails with FacebookAPIError once a player is logged in, whereas the
            // service links the Facebook account named by the access token.
            Call<LinkFacebookAccountResult>(() => { var me = PlayFabServer.Me; throw new ServerException(PlayFabErrorCode.FacebookAPIError, "No Facebook sign-in service is reachable"); }, resultCallback, errorCallback, customData);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // Unlinking always answers AccountNotLinked, because no Facebook link is ever made
            // here.
            Call<UnlinkFacebookAccountResult>(() => { var me = PlayFabServer.Me; throw new ServerException(PlayFabErrorCode.AccountNotLinked, "No Facebook account is linked to this player"); }, resultCallback, errorCallback, customData);
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => new GetPlayerCombinedInfoResult { InfoResultPayload = PlayFabServer.Payload(PlayFabServer.Me, request.InfoRequestParameters) }, resultCallback, errorCallback, customData);
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => CloudScript.Execute(request), resultCallback, errorCallback, customData);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // Only Inventory is filled. The result's VirtualCurrency stays null, unlike the
            // service, which also returns the player's balances with the inventory.
            Call(() => { PlayFabServer.InventoriesRead.Add(PlayFabServer.Me.PlayFabId); return new GetUserInventoryResult { Inventory = PlayFabServer.Me.Inventory }; }, resultCallback, errorCallback, customData);
        }

        public static void GetCharacterInventory(GetCharacterInventoryRequest request, Action<GetCharacterInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayFabServer.InventoriesRead.Add(request.CharacterId); return new GetCharacterInventoryResult { Inventory = PlayFabServer.CharacterOf(PlayFabServer.Me, request.CharacterId).Inventory }; }, resultCallback, errorCallback, customData);
        }

        public static void GetAllUsersCharacters(ListUsersCharactersRequest request, Action<ListUsersCharactersResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => new ListUsersCharactersResult
            {
                Characters = PlayFabServer.Me.Characters.Select(c => new CharacterResult { CharacterId = c.CharacterId, CharacterName = c.CharacterName, CharacterType = c.CharacterType }).ToList()
            }, resultCallback, errorCallback, customData);
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() =>
            {
                var inventory = PlayFabServer.InventoryOf(PlayFabServer.Me, request.CharacterId);
                int left = PlayFabServer.Consume(inventory, PlayFabServer.Find(inventory, request.ItemInstanceId), request.ConsumeCount);
                PlayFabServer.Save();
                return new ConsumeItemResult { RemainingUses = left };
            }, resultCallback, errorCallback, customData);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => new GetStoreItemsResult { Store = PlayFabServer.Store(request.StoreId) }, resultCallback, errorCallback, customData);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // The request's CatalogVersion is ignored. There is one catalog, read from
            // catalog.json.
            Call(() => new GetCatalogItemsResult { Catalog = PlayFabServer.Catalog }, resultCallback, errorCallback, customData);
        }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => PlayFabServer.Purchase(request), resultCallback, errorCallback, customData);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => PlayFabServer.GetData(PlayFabServer.Me.Data, request.Keys), resultCallback, errorCallback, customData);
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => PlayFabServer.GetData(PlayFabServer.Me.ReadOnlyData, request.Keys), resultCallback, errorCallback, customData);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { PlayFabServer.UpdateData(request.Data, request.KeysToRemove); return new UpdateUserDataResult(); }, resultCallback, errorCallback, customData);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => new UpdateUserTitleDisplayNameResult { DisplayName = PlayFabServer.SetDisplayName(request.DisplayName) }, resultCallback, errorCallback, customData);
        }

        public static void UnlockContainerInstance(UnlockContainerInstanceRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // The request's KeyItemInstanceId and CharacterId are ignored. Any fitting key in the
            // player's own inventory is used, and only the player's inventory is searched, whereas
            // the service honours both fields.
            Call(() => PlayFabServer.Unlock(request.ContainerItemInstanceId, null), resultCallback, errorCallback, customData);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // Nothing is registered. The call only checks that a player is logged in, whereas the
            // service stores the device's push token.
            Call(() => { var me = PlayFabServer.Me; return new AndroidDevicePushNotificationRegistrationResult(); }, resultCallback, errorCallback, customData);
        }

        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call(() => { var me = PlayFabServer.Me; return new RegisterForIOSPushNotificationResult(); }, resultCallback, errorCallback, customData);
        }

        /// <summary>No store can vouch for a receipt here: always refused, with the code's name as message.</summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call<ValidateGooglePlayPurchaseResult>(() => { var me = PlayFabServer.Me; throw new ServerException(PlayFabErrorCode.InvalidReceipt, "InvalidReceipt"); }, resultCallback, errorCallback, customData);
        }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // Like the Google Play call, every receipt is refused with InvalidReceipt, whereas the
            // service checks the receipt with Apple.
            Call<ValidateIOSReceiptResult>(() => { var me = PlayFabServer.Me; throw new ServerException(PlayFabErrorCode.InvalidReceipt, "InvalidReceipt"); }, resultCallback, errorCallback, customData);
        }
    }
}
