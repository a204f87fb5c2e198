/*
 * Payload for "session_begin" at NearCritical priority holding a snapshot of six wallets (coins,
 * gems, chests, essence, shards, keys), source, subsource and user_agent; each wallet is -1 unless
 * the caller fills it.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Session_Begin : BaseElbeToEvent
    {
        public int coins_wallet   = -1;
        public int gems_wallet    = -1;
        public int chests_wallet  = -1;
        public int essence_wallet = -1;
        public int shards_wallet  = -1;
        public int keys_wallet    = -1;
        public string source      = string.Empty;
        public string subsource   = string.Empty;
        public string user_agent  = string.Empty;


        public Event_Session_Begin() : base()
        {
            priority = (int)EventPriority.NearCritical;
        }


        public override string GetEventName()
        {
            return "session_begin";
        }
    }
}
