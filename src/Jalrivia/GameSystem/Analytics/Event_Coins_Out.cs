/*
 * Payload for "coins_out" at NegCriticalA priority; compared with Event_Coins_In it adds target_id
 * and target_name, and every field left unset serializes with its -1 or empty default.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Coins_Out : BaseElbeToEvent
    {
        public int coins_wallet = -1;
        public string item_id = string.Empty;
        public string item_name = string.Empty;
        public int quantity = -1;
        public int amount = -1;
        /// <summary>
        /// These target fields have no counterpart in Event_Coins_In.
        /// </summary>
        public string target_id = string.Empty;
        public string target_name = string.Empty;
        public string source = string.Empty;
        public string subsource = string.Empty;

        public Event_Coins_Out() : base()
        {
            priority = (int)EventPriority.NegCriticalA;
        }


        public override string GetEventName()
        {
            return "coins_out";
        }
    }
}
