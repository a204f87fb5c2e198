/*
 * Wraps cloud script calls whose replies are JSON with "response" and "auxiliar" parts. The
 * auxiliar part goes to the dispatcher first, then the caller receives only the response part. A
 * null reply is passed on unchanged.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

namespace Jalrivia.Shared.GameAPIService.RemoteCodeAPI
{
	[System.Serializable]
	public class AugmentedResponse 
	{
	  [JsonProperty("response")]
		public object Response { get; private set;}
	   
		[JsonProperty("auxiliar")]
		public object Auxiliar { get; private set;}
	}
	
	public class PlayfabCloudScriptCallback : PlayfabCloudScript
	{
		private IAugmentedResponseDispatcher dispatcher;
		
		public PlayfabCloudScriptCallback (IAugmentedResponseDispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}
		
		public override void Execute( object config, Action<object> onSuccess, Action<GameApiError> onError, Func<GameApiError, Action, bool> OnRetry )
		{
			Action<object> onSuccessCallback = (resp) =>
			{
				if ( resp != null )
				{
					// extract the augmented resp
					var aug = JsonConvert.DeserializeObject<AugmentedResponse>(resp.ToString());
					
					// A null dispatcher skips the auxiliar part, but the response still reaches
					// onSuccess.
					if ( dispatcher != null )
					{
						dispatcher.ProcessResponse(aug.Auxiliar);
					}
						
					onSuccess( aug.Response );
				}
				else
				{
					onSuccess (resp);
				}
			};
			
			base.Execute (config, onSuccessCallback, onError, OnRetry);
		}
	}
}
