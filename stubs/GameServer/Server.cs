// Stand-in of the game's servers as one whole: their ports and folders, and the parts it starts.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace GameServer
{
    /// <summary>Ports (0 picks a free one), the data folder it reads and the state folder it writes.</summary>
    public class ServerOptions
    {
        public int HttpPort = 8082;
        public int ChatPort = 8087;
        public int MatchmakingPort = 9087;
        public int BattlePort = 10087;
        public string DataDir = Path.Combine(AppContext.BaseDirectory, "data");
        public string StateDir = Path.Combine(Path.GetTempPath(), "gameserver-state");

        public static ServerOptions Parse(string[] args)
        {
            ServerOptions o = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--http": o.HttpPort = int.Parse(v); break;
                    case "--chat": o.ChatPort = int.Parse(v); break;
                    case "--matchmaking": o.MatchmakingPort = int.Parse(v); break;
                    case "--battle": o.BattlePort = int.Parse(v); break;
                    case "--data": o.DataDir = v; break;
                    case "--state": o.StateDir = v; break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return o;
        }
    }

    public class Server : IDisposable
    {
        public readonly ServerOptions Options;
        public readonly Store Store;
        public readonly Friendships Friends;
        private HttpApi http;
        private ChatServer chat;
        private MatchmakingServer matchmaking;
        private BattleServer battles;

        public BattleServer Battles { get { return battles; } }

        public HttpApi Http { get { return http; } }

        public ChatServer Chat { get { return chat; } }

        public MatchmakingServer Matchmaking { get { return matchmaking; } }

        public Server(ServerOptions options)
        {
            Options = options;
            Store = new Store(options.DataDir, options.StateDir);
            Friends = new Friendships(Store);
        }

        public int HttpPort { get { return http.Port; } }

        public int ChatPort { get { return chat.Port; } }

        public int MatchmakingPort { get { return matchmaking.Port; } }

        public int BattlePort { get { return Options.BattlePort; } }

        public void Start()
        {
            http = new HttpApi(this, Options.HttpPort);
            chat = new ChatServer(this, Options.ChatPort);
            matchmaking = new MatchmakingServer(this, Options.MatchmakingPort);
            battles = new BattleServer(this);
        }

        /// <summary>
        /// The operator console: sends a line to a player on its battle's connection, or on the
        /// chat's when it is in no battle; true when it was connected.
        /// </summary>
        public bool Send(string pseudo, string line)
        {
            Lobby lobby = battles.LobbyOf(pseudo, true);
            return lobby != null && lobby.Tell(pseudo, line) || chat.SendTo(pseudo, line);
        }

        public static int FreePort(int wanted)
        {
            if (wanted != 0) return wanted;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            http?.Dispose();
            chat?.Dispose();
            matchmaking?.Dispose();
            battles?.Dispose();
        }
    }
}
