/*
 * Payload for "unlock_card" at NegCriticalB priority with card_id, card_name and source strings,
 * all empty by default and serialized next to the base account fields.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Unlock_Card : BaseElbeToEvent
    {
        public string card_id   = string.Empty;
        public string card_name = string.Empty;
        public string source    = string.Empty;

        public Event_Unlock_Card() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "unlock_card";
        }
    }
}
