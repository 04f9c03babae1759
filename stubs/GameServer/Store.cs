// Stand-in of the game server's storage: accounts, sessions, progress and the state files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Account
    {
        public string username;
        public string password;
    }

    /// <summary>A player's progress, as /progress gives it (ip and port: the battle it is in).</summary>
    public class Progress
    {
        public string pseudo;
        public int xp;
        public string ip = "";
        public int port;
        public int moneygame;
        public int moneyshop;
        public int amountvictorydungeon;
        public int amountlossdungeon;
        public int amountvictorypvp;
        public int amountlosspvp;
        public int scorepvp;
    }

    public class Session
    {
        public string token;
        public string username;
        public string secret;
    }

    /// <summary>
    /// The server's data: read-only game data in the data folder, and what players give it (accounts,
    /// progress, friendships, players, appearances) in the state folder, seeded from the data folder.
    /// </summary>
    public class Store
    {
        private readonly string dataDir;
        private readonly string stateDir;
        private readonly List<Session> sessions = new List<Session>();
        public readonly List<Account> Accounts;
        public readonly Dictionary<string, Progress> ProgressByUser;

        public Store(string dataDir, string stateDir)
        {
            this.dataDir = dataDir;
            this.stateDir = stateDir;
            Directory.CreateDirectory(stateDir);
            Accounts = LoadState<List<Account>>("accounts.json");
            ProgressByUser = LoadState<Dictionary<string, Progress>>("progress.json");
        }

        public string DataPath(string relative) { return Path.Combine(dataDir, relative); }

        /// <summary>A state file: the saved one, else the data folder's seed, else empty.</summary>
        public T LoadState<T>(string name) where T : new()
        {
            string path = Path.Combine(stateDir, name);
            if (!File.Exists(path) && File.Exists(DataPath(name))) File.Copy(DataPath(name), path);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
        }

        public void SaveState(string name, object value)
        {
            lock (this) File.WriteAllText(Path.Combine(stateDir, name), JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        public void SaveProgress() { SaveState("progress.json", ProgressByUser); }

        public Session OpenSession(string username)
        {
            lock (this)
            {
                Session s = new Session { token = Guid.NewGuid().ToString("N"), username = username };
                sessions.Add(s);
                return s;
            }
        }

        public Session FindSession(string username, string token)
        {
            lock (this) return sessions.FirstOrDefault(s => s.username == username && s.token == token);
        }

        public string UserOfPseudo(string pseudo)
        {
            lock (this) return ProgressByUser.FirstOrDefault(p => p.Value.pseudo == pseudo).Key;
        }

        public Progress ProgressOfPseudo(string pseudo)
        {
            string user = UserOfPseudo(pseudo);
            return user == null ? null : ProgressByUser[user];
        }

        /// <summary>The AT line's check: the token, AES-encrypted with a session's secret, is that session's token.</summary>
        public bool CheckLogin(string pseudo, string encryptedToken)
        {
            string user = UserOfPseudo(pseudo);
            if (user == null) return false;
            List<Session> candidates;
            lock (this) candidates = sessions.Where(s => s.username == user && s.secret != null).ToList();
            foreach (Session s in candidates)
            {
                try
                {
                    using (Aes aes = Aes.Create())
                    {
                        aes.Key = Encoding.UTF8.GetBytes(s.secret);
                        string token = Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(encryptedToken), PaddingMode.PKCS7));
                        if (token == s.token) return true;
                    }
                }
                catch (Exception)
                {
                    // Not this session's secret.
                }
            }
            return false;
        }
    }
}
