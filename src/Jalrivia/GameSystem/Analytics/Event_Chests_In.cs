/*
 * Payload for the "chests_in" event at NegCriticalB priority; its wallet, item, quantity and
 * source fields go out as JSON keys after CreateEvent fills the base account fields.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Chests_In : BaseElbeToEvent
    {
        public int chests_wallet = -1;
        public string item_id    = string.Empty;
        public string item_name  = string.Empty;
        public int quantity      = -1;
        public int amount        = -1;
        public string source     = string.Empty;
        public string subsource  = string.Empty;
        /// <summary>
        /// Like the other counters here, -1 stays in the JSON unless the caller assigns a value.
        /// </summary>
        public int slots_remaining = -1;


        public Event_Chests_In() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "chests_in";
        }
    }
}
