// Stand-in for the game's own backend (the custom backend BeService calls): a small HTTP server on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameBackend
{
    /// <summary>
    /// Answers the client paths with the envelope {"response": ..., "auxiliar": null}, from its
    /// own state kept while it runs: the sessions made at login, the players seen, their
    /// achievements and uploaded fighter AIs. Login takes the backend service's session ticket
    /// ("&lt;player id&gt;-..."); every other path needs the session key in x-tfsesskey (401 without).
    /// A bad request answers 400.
    /// </summary>
    public static class GameBackendServer
    {
        private class Player
        {
            public string Id;
            public Dictionary<string, JObject> Achievements = new Dictionary<string, JObject>();
            public Dictionary<string, string> FighterAI = new Dictionary<string, string>();
        }

        private static HttpListener listener;
        private static readonly object gate = new object();
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();

        /// <summary>Starts listening on http://127.0.0.1:port/ (no-op while running).</summary>
        public static void Start(int port)
        {
            lock (gate)
            {
                if (listener != null) return;
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var running = listener;
                new Thread(() => Serve(running)) { IsBackground = true, Name = "GameBackendServer" }.Start();
            }
        }

        /// <summary>Stops listening and forgets its state.</summary>
        public static void Stop()
        {
            lock (gate)
            {
                if (listener == null) return;
                listener.Close();
                listener = null;
                sessions.Clear();
                players.Clear();
            }
        }

        private static void Serve(HttpListener running)
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = running.GetContext(); }
                catch (Exception) { return; }
                // A request still in hand when the listener closes is answered to nobody.
                try { Answer(context); }
                catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException) { if (!running.IsListening) return; }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            if (AnalyticsKeeper.Serve(context)) return;
            int code = 200;
            JToken response;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JObject data = body.Length > 0 ? JObject.Parse(body) : new JObject();
                lock (gate) response = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Headers["x-tfsesskey"], data);
            }
            catch (HttpError e) { code = e.Code; response = e.Message; }
            catch (Exception e) { code = 400; response = e.Message; }
            byte[] bytes = Encoding.UTF8.GetBytes(code == 200 ? new JObject { ["response"] = response, ["auxiliar"] = null }.ToString(Formatting.None) : (string)response);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private class HttpError : Exception
        {
            public int Code;
            public HttpError(int code, string message) : base(message) { Code = code; }
        }

        private static JToken Handle(string method, string path, string sessionKey, JObject data)
        {
            if (method == "POST" && path == "/client/session/login") return Login((string)data["session_ticket"]);
            string playerId;
            if (sessionKey == null || !sessions.TryGetValue(sessionKey, out playerId)) throw new HttpError(401, "No session");
            Player me = players[playerId];
            if (method == "GET" && path == "/client/achievements/list")
                return new JObject { ["achievements"] = new JArray(me.Achievements.Values) };
            if (method == "POST" && path == "/client/achievements/claim") return Claim(me, (string)data["metadata_id"]);
            if (method == "POST" && path.StartsWith("/client/leaderboards/"))
                return Leaderboard(me, path.Substring("/client/leaderboards/".Length), (int?)data["start_position"] ?? 0, (int?)data["max_results_count"] ?? 10);
            if (method == "POST" && path == "/client/player_ai/upload")
            {
                me.FighterAI[Key((string)data["fighter_id"], (string)data["ai_version"])] = (string)data["fighter_ai"];
                return new JObject();
            }
            if (method == "POST" && path == "/client/player_ai/download")
            {
                Player opponent;
                string ai = null;
                if (players.TryGetValue((string)data["opponent_playfab_id"] ?? "", out opponent))
                    opponent.FighterAI.TryGetValue(Key((string)data["fighter_id"], (string)data["ai_version"]), out ai);
                return new JObject { ["fighter_ai"] = ai };
            }
            throw new HttpError(404, "No such path: " + method + " " + path);
        }

        private static string Key(string fighterId, string aiVersion) { return fighterId + "/" + aiVersion; }

        private static JToken Login(string ticket)
        {
            int dash = ticket == null ? -1 : ticket.IndexOf('-');
            if (dash <= 0) throw new HttpError(400, "Invalid session ticket");
            string id = ticket.Substring(0, dash);
            if (!players.ContainsKey(id)) players[id] = new Player { Id = id };
            string key = Guid.NewGuid().ToString("N");
            sessions[key] = id;
            return new JObject { ["session_key"] = key };
        }

        /// <summary>Only a completed, unclaimed achievement (status 1) can be claimed; it grants nothing here.</summary>
        private static JToken Claim(Player me, string metadataId)
        {
            JObject achievement;
            if (metadataId == null || !me.Achievements.TryGetValue(metadataId, out achievement) || (int)achievement["status"] != 1)
                throw new HttpError(400, "Achievement not claimable: " + metadataId);
            achievement["status"] = 2;
            return new JObject { ["post_purchase_result"] = new JArray() };
        }

        /// <summary>
        /// The players seen, ranked (no statistics are posted here, so all stand at 0): "global"
        /// from start_position, "around" centred on the caller, "friend" only the caller.
        /// </summary>
        private static JToken Leaderboard(Player me, string scope, int start, int count)
        {
            var ranked = players.Values.ToList();
            if (scope == "friend") ranked = new List<Player> { me };
            else if (scope == "around") start = Math.Max(0, ranked.IndexOf(me) - count / 2);
            else if (scope != "global") throw new HttpError(404, "No leaderboard scope " + scope);
            var entries = ranked.Select((p, i) => new JObject { ["PlayFabId"] = p.Id, ["StatValue"] = 0, ["Position"] = i, ["DisplayName"] = p.Id, ["BestFighter"] = null });
            return new JObject { ["Leaderboard"] = new JArray(entries.Skip(start).Take(count)), ["NextReset"] = DateTime.UtcNow.Date.AddDays(1) };
        }
    }
}
