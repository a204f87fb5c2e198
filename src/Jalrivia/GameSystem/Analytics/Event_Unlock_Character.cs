/*
 * Payload for "unlock_character" at NegCriticalB priority with character_id, character_name and
 * source, each an empty string unless set, serialized beside the base account fields that
 * CreateEvent fills.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Unlock_Character : BaseElbeToEvent
    {
        public string character_id = string.Empty;
        public string character_name = string.Empty;
        public string source = string.Empty;

        public Event_Unlock_Character() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "unlock_character";
        }
    }
}
