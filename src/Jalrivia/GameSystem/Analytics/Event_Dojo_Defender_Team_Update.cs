/*
 * Payload for "dojo_defender_team_update" at Low priority, naming a dojo by dojo_uuid and one
 * character with its masteries_invested count; unset fields serialize as their -1 or empty
 * defaults.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Dojo_Defender_Team_Update : BaseElbeToEvent
    {
        public string dojo_uuid         = string.Empty;
        public string character_id      = string.Empty;
        public string character_name    = string.Empty;
        public int masteries_invested   = -1;


        public Event_Dojo_Defender_Team_Update() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "dojo_defender_team_update";
        }
    }
}
