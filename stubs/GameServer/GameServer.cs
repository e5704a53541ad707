// Stand-in for the game's own server (not here; the game names no address): an HTTP server on 127.0.0.1 and a free
// port that keeps players and their best level scores (in a JSON file of its own when given one, so a later server
// on that file knows them; in memory only without) and answers ServerConnector's form POSTs to
// register, update, result and users with {"error_code":0,"response":{...}} (an unknown player gets error_code 1);
// it also takes the statistics POST (stats) that the start points at it. Every request is recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SimpleJSON;

namespace Servers
{
    public class GameServer : IDisposable
    {
        class Player
        {
            public long id;
            public string nick = "";
            public string network = "";
            public string socId = "";
            public Dictionary<int, int> scores = new Dictionary<int, int>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<long, Player> players = new Dictionary<long, Player>();
        readonly string dataFile;
        static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Each answered request: "path field=value ... -> answer".</summary>
        public readonly List<string> Requests = new List<string>();
        /// <summary>Where each answered request is also written (the start writes it to the console).</summary>
        public TextWriter Log;
        /// <summary>Only a test's own call sets this: every request then fails (HTTP 503) and is not recorded.</summary>
        public bool Unavailable;

        public string Url { get; private set; }

        /// <summary>A server keeping its players in dataFile (read back if it exists); with none, in memory only.</summary>
        public GameServer(string dataFile = null)
        {
            this.dataFile = dataFile;
            if (dataFile != null && File.Exists(dataFile))
                foreach (Player player in JsonSerializer.Deserialize<List<Player>>(File.ReadAllText(dataFile), Fields))
                    players[player.id] = player;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>A player of the server's own with a best score on a level (a test's rival).</summary>
        public long AddPlayer(string nick, int level, int score)
        {
            lock (players)
            {
                Player player = Register(nick);
                player.scores[level] = score;
                Keep();
                return player.id;
            }
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                if (Unavailable)
                {
                    context.Response.StatusCode = 503;
                    context.Response.Close();
                    continue;
                }
                Dictionary<string, string> form = new Dictionary<string, string>();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split(new[] { '=' }, 2);
                    form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
                string path = context.Request.Url.AbsolutePath.Trim('/');
                string answer;
                lock (players)
                {
                    answer = Answer(path, form);
                    if (path == "register" || path == "update" || path == "result")
                        Keep();
                    string line = path + string.Concat(form.Select(f => " " + f.Key + "=" + f.Value)) + " -> " + answer;
                    Requests.Add(line);
                    if (Log != null)
                        Log.WriteLine("server: " + line);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        string Answer(string path, Dictionary<string, string> form)
        {
            if (path == "register")
                return Ok("{\"player_id\":\"" + Register(Field(form, "nick")).id + "\"}");
            if (path == "stats")
                return Ok("{}");

            long id;
            Player player;
            if (!long.TryParse(Field(form, "player_id"), out id) || !players.TryGetValue(id, out player))
                return "{\"error_code\":1,\"response\":{}}";
            switch (path)
            {
                case "update":
                    player.nick = Field(form, "nick");
                    player.network = Field(form, "network");
                    player.socId = Field(form, "soc_id");
                    return Ok("{}");
                case "result":
                    int level, score, best;
                    int.TryParse(Field(form, "level"), out level);
                    int.TryParse(Field(form, "score"), out score);
                    if (!player.scores.TryGetValue(level, out best) || score > best)
                        player.scores[level] = score;
                    return Ok("{}");
                case "users":
                    int.TryParse(Field(form, "level"), out level);
                    IEnumerable<string> rows = players.Values.Where(p => p.scores.ContainsKey(level))
                        .OrderByDescending(p => p.scores[level])
                        .Select(p => "{\"player_id\":" + p.id + ",\"nick\":" + JSONNode.Quote(p.nick) + ",\"score\":" + p.scores[level]
                                     + ",\"soc\":[" + (p.network == "" ? "" : "{\"network\":" + JSONNode.Quote(p.network) + ",\"soc_id\":" + JSONNode.Quote(p.socId) + "}") + "]}");
                    return Ok("{\"players\":[" + string.Join(",", rows) + "]}");
            }
            return "{\"error_code\":1,\"response\":{}}";
        }

        Player Register(string nick)
        {
            Player player = new Player { id = players.Count + 1, nick = nick };
            players[player.id] = player;
            return player;
        }

        // Writes the players to the server's file, if it has one.
        void Keep()
        {
            if (dataFile != null)
                File.WriteAllText(dataFile, JsonSerializer.Serialize(players.Values.ToList(), Fields));
        }

        static string Field(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : "";
        }

        static string Ok(string response)
        {
            return "{\"error_code\":0,\"response\":" + response + "}";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
