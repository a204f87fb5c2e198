/*
 * Wraps PlayFab client calls for one player: logging in by custom id or Facebook, linking and
 * unlinking Facebook, and reading or setting the display name. Each method marks its request with
 * NotificationService.RequestStart and RequestEnd under the same name and sends it through
 * PlayfabRateLimitedClientAPI, which takes success, failure and retry callbacks. PlayFab errors
 * are turned into GameApiError values for the caller's OnFail or OnRetry. A successful login fills
 * the instance fields, so UserId and SessionTicket throw until one of the two login methods has
 * succeeded, and GetUserName falls back to the stored id.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using Mikan.BattleCore.Presentation.OffineGame;

namespace Jalrivia.Shared.GameAPIService.PlayerAPI
{
	/// <summary>
	/// Playfab player.
	/// Handles authentication 
	/// </summary>
	public class PlayfabPlayer : IPlayer
	{
			/// <summary>
			/// Set once by the constructor; both login methods check it for null and report failure
			/// with code 200 instead of sending a request.
			/// </summary>
			private string titleId;
			/// <summary>
			/// Stays null until a login success callback stores the PlayFab id; UserId throws while
			/// it is null.
			/// </summary>
			private string playfabId;
			private string sessionTicket;
			/// <summary>
			/// Taken from the account info of the last login result; it stays null if that account
			/// has no Facebook data, and FacebookId then returns null.
			/// </summary>
			private PlayFab.ClientModels.UserFacebookInfo userFacebookInfo;

			public PlayfabPlayer (string titleId)
			{
					this.titleId = titleId;
					this.playfabId = null;
			}

			/// <summary>
			/// Throws rather than returning null, so callers must wait for OnSuccess from a login
			/// before reading it.
			/// </summary>
			public string UserId {
					get {
							if (playfabId != null) {
									return playfabId;
							}

							throw new Exception ("Authentication not complete");
					}
			}

			public string FacebookId {
					get {
							if (userFacebookInfo != null) {
									return userFacebookInfo.FacebookId;
							}

							return null;
					}
			}

			/// <summary>
			/// Set from the custom id login result, set true by a Facebook login or link, and set
			/// false by a successful unlink.
			/// </summary>
			public bool FacebookLinked { get; private set; }

			/// <summary>
			/// Holds the ticket from the last successful login; it throws until then.
			/// </summary>
			public string SessionTicket {
					get {
							if (sessionTicket == null) {
									throw new Exception ("SessionTicket is not initialized");
							}
							return sessionTicket;
					}
			}

			/// <summary>
			/// CreateAccount is true, so an unknown custom id gets a new account, and OnSuccess
			/// receives true only in that case.
			/// </summary>
			public virtual void AuthenticateCustomId (string customId, Action<bool> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
			{
					if (titleId == null) {
							OnFail (new GameApiError ("TitleID not set", 200));
							return;
					}

					var request = new LoginWithCustomIDRequest {
							TitleId = titleId,
							CreateAccount = true,
							CustomId = customId, 
							InfoRequestParameters = new GetPlayerCombinedInfoRequestParams {
									GetUserAccountInfo = true
							}
					};

					NotificationService.RequestStart ("LoginWithCustomID");
					PlayfabRateLimitedClientAPI.LoginWithCustomID (
							request,
							(result) => {
									NotificationService.RequestEnd ("LoginWithCustomID");

									// We don't need Playfab ID anymore for saving.
									playfabId = result.PlayFabId;
									// The request asked for GetUserAccountInfo, which is why
									// AccountInfo is read here without a check.
									userFacebookInfo = result.InfoResultPayload.AccountInfo.FacebookInfo;
									FacebookLinked = userFacebookInfo != null;
									D.Log ("Got PlayFabID: " + playfabId);
									sessionTicket = result.SessionTicket;
									OnSuccess (result.NewlyCreated);
							},
							(error) => {
									NotificationService.RequestEnd ("LoginWithCustomID");
									OnFail (new GameApiError (error.ErrorMessage, error.HttpCode)); 
							},
							(playfabError, retryCallback) => {
								// The bool from OnRetry goes back to the rate-limited API; the
								// caller can invoke retryCallback to send the same request again.
								return OnRetry (new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);    
							}
					);
			}

			public virtual void AuthenticateWithFacebook(string accessToken, Action<bool> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
			{
					if (titleId == null) {
							OnFail(new GameApiError("TitleID not set", 200));
							return;
					}

					// CreateAccount is false, so a Facebook token with no matching PlayFab account
					// ends in an error rather than a new account.
					var request = new LoginWithFacebookRequest {
							TitleId = titleId,
							CreateAccount = false,
							AccessToken = accessToken,
							InfoRequestParameters = new GetPlayerCombinedInfoRequestParams {
									GetUserAccountInfo = true
							}
					};

					NotificationService.RequestStart("LoginWithFacebook");
					PlayfabRateLimitedClientAPI.LoginWithFacebook (
							request,
							(result) => {
									NotificationService.RequestEnd("LoginWithFacebook");

									// We don't need Playfab ID anymore for saving.
									playfabId = result.PlayFabId;
									userFacebookInfo = result.InfoResultPayload.AccountInfo.FacebookInfo;
									// Set to true without reading the Facebook info, because
									// logging in through Facebook proves the link exists.
									FacebookLinked = true;
									D.Log ("Got PlayFabID: " + playfabId);
									sessionTicket = result.SessionTicket;
									OnSuccess (result.NewlyCreated);
							},
							(error) => {
									NotificationService.RequestEnd("LoginWithFacebook");
									OnFail (new GameApiError (error.ErrorMessage, error.HttpCode)); 
							},
							(playfabError, retryCallback) => {

									var error = new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode);

									// A bad request skips the caller's retry logic. This handler
									// ends the notification and calls OnFail itself, and returning
									// false means no retry follows.
									if (error.IsBadRequest)
									{
											// This is an expected error when the user has not linked Facebook credentials
											NotificationService.RequestEnd("LoginWithFacebook");
											OnFail (error);
											return false;
									}

								return OnRetry (error, retryCallback);    
							}
					);
			}

			/// <summary>
			/// Will link the Facebook access token with the current client
			/// </summary>
			/// <param name="accessToken">Access token.</param>
			/// <param name="OnSuccess">On success.</param>
			/// <param name="OnFail">On fail.</param>
			public virtual void LinkFacebook(string accessToken, Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, bool forceLink=false)
			{
					// Uses the session of the current login. When forceLink is true, PlayFab may
					// move a Facebook account that is already linked elsewhere to this player.
					var request = new LinkFacebookAccountRequest {
							AccessToken = accessToken,
							ForceLink = forceLink
					};

					NotificationService.RequestStart("LinkFacebook");
					PlayfabRateLimitedClientAPI.LinkFacebook (
							request,
							(result) => {
									NotificationService.RequestEnd("LinkFacebook");
									FacebookLinked = true;
									OnSuccess ();
							},
							(error) => {
									NotificationService.RequestEnd("LinkFacebook");
									OnFail (new GameApiError (error.ErrorMessage, error.HttpCode)); 
							},
							
							(playfabError, retryCallback) => {

									var error = new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode);

									if (error.IsBadRequest)
									{
											// This is an expected error when the user has not linked Facebook credentials
											NotificationService.RequestEnd("LinkFacebook");
											OnFail (error);
											return false;
									}
									return OnRetry (error, retryCallback);    
							}
					);
			}

			/// <summary>
			/// Sends an empty request, so it acts on whichever player the current session ticket
			/// belongs to.
			/// </summary>
			public virtual void UnlinkFacebook(Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
			{
			
					var request = new UnlinkFacebookAccountRequest();

							NotificationService.RequestStart("UnlinkFacebook");
					PlayfabRateLimitedClientAPI.UnlinkFacebook (
							request,
							(result) => {
									NotificationService.RequestEnd("UnlinkFacebook");
									FacebookLinked = false;
									OnSuccess ();
							},
							(error) => {
									NotificationService.RequestEnd("UnlinkFacebook");
									OnFail (new GameApiError (error.ErrorMessage, error.HttpCode)); 
							},
							
							(playfabError, retryCallback) => {

									var error = new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode);

									if (error.IsBadRequest)
									{
											// This is an expected error when the user has not linked Facebook credentials
											NotificationService.RequestEnd("UnlinkFacebook");
											OnFail (error);
											return false;
									}
									return OnRetry (error, retryCallback);     
							}
					);
			}

			/// <summary>
			/// Requests account info and returns the title display name, or the stored PlayFab id
			/// when no name has been set.
			/// </summary>
			public virtual void GetUserName(Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
			{
					var combinedInfoRequestParams = new GetPlayerCombinedInfoRequest();
					combinedInfoRequestParams.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
					combinedInfoRequestParams.InfoRequestParameters.GetUserAccountInfo = true;

					NotificationService.RequestStart("GetDisplayName");
					PlayfabRateLimitedClientAPI.GetPlayerCombinedInfo (combinedInfoRequestParams, (result) => {
							NotificationService.RequestEnd("GetDisplayName");
							var displayName = result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;
							
							// For example, a player who never set a name gets an empty or null
							// DisplayName, so OnSuccess receives the PlayFab id, which is null if
							// no login has succeeded yet.
							if (displayName == null || displayName == string.Empty)
							{
									displayName = playfabId;
							}

							OnSuccess  (displayName);
					}, (error) => {
							NotificationService.RequestEnd("GetDisplayName - Error");

							OnFail (new GameApiError (error.ErrorMessage, error.HttpCode));
							},
							(playfabError, retryCallback) => {
								return OnRetry (new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode), retryCallback);
							}
					);
			}

			public virtual void SetUserName (string name, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry)
			{
					// Lengths 3 to 25 inclusive are sent to the server. A 2-letter name such as
					// "Al" fails locally with no request, while "Ali" is sent.
					if (name != null && name.Length >= 3 && name.Length <= 25)
					{
							var request = new UpdateUserTitleDisplayNameRequest();
							request.DisplayName = name;

							NotificationService.RequestStart("UpdateUserTitleDisplayName");
							PlayfabRateLimitedClientAPI.UpdateUserTitleDisplayName (request, (result) => {
									NotificationService.RequestEnd("UpdateUserTitleDisplayName");
									
									// Passes the name returned by the server, not the local
									// argument.
									OnSuccess(result.DisplayName);
							}, (error) => {
									NotificationService.RequestEnd("UpdateUserTitleDisplayName");
									OnFail (new GameApiError (error.ErrorMessage, error.HttpCode));
							},
							(playfabError, retryCallback) => {
									var error = new GameApiError (playfabError.ErrorMessage, playfabError.HttpCode);

									if (error.IsBadRequest)
									{
											// This is an expected error when user is too long
											NotificationService.RequestEnd("UpdateUserTitleDisplayName");
											OnFail (error);
											return false;
									}
									return OnRetry (error, retryCallback);    
							}
					);
					}
					else
					{
							// This failure happens before RequestStart, so no notification is
							// opened or closed.
							OnFail (new GameApiError("Name must be at least 4 characters!", 200));
					}
			}
	}
}
