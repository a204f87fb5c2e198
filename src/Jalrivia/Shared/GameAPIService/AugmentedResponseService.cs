/*
 * Parses any non-null remote response as auxiliary response data and broadcasts it on the
 * AugmentedResponseMessage channel. Parse or broadcast exceptions are only logged, so callers
 * never see them.
 */
using System;

using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.JsonExtensions;

using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;

using Jalrivia.Shared.Base;

using Newtonsoft.Json;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem;

namespace Jalrivia.Shared.GameAPIService
{
    public class AugmentedResponseService : IAugmentedResponseDispatcher
    {
        public static string AugmentedResponseMessage = "AugmentedResponseMessage";

        public void ProcessResponse(object resp)
        {
            try
            {
                // Check for augmented response
                if(resp != null)
                {
                    var augResp = JsonConvert.DeserializeObject<AuxiliarResponseData>(resp.ToString());
                    Messenger.Broadcast<AuxiliarResponseData>(AugmentedResponseMessage, augResp);
                }
            }
            catch(Exception ex)
            {
                D.Log(ex);
            }
        }
    }
}
