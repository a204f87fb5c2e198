/*
 * Payload for "items_in" at Low priority with an item's id, name and type, a quantity and a
 * source; unlike the currency events it has no wallet, amount or subsource field.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Items_In : BaseElbeToEvent
    {
        public string item_id       = string.Empty;
        public string item_name     = string.Empty;
        public string item_type     = string.Empty;
        public int quantity         = -1;
        public string source        = string.Empty;


        public Event_Items_In() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "items_in";
        }
    }
}
