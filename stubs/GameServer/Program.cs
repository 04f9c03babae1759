// Stand-in of the game's servers (HTTP API and asset files, chat, matchmaking and battle lobbies)
// as a console program. Its standard input is the operator console: "send PSEUDO LINE" sends LINE
// to that player on the connections that carry its battle (or chat when it has none), and "quit".
// In a battle it sends what only a real server decides, in the order the client reads the fields:
// bf<id>;<damage, negative heals>  bd<id>  bp<id>;<x>;<y>  bc<id>,<life>,<mana>,<pm>,<max life bonus>
// bE<id>;<1 if its turn starts>;<effect id>^<delay>^<duration>^<launcher id>^<target id>^<payload>,...
// bC<id>,<spell id>:<casts this turn>:<last cast turn>:<turn>:<target id>+<casts>=...^...;...
// TH<hitting id>;<holder id>;<effect id>  TI<summoner id>;<summoned id>;<effect id>
// Es<id>,<1 if mob>,<class id>,<team>,<x>,<y>,<parent id>
// be<winner team>;<1 if dungeon>;<seconds>;<xp>;<gold>;<gems>;<1 if saved>  CF  zz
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
