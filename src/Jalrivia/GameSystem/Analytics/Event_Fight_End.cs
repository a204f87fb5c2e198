/*
 * Payload for "fight_end" at NegCriticalB priority, recording the outcome of one fight:
 * identifiers linking it to mode, deck, mastery and dojo, the character used, and result and
 * damage figures.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Fight_End : BaseElbeToEvent
    {
        /// <summary>
        /// The two bools default to false, so unlike the other fields an unset flag cannot be told
        /// apart from a real false in the JSON.
        /// </summary>
        public bool rage_used;
        public bool is_friend;
        public string mode_uuid                 = string.Empty;
        public string fight_uuid                = string.Empty;
        public string deck_uuid                 = string.Empty;
        public string mastery_uuid              = string.Empty;
        public string dojo_uuid                 = string.Empty;
        public string character_id              = string.Empty;
        public string character_name            = string.Empty;
        public int masteries_invested           = -1;
        public int difficulty_level             = -1;
        /// <summary>
        /// ending_health is a float while opponent_ending_health is an int.
        /// </summary>
        public float ending_health              = -1f;
        public string result                    = string.Empty;
        public int cards_used                   = -1;
        public int dmg_dealt                    = -1;
        public int dmg_taken                    = -1;
        public int opponent_ending_health       = -1;
        public int duration                     = -1;


        public Event_Fight_End() : base()
        {
            priority = (int)EventPriority.NegCriticalB;
        }


        public override string GetEventName()
        {
            return "fight_end";
        }
    }
}
