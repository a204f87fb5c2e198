/*
 * Payload for "notification" at Normal priority with notification_id, notification_name and a free
 * status string, all empty by default and serialized beside the base account fields.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Notification : BaseElbeToEvent
    {
        public string notification_id   = string.Empty;
        public string notification_name = string.Empty;
        public string status            = string.Empty;

        public Event_Notification() : base()
        {
            priority = (int)EventPriority.Normal;
        }


        public override string GetEventName()
        {
            return "notification";
        }
    }
}
