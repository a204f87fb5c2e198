/*
 * Payload for "essence_out" at NegCriticalB priority; it has the fields of Event_Essence_In plus
 * target_id and target_name, and GetEventName supplies the name RecordEvent receives, while
 * priority itself stays out of the JSON.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Essence_Out : BaseElbeToEvent
    {
        public int essence_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string target_id = string.Empty;
        public string target_name = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Essence_Out() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "essence_out";
        }
    }
}
