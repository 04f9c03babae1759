// Stand-in of the game's HTTP API and asset files: accounts, game data, progress, friends,
// appearances and players, and the bundles with their manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// The HTTP side: the API the client calls, and the asset files under /windows/ with their
    /// manifest. JSON bodies are gzipped when the request asks for it with Pelmelix-Encoding.
    /// </summary>
    public class HttpApi : IDisposable
    {
        private readonly Server server;
        private readonly HttpListener listener = new HttpListener();
        public readonly int Port;

        /// <summary>Every request served, as "METHOD /path", for the operator (and tests) to read.</summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>The appearance catalogue and the created players, kept in the state folder.</summary>
        public readonly List<JObject> Appearances, Players;

        public HttpApi(Server server, int port)
        {
            this.server = server;
            Appearances = Store.LoadState<List<JObject>>("appearances.json");
            Players = Store.LoadState<List<JObject>>("players.json");
            Port = Server.FreePort(port);
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "http" }.Start();
        }

        private Store Store { get { return server.Store; } }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private class Reply
        {
            public int Status = 200;
            public byte[] Body;
            public bool Json = true;
        }

        private static Reply Ok(object json) { return new Reply { Body = Encoding.UTF8.GetBytes(json is string s ? s : JsonConvert.SerializeObject(json)) }; }

        private static Reply Error(int status, string message)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { error = new { success = false, result = message } })) };
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            lock (Requests) Requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath);
            Reply reply;
            try
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                reply = Route(request.HttpMethod, request.Url.AbsolutePath, request.QueryString, body) ?? Error(404, "Introuvable");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                reply = Error(400, "Requête invalide");
            }
            byte[] bytes = reply.Body ?? new byte[0];
            if (reply.Json && "gzip".Equals(request.Headers["Pelmelix-Encoding"]))
            {
                MemoryStream zipped = new MemoryStream();
                using (GZipStream gzip = new GZipStream(zipped, CompressionMode.Compress, true)) gzip.Write(bytes, 0, bytes.Length);
                bytes = zipped.ToArray();
                context.Response.AddHeader("Pelmelix-Encoding", "gzip");
            }
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.Json ? "application/json; charset=utf-8" : "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private Reply Route(string method, string path, System.Collections.Specialized.NameValueCollection query, string body)
        {
            string[] parts = path.Trim('/').Split('/');
            switch (method + " " + parts[0])
            {
                case "GET windows":
                    return parts.Length == 2 && parts[1] == "manifest.json" ? Ok(Manifest()) : Bundle(parts.Length == 2 ? parts[1] : "");
                case "GET versions":
                case "GET languages":
                case "GET spells":
                case "GET heroes":
                case "GET mobs":
                case "GET dungeons":
                    return DataFile(parts[0] + ".json");
                case "GET maps":
                    return parts.Length == 2 && int.TryParse(parts[1], out int map) ? DataFile("maps/" + map + ".json") : null;
                case "POST authenticate":
                    return Authenticate(JObject.Parse(body));
                case "GET progress":
                    return GetProgress(query["username"], query["token"], query["secret"]);
                case "POST progress":
                    return PostProgress(JObject.Parse(body));
                case "GET assets":
                    if (parts.Length != 2 || parts[1] != "appearances") return null;
                    lock (Appearances) return Ok(JsonConvert.SerializeObject(Appearances));
                case "POST assets":
                    return parts.Length == 2 && parts[1] == "appearances" ? PostAppearance(JObject.Parse(body)) : null;
                case "POST players":
                    return PostPlayer(JObject.Parse(body));
                case "GET friends":
                    return GetFriends(query["username"], query["token"]);
                case "POST friends":
                case "PUT friends":
                case "DELETE friends":
                    return ChangeFriendship(string.Join(" ", parts.Prepend(method)), query["username"], query["token"], query["pseudofriend"]);
            }
            return null;
        }

        private Reply DataFile(string name)
        {
            string path = Store.DataPath(name);
            return File.Exists(path) ? Ok(File.ReadAllText(path)) : null;
        }

        /// <summary>Every file of the bundles folder, its hash the MD5 of its content.</summary>
        private object Manifest()
        {
            var bundles = Directory.GetFiles(Store.DataPath("bundles")).OrderBy(f => f).Select(f => new
            {
                name = Path.GetFileName(f),
                hashBundle = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(f))).ToLowerInvariant(),
                size = new FileInfo(f).Length,
            });
            return new { bundles = bundles.ToList() };
        }

        private Reply Bundle(string name)
        {
            string path = Store.DataPath(Path.Combine("bundles", Path.GetFileName(name)));
            return File.Exists(path) ? new Reply { Body = File.ReadAllBytes(path), Json = false } : null;
        }

        private Reply Authenticate(JObject auth)
        {
            string username = (string)auth["username"], password = (string)auth["password"];
            Account account = Store.Accounts.FirstOrDefault(a => a.username == username);
            if (account == null || account.password != password) return Error(401, "Identifiant ou mot de passe incorrect");
            return Ok(new { token = Store.OpenSession(username).token, success = true });
        }

        private Reply GetProgress(string username, string token, string secret)
        {
            Session session = Store.FindSession(username, token);
            if (session == null) return Error(401, "Session invalide");
            session.secret = secret;
            Progress progress;
            lock (Store) Store.ProgressByUser.TryGetValue(username, out progress);
            if (progress == null) return Error(404, "Aucun pseudo pour ce compte");
            // A player in a running lobby is given its address, to join it again.
            Lobby lobby = server.Battles.LobbyOf(progress.pseudo);
            if (lobby == null) return Ok(progress);
            JObject running = JObject.FromObject(progress);
            running["ip"] = IPAddress.Loopback.ToString();
            running["port"] = lobby.Port;
            return Ok(running.ToString(Formatting.None));
        }

        private Reply PostProgress(JObject post)
        {
            string username = (string)post["username"], pseudo = ((string)post["pseudo"] ?? "").Trim();
            Session session = Store.FindSession(username, (string)post["token"]);
            if (session == null) return Error(401, "Session invalide");
            session.secret = (string)post["secret"];
            if (pseudo.Length < 3 || pseudo.Contains(' ') || pseudo.Contains(';') || pseudo.Contains(',')) return Error(400, "Pseudo invalide");
            lock (Store)
            {
                if (Store.ProgressByUser.ContainsKey(username)) return Error(409, "Ce compte a déjà un pseudo");
                if (Store.UserOfPseudo(pseudo) != null) return Error(409, "Ce pseudo est déjà pris");
                Progress progress = new Progress { pseudo = pseudo };
                Store.ProgressByUser[username] = progress;
                Store.SaveProgress();
                return Ok(progress);
            }
        }

        /// <summary>
        /// A catalogue entry (part type, male and female asset names) under the next id. An asset name
        /// already in the catalogue is refused: the client indexes the catalogue by name.
        /// </summary>
        private Reply PostAppearance(JObject post)
        {
            string male = (string)post["assetmale"] ?? "", female = (string)post["assetfemale"] ?? "";
            lock (Appearances)
            {
                HashSet<string> names = new HashSet<string>(Appearances.SelectMany(a => new[] { (string)a["assetmale"], (string)a["assetfemale"] })
                    .Where(n => !string.IsNullOrEmpty(n)), StringComparer.OrdinalIgnoreCase);
                if (names.Contains(male) || names.Contains(female)) return Error(409, "Apparence déjà enregistrée");
                JObject appearance = new JObject { ["id"] = Appearances.Count + 1, ["type"] = (int)post["type"], ["assetmale"] = male, ["assetfemale"] = female };
                Appearances.Add(appearance);
                Store.SaveState("appearances.json", Appearances);
                return Ok(appearance);
            }
        }

        /// <summary>A created player (hero, nation, sex, appearance ids and colours), kept under the next id.</summary>
        private Reply PostPlayer(JObject player)
        {
            lock (Players)
            {
                player["id"] = Players.Count + 1;
                Players.Add(player);
                Store.SaveState("players.json", Players);
                return Ok(player);
            }
        }

        private string PseudoOf(string username, string token)
        {
            if (Store.FindSession(username, token) == null) return null;
            lock (Store) return Store.ProgressByUser.TryGetValue(username, out Progress p) ? p.pseudo : null;
        }

        /// <summary>The asking player's friendships, each with the status seen from its side.</summary>
        private Reply GetFriends(string username, string token)
        {
            string me = PseudoOf(username, token);
            if (me == null) return Error(401, "Session invalide");
            var friends = server.Friends.Of(me).Select(f =>
            {
                Progress p = Store.ProgressOfPseudo(f.Other(me)) ?? new Progress();
                string status = f.accepted ? "accepted" : f.destination == me ? "requested" : "waitingforacceptation";
                return new { f.id, friendPseudo = f.Other(me), friendXp = p.xp, friendshipStatus = status, scorePVP = p.scorepvp };
            });
            return Ok(new { friends = friends.ToList() });
        }

        /// <summary>Ask (POST), accept (PUT), refuse or cancel (PUT refuse), delete (DELETE); both players get FU.</summary>
        private Reply ChangeFriendship(string action, string username, string token, string other)
        {
            string me = PseudoOf(username, token);
            if (me == null) return Error(401, "Session invalide");
            if (other == null || other == me || Store.UserOfPseudo(other) == null) return Error(404, "Joueur introuvable");
            Friendships friends = server.Friends;
            lock (friends)
            {
                Friendship f = friends.Between(me, other);
                switch (action)
                {
                    case "POST friends":
                        if (f != null) return Error(409, "Déjà dans vos contacts");
                        friends.Ask(me, other);
                        break;
                    case "PUT friends":
                        if (f == null || f.accepted || f.destination != me) return Error(404, "Aucune invitation de ce joueur");
                        f.accepted = true;
                        friends.Save();
                        break;
                    case "PUT friends refuse":
                        if (f == null || f.accepted) return Error(404, "Aucune invitation en cours");
                        friends.Remove(f);
                        break;
                    case "DELETE friends":
                        if (f == null || !f.accepted) return Error(404, "Ce joueur n'est pas dans vos amis");
                        friends.Remove(f);
                        break;
                    default:
                        return null;
                }
            }
            server.Chat.FriendshipChanged(me, other);
            return Ok(new { success = true });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
