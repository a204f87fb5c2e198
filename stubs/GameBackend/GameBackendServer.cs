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
    /// state: the players seen, their achievement records, statistics and uploaded fighter AIs,
    /// kept in the server's folder (the backend service's, PlayFabServer.DataPath) as
    /// gamebackend-state.json and read again whenever another program has written it; the
    /// sessions made at login live while it runs. Login takes the backend service's session ticket
    /// ("&lt;player id&gt;-..."); every other path needs the session key in x-tfsesskey (401 without).
    /// A bad request answers 400.
    /// </summary>
    public static partial class GameBackendServer
    {
        private class Player
        {
            public string Id;
            public Dictionary<string, JObject> Achievements = new Dictionary<string, JObject>();
            public Dictionary<string, string> FighterAI = new Dictionary<string, string>();
            /// <summary>Statistic name -> value, and a fighter item's wins, kept from fight results.</summary>
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, int> FighterWins = new Dictionary<string, int>();
        }

        private static HttpListener listener;
        // One lock with the backend service's stand-in, whose state this server's answers change too.
        private static readonly object gate = PlayFab.Internal.PlayFabServer.Gate;
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private static Dictionary<string, Player> state;
        private static string statePath;
        private static DateTime stateStamp;

        /// <summary>The players, as the server's folder holds them now.</summary>
        private static Dictionary<string, Player> players
        {
            get
            {
                string path = Path.Combine(PlayFab.Internal.PlayFabServer.DataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "ServerData"), "gamebackend-state.json");
                var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (path != statePath || stamp != stateStamp || state == null)
                {
                    statePath = path;
                    stateStamp = stamp;
                    state = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, Player>>(File.ReadAllText(path)) : new Dictionary<string, Player>();
                }
                return state;
            }
        }

        private static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(statePath));
            File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
            stateStamp = File.GetLastWriteTimeUtc(statePath);
        }

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/ (no-op while running). Where another program
        /// serves the port already, that server answers: this one stays stopped.
        /// </summary>
        public static void Start(int port)
        {
            lock (gate)
            {
                if (listener != null) return;
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try { listener.Start(); }
                catch (HttpListenerException)
                {
                    Console.WriteLine("[GameBackend] port " + port + " is taken: the server running there answers");
                    listener = null;
                    return;
                }
                var running = listener;
                new Thread(() => Serve(running)) { IsBackground = true, Name = "GameBackendServer" }.Start();
            }
        }

        /// <summary>Stops listening and forgets its sessions; the state stays in the server's folder.</summary>
        public static void Stop()
        {
            lock (gate)
            {
                if (listener == null) return;
                listener.Close();
                listener = null;
                sessions.Clear();
                state = null;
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
                return Leaderboard(me, path.Substring("/client/leaderboards/".Length), (string)data["statistic_name"], (int?)data["start_position"] ?? 0, (int?)data["max_results_count"] ?? 10);
            if (method == "POST" && path == "/client/player_ai/upload")
            {
                me.FighterAI[Key((string)data["fighter_id"], (string)data["ai_version"])] = (string)data["fighter_ai"];
                Save();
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
            if (!players.ContainsKey(id))
            {
                players[id] = new Player { Id = id };
                Save();
            }
            string key = Guid.NewGuid().ToString("N");
            sessions[key] = id;
            return new JObject { ["session_key"] = key };
        }
    }
}
