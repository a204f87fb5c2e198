/*
 * Payload for "initialization" at NearCritical priority with a category, a details string and an
 * integer duration, which is sent as -1 if the caller never sets it.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Initialization : BaseElbeToEvent
    {
        public string category      = string.Empty;
        public string details       = string.Empty;
        public int duration         = -1;


        public Event_Initialization() : base()
        {
            priority = (int)EventPriority.NearCritical;
        }


        public override string GetEventName()
        {
            return "initialization";
        }
    }
}
