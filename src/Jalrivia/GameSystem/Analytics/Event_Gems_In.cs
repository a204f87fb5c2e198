/*
 * Payload for "gems_in" at NearCritical priority; unlike the other _In currency events it also
 * carries target_id and target_name, giving it the same fields as Event_Gems_Out, and unset fields
 * are sent as -1 or empty.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Gems_In : BaseElbeToEvent
    {
        public int gems_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        public string target_id = string.Empty;
        public string target_name = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Gems_In() : base()
        {
            priority = (int)EventPriority.NearCritical;
        }


        public override string GetEventName()
        {
            return "gems_in";
        }
    }
}
