/*
 * Payload for "shards_out" at NegCriticalB priority with the fields of Event_Shards_In plus
 * target_id and target_name; hit_cap defaults to false, integers to -1 and strings to empty, each
 * serialized when unset.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Shards_Out : BaseElbeToEvent
    {
        public bool hit_cap;
        public int shards_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string target_id = string.Empty;
        public string target_name = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Shards_Out() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "shards_out";
        }
    }
}
