/*
 * Payload for "items_out" at Low priority, shaped exactly like Event_Items_In; quantity defaults
 * to -1 and the strings to empty when the caller leaves them unset.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Items_Out : BaseElbeToEvent
    {
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public string item_type = string.Empty;
        public int quantity = -1;
        public string source = string.Empty;


        public Event_Items_Out() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "items_out";
        }
    }
}
