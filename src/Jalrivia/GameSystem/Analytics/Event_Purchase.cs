/*
 * Payload for "purchase" at Critical priority with item, amount, currency_type, transaction_id and
 * time_left, plus two float fields, revenue_raw and revenue, both -1 until the caller sets them
 * and serialized as -1.0 otherwise.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.Module_Analytics;
using UnityEngine;


namespace Jalrivia.GameSystem.Analytics
{
    public class Event_Purchase : BaseElbeToEvent
    {
        public string item_id        = string.Empty;
        public string item_name      = string.Empty;
        public int amount            = -1;
        public string currency_type  = string.Empty;
        public float revenue_raw     = -1f;
        public float revenue         = -1f;
        public string transaction_id = string.Empty;
        public int time_left         = -1;

        public Event_Purchase() : base()
        {
            priority = (int)EventPriority.Critical;
        }


        public override string GetEventName()
        {
            return "purchase";
        }
    }
}
