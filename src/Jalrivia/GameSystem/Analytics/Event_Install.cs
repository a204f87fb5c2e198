/*
 * Payload for "install" at Critical priority holding attribution strings: network, tracker, and
 * names and ids for campaign, ad group and ad; all eight are strings that default to empty and
 * serialize beside the base account fields.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Install : BaseElbeToEvent
    {
        public string network       = string.Empty;
        public string tracker       = string.Empty;
        public string campaign_name = string.Empty;
        public string adgroup_name  = string.Empty;
        public string ad_name       = string.Empty;
        public string campaign_id   = string.Empty;
        public string adgroup_id    = string.Empty;
        public string ad_id         = string.Empty;


        public Event_Install() : base()
        {
            priority = (int)EventPriority.Critical;
        }


        public override string GetEventName()
        {
            return "install";
        }
    }
}
