using System;

namespace Jalrivia.Shared.GameAPIService.RemoteCodeAPI
{
	/// <summary>
	/// Runs a server-side function; config names the function and its parameters.
	/// </summary>
	public interface IRemoteCode
	{
		void Execute(object config, Action<object> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnError = null);
	}

	/// <summary>
	/// Takes the side data (auxiliar) that comes with a server answer.
	/// </summary>
	public interface IAugmentedResponseDispatcher
	{
		void ProcessResponse(object resp);
	}
}
