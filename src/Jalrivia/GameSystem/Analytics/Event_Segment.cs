/*
 * Payload for "segment" at Low priority with segment_id, segment_name and an action_name string;
 * all three default to empty and are serialized beside the base fields.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Segment : BaseElbeToEvent
    {
        public string segment_id      = string.Empty;
        public string segment_name    = string.Empty;
        public string action_name     = string.Empty;


        public Event_Segment() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "segment";
        }
    }
}
