/*
 * Payload for "social" at Medium priority with friends_count, an action_name, a target_user_id,
 * source fields and a hit_cap flag; unset values go out as -1, empty or false.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Social : BaseElbeToEvent
    {
        public bool hit_cap;
        public int friends_count = -1;
        public string action_name = string.Empty;
        public string target_user_id = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Social() : base()
        {
            priority = (int)EventPriority.Medium;
        }


        public override string GetEventName()
        {
            return "social";
        }
    }
}
