/*
 * Payload for "shards_in" at NegCriticalB priority with shards_wallet, item, quantity, amount and
 * source fields, plus a hit_cap flag that serializes as false unless the caller sets it.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Shards_In : BaseElbeToEvent
    {
        public bool hit_cap;
        public int shards_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Shards_In() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "shards_in";
        }
    }
}
