/*
 * Runs a named PlayFab cloud script function through the rate-limited client and maps each outcome
 * onto the shared success, failure and retry delegates. Callers pass an ExecuteParams holding the
 * function name and an optional parameter object; any other config fails at once without sending a
 * request.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

namespace Jalrivia.Shared.GameAPIService.RemoteCodeAPI
{
	public class PlayfabCloudScript : IRemoteCode
	{
		public class ExecuteParams
		{
			public ExecuteParams( string name, object p = null ){ Name = name; Params = p; }
			public string Name { get; set; }
			public object Params { get; set; }
		}

		protected int cloudScriptVersion;

		public PlayfabCloudScript (  )
		{
			cloudScriptVersion = 0;
		}
		
		public void SetCloudScriptVersion( int version )
		{
			cloudScriptVersion = version;
		}

		public virtual void Execute( object config, Action<object> OnSuccess, Action<GameApiError> OnFail, Func<GameApiError, Action, bool> OnRetry )
		{
			if ( config is ExecuteParams )
			{
				ExecuteParams rc = (config as ExecuteParams);

				ExecuteCloudScriptRequest req = 
					new ExecuteCloudScriptRequest()
						{ 
					  		FunctionName = rc.Name,
					  		FunctionParameter = rc.Params,
					  		GeneratePlayStreamEvent = true,
						};

				// For example, 12 pins revision 12; the default 0, or any negative value, uses the
				// live revision.
				if ( cloudScriptVersion > 0 )
				{
                    req.RevisionSelection = CloudScriptRevisionOption.Specific;
                    req.SpecificRevision = cloudScriptVersion;
				}
                else
                {
                    req.RevisionSelection = CloudScriptRevisionOption.Live;
                }

				// Paired with a RequestEnd in each reply path, tagged with the function name; the
				// error path appends " - Error".
				NotificationService.RequestStart(rc.Name);

				PlayfabRateLimitedClientAPI.ExecuteCloudScript( req, 
			    (result)=>{                 
					NotificationService.RequestEnd(rc.Name);
					// A request can succeed at the transport level while the script itself failed;
					// that case is reported as a failure with the script's stack trace and code
					// 200.
					if ( result.Error == null )
					{
						OnSuccess(result.FunctionResult);
					}
					else
					{
						OnFail (new GameApiError(result.Error.StackTrace, 200));
					}
				}, (error)=>{
					NotificationService.RequestEnd(rc.Name + " - Error");
					OnFail (new GameApiError(error.ErrorMessage, error.HttpCode));
				}, (error, callback)=>{
					// Without a retry handler, the retry decision is always false.
					if (OnRetry != null) return OnRetry(new GameApiError(error.ErrorMessage, error.HttpCode), callback);
					else return false;					
				});
			}
			else
			{
				OnFail (new GameApiError("Invalid config type, expected ExecuteParams", 200));
			}
		}
	}
}
