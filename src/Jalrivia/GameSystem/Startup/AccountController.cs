/*
 * Checks the player's account at startup and repairs missing pieces by running named server-side
 * functions through the remote code service. When debugInit is set, AccountCheck succeeds at once.
 * Otherwise it runs getAccountInfo, reads the accountStatus field and picks a path from it. A new
 * player gets a starter pack, then starter decks, then a dojo; missing decks run the last two
 * steps and a missing dojo runs only the last. A Pass status succeeds at once, and missing
 * fighters fails. Each step starts only from the previous step's success callback, so the first
 * failure's message goes to OnFail and no later step runs.
 */
using System;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using static Jalrivia.Shared.GameAPIService.RemoteCodeAPI.PlayfabCloudScript;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.Storage;
using Newtonsoft.Json;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.Startup
{
    public class AccountController
    {
        private IRemoteCode remoteCodeService;

        public AccountController()
        {
            // The remote code service is resolved once here and reused by every call, so it must
            // be registered before the controller is constructed.
            remoteCodeService = ServiceLocator.Get<IRemoteCode>();
        }

        public void AccountCheck( bool debugInit, System.Action OnSuccess, System.Action<string> OnFail)
        {
			if( debugInit )
			{
				// A debug start succeeds without contacting the server.
				OnSuccess();
			}
			else
			{
                GetAccountInfoCall(
                    accountInfo =>
                    {
                        switch (accountInfo.AccountStatus)
                        {
                           
                            case AccountStatusEnum.NewPlayer:
                                NewPlayerFlow(OnSuccess, OnFail);
                                break;
                            case AccountStatusEnum.Pass:
                                OnSuccess();
                                break;
                            case AccountStatusEnum.MissingFighters:
                                ResolveMissingFighters(OnSuccess, OnFail);
                                break;
                            case AccountStatusEnum.NoDecks:
                                ResolveMissingDecks(OnSuccess, OnFail);
                                break;
                            case AccountStatusEnum.NoDojo:
                                ResolveMissingDojo(OnSuccess, OnFail);
                                break;
                        }
                    },
                    OnFail);
            }
        }

        private void NewPlayerFlow(System.Action OnSuccess, System.Action<string> OnFail)
        {
            OpenFighterStarterPack(
            () =>
            {
                CreateStarterDecks(
                    () =>
                    {
                        CreateDojo(OnSuccess, OnFail);
                    },
                    OnFail);
            },
            OnFail);
        }

        private void ResolveMissingFighters(System.Action OnSuccess, System.Action<string> OnFail)
        {
            // No repair is attempted here: the check fails with a fixed message, and OnSuccess is
            // not used.
            OnFail("Number of fighters is not valid!");
        }

        private void ResolveMissingDecks(System.Action OnSuccess, System.Action<string> OnFail)
        {
            // Runs the same deck-then-dojo tail as the new-player flow, without opening the
            // starter pack.
            CreateStarterDecks(
               () =>
               {
                   CreateDojo(OnSuccess, OnFail);
               },
               OnFail);
        }

        private void ResolveMissingDojo(System.Action OnSuccess, System.Action<string> OnFail)
        {
            CreateDojo(OnSuccess, OnFail);
        }

        private void GetAccountInfoCall(System.Action<AccountInfo> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("getAccountInfo", null),
                response =>
                {
                    // The response is converted with ToString and parsed as JSON. Only
                    // accountStatus is read into AccountInfo, and other fields are ignored.
                    var accountInfo = JsonConvert.DeserializeObject<AccountInfo>(response.ToString());
                    OnSuccess(accountInfo);
                },
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    // The third handler gets the error together with a retry callback. It shows a
                    // try-again dialog wired to that callback and returns true, as do the other
                    // remote calls in this class.
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        private void OpenFighterStarterPack(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("openStarterPack", null),
                result =>
                {
                    // The result payload is ignored; only completion is needed to start the next
                    // step.
                    OnSuccess();
                },
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        private void CreateStarterDecks(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("createStarterDecks", null),
                result =>
                {
                    OnSuccess();
                },
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        private void CreateDojo(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("createDojo", null),
                result =>
                {
                    OnSuccess();
                },
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        /// <summary>
        /// Member order fixes the numeric values, from NewPlayer = 0 to NoDojo = 4. A numeric
        /// accountStatus in the JSON maps onto them, so reordering the members changes how such
        /// responses are read.
        /// </summary>
        public enum AccountStatusEnum
        {
            NewPlayer,
            Pass,
            MissingFighters,
            NoDecks,
            NoDojo
        }

        public class AccountInfo
        {
            /// <summary>
            /// Binds the JSON field accountStatus to this property when GetAccountInfoCall
            /// deserializes the response.
            /// </summary>
            [JsonProperty("accountStatus")]
            public AccountStatusEnum AccountStatus { get; set; }
        }
    }
}
