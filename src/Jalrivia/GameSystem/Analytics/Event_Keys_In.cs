/*
 * Payload for "keys_in" at Medium priority carrying keys_wallet with item, quantity, amount and
 * source fields; CreateEvent fills the base account fields, so callers set only these before
 * passing the event on.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Keys_In : BaseElbeToEvent
    {
        public int keys_wallet  = -1;
        public string item_id   = string.Empty;
        public string item_name = string.Empty;
        public int quantity     = -1;
        public int amount       = -1;
        public string source    = string.Empty;
        public string subsource = string.Empty;

        public Event_Keys_In() : base()
        {
            priority = (int)EventPriority.Medium;
        }


        public override string GetEventName()
        {
            return "keys_in";
        }
    }
}
