/*
 * Reads upcoming events from a Google Calendar through the Calendar v3 REST API, using a bearer
 * access token, and returns them as a JSON string. GetAllEvents asks MakeRequest for the
 * calendar's event list. MakeRequest builds the URL with fixed query options and the authorization
 * header, and ProcessRequest sends it and waits for it to finish, so both callbacks run before
 * GetAllEvents returns. The response is deserialized into the Imported* classes, filtered and
 * reshaped into Event objects by ConvertedImportedEvents, then serialized again for OnSuccess.
 */
namespace Jalrivia.Shared.GoogleCalendarAPI
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using Newtonsoft.Json;

    using UnityEngine;
    using UnityEngine.Networking;

    public class CalendarAPI : ICalendarAPI
    {
        public const string API_PREFIX = "https://www.googleapis.com/calendar/v3/";

        private enum Method
        {
            POST,
            GET
        }

        /// <summary>
        /// Must be set before any request, because MakeRequest throws when it is null.
        /// </summary>
        private string accessToken;

        private string calendarId;

        public CalendarAPI(string accessToken, string calendarId)
        {
            this.accessToken = accessToken;
            this.calendarId = calendarId;
        }

        public void GetAllEvents(Action<string> OnSuccess, Action<string> OnFail)
        {
            // The calendar id is URL-escaped because it becomes a path segment of the request.
            this.MakeRequest(
                string.Format("calendars/{0}/events", WWW.EscapeURL(calendarId)),
                Method.GET,
                (string result) =>
                {
                    try
                    {
                        ImportedCalendar calendar = JsonConvert.DeserializeObject<ImportedCalendar>(result);
                        // A missing or empty "items" list counts as a failure, and the raw
                        // response is passed along with the message.
                        if (calendar.events != null && calendar.events.Count > 0)
                        {
                            // Events that fail the filter are dropped silently, so OnSuccess can
                            // still receive an empty JSON array when every event was filtered out.
                            OnSuccess(JsonConvert.SerializeObject(ConvertedImportedEvents(calendar.events)));
                        }
                        else
                        {
                            OnFail("Calendar has no events! " + result);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception from parsing or conversion, including a bad date string in
                        // the Event constructor, is logged with the raw response and reported as
                        // one generic failure message.
                        D.Log(string.Format("Exception is: {0} ", e.Message));
                        D.Log(string.Format("Calendar result: {0} ", result));
                        OnFail("Failed deserializing calendar response");
                    }
                },
                OnFail
            );
        }

        private List<Event> ConvertedImportedEvents(List<ImportedEvent> importedEvents)
        {
            List<Event> convertedEvents = new List<Event>();
            foreach (ImportedEvent importedEvent in importedEvents)
            {
                // Events without a description are skipped, because the description becomes the
                // Event's metadataId.
                if (importedEvent.name != null)
                {
                    // Timed events carry dateTime and all-day events carry only date, so dateTime
                    // is preferred and date is the fallback. An event with neither on its start or
                    // its end is dropped.
                    string start = importedEvent.start.dateTime == null ? importedEvent.start.date : importedEvent.start.dateTime;
                    string end = importedEvent.end.dateTime == null ? importedEvent.end.date : importedEvent.end.dateTime;
                    if (start != null && end != null)
                    {
                        convertedEvents.Add(new Event(importedEvent.name, start, end));
                    }
                }
            }

            return convertedEvents;
        }

        private void MakeRequest(string path, Method method, Action<string> OnSuccess, Action<string> OnFail)
        {
            if (accessToken == null)
            {
                throw new Exception("Cannot make request before OAuth2");
            }

            Dictionary<string, string> queryDict = new Dictionary<string, string>();
            // singleEvents=true makes the API expand recurring events into separate occurrences,
            // which the API requires for orderBy=startTime. maxResults caps one response at 100
            // events.
            queryDict["singleEvents"] = "true";
            queryDict["maxResults"] = "100";
            queryDict["orderBy"] = "startTime";
            // Current UTC time in round-trip format. Only events at or after that
            // instant come back.
            queryDict["timeMin"] = DateTime.UtcNow.ToString("o");

            List<string> queryList = new List<string>();
            foreach (KeyValuePair<string, string> kvp in queryDict)
            {
                // Each key and value is URL-escaped separately before the pairs are joined with
                // '&'.
                queryList.Add(string.Format("{0}={1}", WWW.EscapeURL(kvp.Key), WWW.EscapeURL(kvp.Value)));
            }

            string url = API_PREFIX + path;
            url = string.Format("{0}?{1}", url, string.Join("&", queryList.ToArray()));
            D.Log("Request " + url);

            UnityWebRequest request = new UnityWebRequest(url);

            // The enum member name is the HTTP verb, so Method.GET becomes "GET".
            request.method = method.ToString();
            if (accessToken != null)
            {
                request.SetRequestHeader(
                    "Authorization",
                    string.Format("Bearer {0}", accessToken)
                );
                D.Log("Request Token set");
            }
            // A buffer handler is needed so that ProcessRequest can read the body as text.
            request.downloadHandler = new DownloadHandlerBuffer();
            this.ProcessRequest(request, OnSuccess, OnFail);
        }

        private void ProcessRequest(UnityWebRequest request, Action<string> OnSuccess, Action<string> OnFail)
        {
            // The loop spins until the request finishes, blocking the calling thread, so the
            // callbacks run synchronously inside this call.
            request.Send();
            do
            {
                // EMPTY.
            }
            while (!request.isDone);

            // Only failures flagged by isError go to OnFail, with the error text; otherwise the
            // body text goes to OnSuccess.
            if (request.isError)
            {
                OnFail(request.error);
            }
            else
            {
                OnSuccess(request.downloadHandler.text);
            }
        }

        /// <summary>
        /// metadataId holds the event description. Start and end are stored as strings of the
        /// UTC time.
        /// </summary>
        public class Event
        {
            public Event(string metadataId, string start, string end)
            {
                this.metadataId = metadataId;
                // The stored strings come from DateTimeOffset.ToString, so their format follows
                // the current culture. An input of 10:00 with offset +02:00 is stored as 08:00
                // with offset +00:00.
                this.start = ParseDateUTC(start).ToString();
                this.end = ParseDateUTC(end).ToString();
            }

            public string metadataId { get; private set; }
            public string start { get; private set; }
            public string end { get; private set; }

            /// <summary>
            /// Parse uses the current culture and converts strings that carry an offset to UTC.
            /// Strings without an offset are taken as UTC. The implicit
            /// conversion to DateTimeOffset attaches a zero offset.
            /// </summary>
            private DateTimeOffset ParseDateUTC(string dateTime)
            {
                // A date-only string, as used for all-day events, has no time or offset and is
                // read as midnight UTC.
                DateTime parsed = DateTime.Parse(dateTime, null, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                return parsed;
            }
        }

        public class ImportedCalendar
        {
            public ImportedCalendar()
            {
                // EMPTY.
            }

            /// <summary>
            /// Google returns the event list under "items".
            /// </summary>
            [JsonProperty("items")]
            public List<ImportedEvent> events { get; set; }
        }

        public class ImportedEvent
        {
            public ImportedEvent()
            {
                // EMPTY.
            }

            /// <summary>
            /// The event description is mapped to name, and only events that have one are kept.
            /// </summary>
            [JsonProperty("description")]
            public string name { get; set; }

            [JsonProperty("start")]
            public ImportedEventDate start { get; set; }

            [JsonProperty("end")]
            public ImportedEventDate end { get; set; }
        }

        /// <summary>
        /// Start or end of an event: Google fills dateTime for timed events and date for all-day
        /// events, and ConvertedImportedEvents uses whichever is set.
        /// </summary>
        public class ImportedEventDate
        {
            public ImportedEventDate()
            {
                // EMPTY.
            }

            [JsonProperty("dateTime")]
            public string dateTime { get; set; }

            [JsonProperty("date")]
            public string date { get; set; }
        }
    }
}
