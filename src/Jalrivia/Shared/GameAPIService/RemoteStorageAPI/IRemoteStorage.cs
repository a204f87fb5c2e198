using System;

namespace Jalrivia.Shared.GameAPIService.RemoteStorageAPI
{
	/// <summary>
	/// Key/value data kept for the player on the backend.
	/// </summary>
	public interface IRemoteStorage
	{
		void SetUserData(string key, string value, Action OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
		void GetUserData(string key, Action<string> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry);
	}
}
