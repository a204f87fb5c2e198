/*
 * Wraps PlayFab player data calls as a remote key-value store. Each method builds a request, marks
 * its start on NotificationService, and sends it through PlayfabRateLimitedClientAPI. It then
 * marks the end and turns the PlayFab result or error into the caller's callbacks, with errors
 * wrapped in GameApiError. Retry decisions go back to the caller: the retry handler wraps the
 * PlayFab error, hands the caller PlayFab's retry callback and returns the caller's bool. Writes
 * and removals both go through UpdateUserData, while reads use GetUserData or GetUserReadOnlyData
 * for one key or many.
 */
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.RemoteStorageAPI
{
    public class PlayfabPlayerData : IRemoteStorage
    {
        /// <summary>
        /// Writes one key-value pair for the current player after checking the key and value
        /// locally. Rejected input never reaches the network and is reported through OnFail with
        /// code 200. OnSuccess runs once PlayFab confirms the update.
        /// </summary>
        public virtual void SetUserData(string key, string value, Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            // Each check overwrites keyError, so when several rules fail only the last failing
            // check's message is reported. For example, the 2-character key "!a" first gets the
            // length message, which the "!" check then replaces.
            var keyError = string.Empty;
            if (key.Length > 16)
                keyError = "Exceeded key length of 16";
            if (key.Length < 4)
                keyError = "Expected key length of at least 4 characters long";
            if (key.StartsWith("!"))
                keyError = "Key cannot start with !";
            if (value.Length > 16384)
                keyError = "User data value cannot be longer than 8192 characters";

            // An empty keyError means every check passed.
            if (keyError != string.Empty)
            {
                OnFail(new GameApiError(keyError, 200));
                return;
            }

            // Only this single key is sent in Data.
            var request = new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>
                {
                    {key, value}
                }
            };

            // Start and end notices are paired by label, and the error path ends with the label
            // followed by " - Error".
            NotificationService.RequestStart("UpdateUserData");
            PlayfabRateLimitedClientAPI.UpdateUserData(
                request,
                (result) =>
                {
                    NotificationService.RequestEnd("UpdateUserData");
                    OnSuccess();
                },
                (error) =>
                {
                    NotificationService.RequestEnd("UpdateUserData - Error");
                    OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                },
                (playfabError, retryCallback) =>
                {
                    // The retry path sends no end notice; whether the request goes on depends on
                    // the caller's returned bool and its use of retryCallback.
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

        /// <summary>
        /// Reads one key from the player's data and passes its string value to OnSuccess. If
        /// PlayFab answers but result.Data lacks the key, the call fails with code 200 and a
        /// message naming the key, instead of passing null or an empty value.
        /// </summary>
        public virtual void GetUserData(string key, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            var request = new GetUserDataRequest()
            {
                Keys = new List<string>() { key }
            };

            NotificationService.RequestStart("GetUserData");
            PlayfabRateLimitedClientAPI.GetUserData(
                request,
                (result) =>
                {
                    if (result.Data.ContainsKey(key))
                    {
                        NotificationService.RequestEnd("GetUserData");
                        var record = result.Data[key];
                        OnSuccess(record.Value);
                    }
                    else
                    {
                        NotificationService.RequestEnd("GetUserData - Error");
                        OnFail(new GameApiError("Empty record returned for key: " + key, 200));
                    }
                },
                (error) =>
                {
                    NotificationService.RequestEnd("GetUserData - Error");
                    OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                },
                (playfabError, retryCallback) =>
                {
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

        /// <summary>
        /// Same flow as the single-key GetUserData, but sent through GetUserReadOnlyData and
        /// labelled with that name for NotificationService. A GetUserDataRequest serves as the
        /// request type for both.
        /// </summary>
        public virtual void GetUserReadOnlyData(string key, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            var request = new GetUserDataRequest()
            {
                Keys = new List<string>() { key }
            };

            NotificationService.RequestStart("GetUserReadOnlyData");
            PlayfabRateLimitedClientAPI.GetUserReadOnlyData(
                request,
                (result) =>
                {
                    if (result.Data.ContainsKey(key))
                    {
                        NotificationService.RequestEnd("GetUserReadOnlyData");
                        var record = result.Data[key];
                        OnSuccess(record.Value);
                    }
                    else
                    {
                        NotificationService.RequestEnd("GetUserReadOnlyData - Error");
                        OnFail(new GameApiError("Empty record returned for key: " + key, 200));
                    }
                },
                (error) =>
                {
                    NotificationService.RequestEnd("GetUserReadOnlyData - Error");
                    OnFail(new GameApiError(error.ErrorMessage, error.HttpCode));
                },
                (playfabError, retryCallback) =>
                {
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

        /// <summary>
        /// Fetches several keys in one request and reports per key, in the order of keys:
        /// OnSuccess(key, value) for each key present and OnFail(key, error) for each absent one,
        /// then OnComplete once. A request-level failure calls OnFail with an empty key and then
        /// OnComplete, while the retry path does not call OnComplete. Example: keys {a, b} with
        /// only a stored gives OnSuccess(a, ...), OnFail(b, ...), then OnComplete().
        /// </summary>
        public virtual void GetUserData(string[] keys, Action<string, string> OnSuccess, Action<string, GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, Action OnComplete)
        {
            var request = new GetUserDataRequest();
            // The request gets a copy of keys, but the result loop below reads the original array.
            request.Keys = new List<string>(keys);

            NotificationService.RequestStart("GetUserData");
            PlayfabRateLimitedClientAPI.GetUserData(
                request,
                (result) =>
                {
                    NotificationService.RequestEnd("GetUserData");                    
                    for (int i = 0; i < keys.Length; i++)
                    {
                        var key = keys[i];
                        if (result.Data.ContainsKey(key))
                        {
                            var record = result.Data[key];
                            OnSuccess(key, record.Value);
                        }
                        else
                        {
                            // Each missing key sends another error end notice in addition to the
                            // RequestEnd already sent above.
                            NotificationService.RequestEnd("GetUserData - Error");
                            OnFail(key, new GameApiError("Empty record returned", 200));
                        }
                    }
                    OnComplete();
                },
                (error) =>
                {
                    NotificationService.RequestEnd("GetUserData - Error");
                    OnFail(string.Empty, new GameApiError(error.ErrorMessage, error.HttpCode));
                    OnComplete();
                },
                (playfabError, retryCallback) =>
                {
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

        /// <summary>
        /// Read-only counterpart of the multi-key GetUserData, with the same per-key callbacks and
        /// a single OnComplete on the success and error paths.
        /// </summary>
        public virtual void GetUserReadOnlyData(string[] keys, Action<string, string> OnSuccess, Action<string, GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, Action OnComplete)
        {
            var request = new GetUserDataRequest();
            request.Keys = new List<string>(keys);

            NotificationService.RequestStart("GetUserReadOnlyData");
            PlayfabRateLimitedClientAPI.GetUserReadOnlyData(
                request,
                (result) =>
                {
                    NotificationService.RequestEnd("GetUserReadOnlyData");
                    for (int i = 0; i < keys.Length; i++)
                    {
                        var key = keys[i];
                        if (result.Data.ContainsKey(key))
                        {
                            var record = result.Data[key];
                            OnSuccess(key, record.Value);
                        }
                        else
                        {
                            NotificationService.RequestEnd("GetUserReadOnlyData - Error");
                            OnFail(key, new GameApiError("Empty record returned", 200));
                        }
                    }

                    OnComplete();
                },
                (error) =>
                {
                    NotificationService.RequestEnd("GetUserReadOnlyData - Error");
                    OnFail(string.Empty, new GameApiError(error.ErrorMessage, 200));
                    OnComplete();
                },
                (playfabError, retryCallback) =>
                {
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

        /// <summary>
        /// Deletes one key by sending an UpdateUserDataRequest with only KeysToRemove set. It
        /// shares the UpdateUserData notification labels with SetUserData. Unlike SetUserData, it
        /// does not check the key locally.
        /// </summary>
        public virtual void RemoveUserData(string key, Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
        {
            var request = new UpdateUserDataRequest()
            {
                KeysToRemove = new List<string>() { key }
            };

            NotificationService.RequestStart("UpdateUserData");
            PlayfabRateLimitedClientAPI.UpdateUserData(
                request,
                (result) =>
                {
                    NotificationService.RequestEnd("UpdateUserData");
                    OnSuccess();
                },
                (error) =>
                {
                    NotificationService.RequestEnd("UpdateUserData - Error");
                    OnFail(new GameApiError(error.ErrorMessage, 200));
                },
                (playfabError, retryCallback) =>
                {
                    return OnRetry(new GameApiError(playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
                });
        }

    }
}
