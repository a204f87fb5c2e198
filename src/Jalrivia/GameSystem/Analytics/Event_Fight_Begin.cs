/*
 * Payload for "fight_begin" at NegCriticalB priority, tying a fight_uuid to its mode_uuid and
 * deck_uuid along with step and reward strings.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Fight_Begin : BaseElbeToEvent
    {
        public string fight_uuid        = string.Empty;
        public string mode_uuid         = string.Empty;
        public string deck_uuid         = string.Empty;
        public string step_id           = string.Empty;
        public string step_name         = string.Empty;
        public string reward            = string.Empty;
        /// <summary>
        /// A float, so the -1 default serializes as -1.0 unless the caller sets it.
        /// </summary>
        public float starting_health    = -1f;

        public Event_Fight_Begin() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "fight_begin";
        }
    }
}
