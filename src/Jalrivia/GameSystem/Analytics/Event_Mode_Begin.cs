/*
 * Payload for "mode_begin" at NegCriticalB priority identifying a mode run by mode_uuid together
 * with its numeric mode_type, mode_id and mode_name; Event_Mode_End also has a mode_uuid field.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Mode_Begin : BaseElbeToEvent
    {
        public string mode_uuid = string.Empty; 
        public int mode_type = -1;
        public string mode_id = string.Empty;
        public string mode_name = string.Empty;
        public Event_Mode_Begin() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "mode_begin";
        }
    }
}
