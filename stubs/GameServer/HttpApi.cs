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

        public HttpApi(Server server, int port)
        {
            this.server = server;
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
                case "POST authenticate":
                    return Authenticate(JObject.Parse(body));
                case "GET progress":
                    return GetProgress(query["username"], query["token"], query["secret"]);
                case "POST progress":
                    return PostProgress(JObject.Parse(body));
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
            return progress == null ? Error(404, "Aucun pseudo pour ce compte") : Ok(progress);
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

        public void Dispose()
        {
            listener.Close();
        }
    }
}
