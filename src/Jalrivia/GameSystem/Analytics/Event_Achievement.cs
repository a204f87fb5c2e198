/*
 * Payload sent under the name "achievement" at Normal priority; achievement_id and
 * achievement_name become JSON keys beside the base account fields and stay empty if the caller
 * never sets them.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Achievement : BaseElbeToEvent
    {
        public string achievement_id = string.Empty;
        public string achievement_name = string.Empty;

        public Event_Achievement() : base()
        {
            priority = (int)EventPriority.Normal;
        }


        public override string GetEventName()
        {
            return "achievement";
        }
    }
}
