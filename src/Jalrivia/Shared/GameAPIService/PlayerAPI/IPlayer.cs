/*
 * Contract for authenticating the player by custom id or Facebook token, linking Facebook, and
 * reading or setting the display name. Each call reports through three callbacks: OnSuccess,
 * OnFail with a GameApiError, and OnRetry, which receives the error and an Action and returns a
 * bool.
 */
using System;

namespace Jalrivia.Shared.GameAPIService.PlayerAPI
{
	/// <summary>
	/// The signed-in player: authentication, Facebook link and display name.
	/// </summary>
	public interface IPlayer
	{
		string UserId { get; }
		string SessionTicket { get; }
		bool FacebookLinked { get; }
		void AuthenticateCustomId(string customId, Action<bool> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void AuthenticateWithFacebook(string accessToken, Action<bool> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void LinkFacebook(string accessToken, Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry, bool forceLink = false);
		void GetUserName(Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void SetUserName(string name, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
	}
}
