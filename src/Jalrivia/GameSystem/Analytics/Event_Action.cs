/*
 * Payload sent as "action" with High priority; the caller fills action_name, action_desc, source
 * and subsource, and ClientSideAnalytics.CreateEvent adds the base account fields before
 * serializing, so the caller need not call PopulateBaseEventData.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Action : BaseElbeToEvent
    {
        public string action_name = string.Empty;
        public string action_desc = string.Empty;
        public string source      = string.Empty;
        public string subsource   = string.Empty;

        public Event_Action() : base()
        {
            priority = (int)EventPriority.High;
        }


        public override string GetEventName()
        {
            return "action";
        }
    }
}
