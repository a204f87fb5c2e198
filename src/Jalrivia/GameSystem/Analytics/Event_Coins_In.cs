/*
 * Payload for "coins_in" at NegCriticalA priority, carrying coins_wallet plus item, quantity,
 * amount and source fields; unset ints serialize as -1 and unset strings as empty, beside the base
 * fields CreateEvent fills.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Coins_In : BaseElbeToEvent
    {
        public int coins_wallet   = -1;
        public string item_id     = string.Empty;
        public string item_name   = string.Empty;
        public int quantity       = -1;
        public int amount         = -1;
        public string source      = string.Empty;
        public string subsource   = string.Empty;


        public Event_Coins_In() : base()
        {
            priority = (int)EventPriority.NegCriticalA;
        }


        public override string GetEventName()
        {
            return "coins_in";
        }
    }
}
