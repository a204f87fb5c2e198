/*
 * Payload for "chests_out" with the same fields and NegCriticalB priority as Event_Chests_In; only
 * the name from GetEventName differs, so both serialize to identically shaped JSON.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Chests_Out : BaseElbeToEvent
    {
        /// <summary>
        /// Integer fields start at -1 and strings at empty, values that serialize as they are when
        /// left unset.
        /// </summary>
        public int chests_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string source = string.Empty;
        public string subsource = string.Empty;
        public int slots_remaining = -1;


        public Event_Chests_Out() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "chests_out";
        }
    }
}
