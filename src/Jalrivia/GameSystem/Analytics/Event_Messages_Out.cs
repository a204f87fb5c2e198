/*
 * Payload for "messages_out" at Normal priority with the same fields as Event_Messages_In;
 * CreateEvent fills the base account fields and serializes every public field here, leaving unset
 * ones at -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Messages_Out : BaseElbeToEvent
    {
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Messages_Out() : base()
        {
            priority = (int)EventPriority.Normal;
        }


        public override string GetEventName()
        {
            return "messages_out";
        }
    }
}
