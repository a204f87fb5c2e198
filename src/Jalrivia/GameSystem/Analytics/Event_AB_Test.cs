/*
 * Analytics payload sent as "ab_test" at Low priority; its four fields serialize as JSON keys next
 * to the base account fields, and any left unset go out as -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_AB_Test : BaseElbeToEvent
    {
        public string test_id       = string.Empty;
        public string test_name     = string.Empty;
        public int group_id         = -1;
        public string group_name    = string.Empty;

        public Event_AB_Test() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "ab_test";
        }
    }
}
