/*
 * Turns event payloads into recorded analytics: CreateEvent fills the shared account fields,
 * serializes the event to JSON and hands name, JSON and priority to RecordEvent from
 * AnalyticsService.
 */
using Jalrivia.GameSystem.Analytics;
using Jalrivia.Shared.Module_Analytics;
using Jalrivia.Shared.Module_Reporting;
using Newtonsoft.Json;
using UnityEngine;


namespace Jalrivia.Shared.Client
{
    /// <summary>
    /// Client logic
    /// </summary>
    public class ClientSideAnalytics : AnalyticsService
    {
        /// <summary>
        /// Resolved through ServiceLocator on every access.
        /// </summary>
        public static ClientSideAnalytics Instance { get { return Jalrivia.Shared.Base.ServiceLocator.Get<ClientSideAnalytics>(); } }


        public void CreateEvent<T>(T thisEvent) where T : BaseElbeToEvent
        {
            // Must run before serialization so the base fields reach the JSON; it also overwrites
            // any base values the caller set.
            thisEvent.PopulateBaseEventData();

            string eventName    = thisEvent.GetEventName();
            EventPriority p     = (EventPriority)thisEvent.priority;
            string jsonData     = JsonConvert.SerializeObject(thisEvent);

            RecordEvent(eventName, jsonData, p);
        }


        void OnApplicationQuit()
        {
            ClydeEventBuilder.SessionEndEventCLYDE();
        }
    }
}
