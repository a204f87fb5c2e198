// Stand-in for the analytics server the game sends its events to: served by the game backend's stand-in under /analytics/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameBackend
{
    /// <summary>
    /// GET /analytics/login opens a session: a _session_id cookie and the config
    /// {authenticity_token, time (Unix seconds), batch_frequency (seconds)}. POST /analytics/events
    /// takes a JSON array of events with that session's cookie and its token in X-CSRF-TOKEN and
    /// keeps them in arrival order; an unknown session or token answers 422, a body that is no such
    /// array 400.
    /// </summary>
    public static class AnalyticsKeeper
    {
        public static int BatchFrequency = 1;
        private static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private static readonly List<JObject> events = new List<JObject>();

        /// <summary>The events received so far, oldest first.</summary>
        public static List<JObject> Events
        {
            get { lock (events) return new List<JObject>(events); }
        }

        /// <summary>Answers a request under /analytics/; false for any other path.</summary>
        public static bool Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith("/analytics/")) return false;
            int code = 200;
            string answer = "{}";
            lock (events)
            {
                if (context.Request.HttpMethod == "GET" && path == "/analytics/login")
                {
                    string session = Guid.NewGuid().ToString("N"), token = Guid.NewGuid().ToString("N");
                    tokens[session] = token;
                    context.Response.Headers.Add("Set-Cookie", "_session_id=" + session + "; path=/");
                    answer = new JObject { ["authenticity_token"] = token, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["batch_frequency"] = BatchFrequency }.ToString();
                }
                else if (context.Request.HttpMethod == "POST" && path == "/analytics/events")
                {
                    Cookie cookie = context.Request.Cookies["_session_id"];
                    string token;
                    if (cookie == null || !tokens.TryGetValue(cookie.Value, out token) || token != context.Request.Headers["X-CSRF-TOKEN"])
                        code = 422;
                    else
                    {
                        JArray batch = null;
                        try { batch = JArray.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()); }
                        catch (Exception e) when (e is Newtonsoft.Json.JsonException || e is IOException) { code = 400; answer = "{\"error\":\"not a JSON array of events\"}"; }
                        if (batch != null)
                            foreach (JObject e in batch)
                            {
                                events.Add(e);
                                Console.WriteLine("[Analytics] " + e["event_name"] + " " + e["parameters"]);
                            }
                    }
                }
                else code = 404;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return true;
        }
    }
}
