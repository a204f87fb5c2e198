/*
 * Payload for "mode_end" at NegCriticalB priority with mode_uuid, a float event_days_left that
 * defaults to -1, and an abandoned flag that is sent as false when the caller leaves it unset.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Mode_End : BaseElbeToEvent
    {
        public bool abandoned;
        public string mode_uuid         = string.Empty;
        public float event_days_left    = -1f;

        public Event_Mode_End() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "mode_end";
        }
    }
}
