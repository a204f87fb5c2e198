/*
 * Payload for "gems_out" at NearCritical priority, field for field identical to Event_Gems_In, so
 * only GetEventName tells the two apart once CreateEvent has serialized and recorded them.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Gems_Out : BaseElbeToEvent
    {
        /// <summary>
        /// The wallet and counters start at -1 and stay so in the JSON if unset.
        /// </summary>
        public int gems_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string target_id = string.Empty;
        public string target_name = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Gems_Out() : base()
        {
            priority = (int)EventPriority.NearCritical;
        }


        public override string GetEventName()
        {
            return "gems_out";
        }
    }
}
