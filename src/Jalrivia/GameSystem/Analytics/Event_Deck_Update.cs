/*
 * Payload for "deck_update" at Low priority describing one deck for one character: deck_uuid,
 * card_ids as a single string, and a quantity and value pair for each of five card kinds.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Deck_Update : BaseElbeToEvent
    {
        public string character_id      = string.Empty;
        public string character_name    = string.Empty;
        public string deck_uuid         = string.Empty;
        /// <summary>
        /// A plain string, so any list of card ids has to be joined by the caller before it is set.
        /// </summary>
        public string card_ids          = string.Empty;
        /// <summary>
        /// Each kind has a _quantity and a _value field; all ten start at -1.
        /// </summary>
        public int strike_quantity      = -1;
        public int strike_value         = -1;
        public int launcher_quantity    = -1;
        public int launcher_value       = -1;
        public int guardbreak_quantity  = -1;
        public int guardbreak_value     = -1;
        public int throw_quantity       = -1;
        public int throw_value          = -1;
        public int stun_quantity        = -1;
        public int stun_value           = -1;

        public Event_Deck_Update() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "deck_update";
        }
    }
}
