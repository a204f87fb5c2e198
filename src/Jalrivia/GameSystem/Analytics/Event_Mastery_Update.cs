/*
 * Payload for "mastery_update" at Low priority naming a character, its masteries_invested count, a
 * mastery_uuid and new_mastery_list, a single string the caller must build itself; unset fields go
 * out as -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Mastery_Update : BaseElbeToEvent
    {
        public string character_id = string.Empty;
        public string character_name = string.Empty;
        public int masteries_invested = -1;
        public string mastery_uuid = string.Empty;
        public string new_mastery_list = string.Empty;


        public Event_Mastery_Update() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "mastery_update";
        }
    }
}
