/*
 * Payload for "session_end" at NearCritical priority with the same six wallet counts and source
 * fields as Event_Session_Begin, but an integer duration in place of user_agent; unset values
 * serialize as -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Session_End : BaseElbeToEvent
    {
        public int coins_wallet   = -1;
        public int gems_wallet    = -1;
        public int chests_wallet  = -1;
        public int essence_wallet = -1;
        public int shards_wallet  = -1;
        public int keys_wallet    = -1;
        public string source      = string.Empty;
        public string subsource   = string.Empty;
        public int duration       = -1;


        public Event_Session_End() : base()
        {
            priority = (int)EventPriority.NearCritical;
        }


        public override string GetEventName()
        {
            return "session_end";
        }
    }
}
