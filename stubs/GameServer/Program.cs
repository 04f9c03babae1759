// Stand-in of the game's servers (HTTP API and asset files, chat, matchmaking and battle lobbies)
// as a console program. Its standard input is the operator console: "send PSEUDO LINE" sends LINE
// to that player on the connections that carry its battle (or chat when it has none), and "quit".
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options = ServerOptions.Parse(args);
            using (Server server = new Server(options))
            {
                server.Start();
                Console.WriteLine("http " + server.HttpPort + " chat " + server.ChatPort + " matchmaking " + server.MatchmakingPort + " battle " + server.BattlePort);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "quit") break;
                    if (line.StartsWith("send "))
                    {
                        string[] parts = line.Substring(5).Split(new[] { ' ' }, 2);
                        Console.WriteLine(parts.Length == 2 && server.Send(parts[0], parts[1]) ? "sent" : "not connected");
                    }
                    else if (line.Length > 0) Console.WriteLine("unknown command");
                }
            }
            return 0;
        }
    }
}
