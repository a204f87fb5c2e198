/*
 * Payload for "essence_in" at NegCriticalB priority; essence_wallet, item, quantity, amount and
 * source fields serialize next to the base account fields, which CreateEvent fills, so anything
 * the caller skips is sent as -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Essence_In : BaseElbeToEvent
    {
        public int essence_wallet   = -1;
        public string item_id       = string.Empty;
        public string item_name     = string.Empty;
        public int quantity         = -1;
        public int amount           = -1;
        public string source        = string.Empty;
        public string subsource     = string.Empty;


        public Event_Essence_In() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "essence_in";
        }
    }
}
