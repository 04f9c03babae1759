// Stand-in of the game's matchmaking server: the queue of subscriptions and the lobbies it opens.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>
    /// Stand-in of the matchmaking server: it queues the subscriptions the client sends and, once
    /// enough players share one, opens a battle lobby and sends each of them "CS&lt;lobby id&gt;;&lt;lobby port&gt;"
    /// (MatchmakingMessageProcessor hands the second field on as the battle port).
    /// What the client sends (LoginEventManager.subscribeToDungeonAsync), read from its callers:
    /// the team-size buttons count players (PvpTeamSizeSelectorManager/DungeonTeamSizeSelectorManager
    /// "nbPlayer", "2v2"), while "team control" (onSubscribeToPvpTeamControl, SM2;2) puts one player
    /// in charge of a whole team, and solo (SM2;1) shares that code with a single hero. So:
    /// - "SM2;n": PvP where one player controls n heroes (solo is SM2;1, sent when the PvP screen
    ///   opens): two such players meet, one a team.
    /// - "SM1;n": PvP n against n (the 2v2/3v3/4v4 buttons): 2n players, n a team, a hero each.
    /// - "SM0;n;dungeon": a dungeon for n players (the play button sends n = 1), a hero each; it
    ///   needs no opponent, so it opens as soon as n players wait for that dungeon.
    /// "UM" leaves the queue, as does closing the connection. A player a running lobby still
    /// expects gets "CF" instead of a place in the queue. A subscription sent again (on
    /// reconnection) replaces the player's earlier one.
    /// </summary>
    public class MatchmakingServer : LineServer
    {
        private class Subscription
        {
            public Connection Connection;
            public string Line;
            public int Mode;
            public int Count;
            public int DungeonId;
        }

        private readonly List<Subscription> queue = new List<Subscription>();

        public MatchmakingServer(Server server, int port) : base(server, port) { }

        /// <summary>The subscription line a player waits with, or null.</summary>
        public string Queued(string pseudo)
        {
            lock (queue) return queue.FirstOrDefault(s => s.Connection.Pseudo == pseudo)?.Line;
        }

        protected override void OnLine(Connection c, string line)
        {
            if (line.StartsWith("UM"))
            {
                Leave(c);
            }
            else if (line.StartsWith("SM"))
            {
                if (server.Battles.LobbyOf(c.Pseudo) != null)
                {
                    Leave(c);
                    c.Send("CF");
                    return;
                }
                string[] f = line.Substring(2).Split(';');
                Subscription s = new Subscription { Connection = c, Line = line, Mode = int.Parse(f[0]), Count = int.Parse(f[1]) };
                if (s.Mode == 0) s.DungeonId = int.Parse(f[2]);
                Join(s);
            }
        }

        protected override void OnClose(Connection c) { Leave(c); }

        private void Leave(Connection c)
        {
            lock (queue) queue.RemoveAll(s => s.Connection == c);
        }

        private void Join(Subscription s)
        {
            List<Subscription> match;
            int needed = s.Mode == 0 ? s.Count : s.Mode == 1 ? 2 * s.Count : 2;
            lock (queue)
            {
                queue.RemoveAll(q => q.Connection.Pseudo == s.Connection.Pseudo);
                queue.Add(s);
                List<Subscription> same = queue.Where(q => q.Mode == s.Mode && q.Count == s.Count && q.DungeonId == s.DungeonId).ToList();
                if (same.Count < needed) return;
                match = same.Take(needed).ToList();
                queue.RemoveAll(match.Contains);
            }
            // Dungeon players are all team 1; in PvP the first half is team 1, the rest team 2.
            List<LobbyPlayer> players = match.Select((q, i) => new LobbyPlayer
            {
                Pseudo = q.Connection.Pseudo,
                Team = s.Mode == 0 || i < needed / 2 ? 1 : 2,
                HeroCount = s.Mode == 2 ? s.Count : 1,
            }).ToList();
            Lobby lobby = server.Battles.Create(players, s.Mode == 0 ? s.DungeonId : 0);
            foreach (Subscription q in match) q.Connection.Send("CS" + lobby.Id + ";" + lobby.Port);
        }
    }
}
