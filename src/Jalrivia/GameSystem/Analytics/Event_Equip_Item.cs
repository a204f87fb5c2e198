/*
 * Payload for "equip_item" at Normal priority, linking an item to a character; action is a free
 * string the caller fills, and source and subsource default to empty like the other strings.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Equip_Item : BaseElbeToEvent
    {
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public string character_id = string.Empty;
        public string character_name = string.Empty;
        public string action = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Equip_Item() : base()
        {
            priority = (int)EventPriority.Normal;
        }


        public override string GetEventName()
        {
            return "equip_item";
        }
    }
}
