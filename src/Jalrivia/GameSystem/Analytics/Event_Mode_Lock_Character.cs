/*
 * Payload for "mode_lock_character" at Low priority recording a character within a mode:
 * mode_uuid, mastery_uuid, character id and name, masteries_invested, and an is_friend flag that
 * is sent as false unless set.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Mode_Lock_Character : BaseElbeToEvent
    {
        public bool is_friend;
        public string mode_uuid             = string.Empty;
        public string mastery_uuid          = string.Empty;
        public string character_id          = string.Empty;
        public string character_name        = string.Empty;
        public int masteries_invested       = -1;

        public Event_Mode_Lock_Character() : base()
        {
            priority = (int)EventPriority.Low;
        }


        public override string GetEventName()
        {
            return "mode_lock_character";
        }
    }
}
