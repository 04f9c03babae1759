using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>A player a lobby expects: its pseudo, its team and how many heroes it controls.</summary>
    public class LobbyPlayer
    {
        public string Pseudo;
        public int Team;
        public int HeroCount = 1;
    }

    /// <summary>
    /// A battle lobby on its own port: it knows its players and plays the battle for them (draft,
    /// map, placement, turns). dungeonId is 0 for PvP.
    /// </summary>
    public class Lobby : LineServer
    {
        private static int nextId;
        public readonly int Id = System.Threading.Interlocked.Increment(ref nextId);
        public readonly List<LobbyPlayer> Players;
        public readonly int DungeonId;

        public Lobby(Server server, int port, List<LobbyPlayer> players, int dungeonId) : base(server, port)
        {
            Players = players;
            DungeonId = dungeonId;
        }

        public bool Expects(string pseudo) { return Players.Any(p => p.Pseudo == pseudo); }

        protected override void OnLogin(Connection c)
        {
            if (!Expects(c.Pseudo))
            {
                c.Send("CF");
                c.Close();
            }
        }

        protected override void OnLine(Connection c, string line) { }
    }

    /// <summary>The battle lobbies, on the battle port and up.</summary>
    public class BattleServer : IDisposable
    {
        private readonly Server server;
        private readonly List<Lobby> lobbies = new List<Lobby>();

        public BattleServer(Server server) { this.server = server; }

        public Lobby Create(List<LobbyPlayer> players, int dungeonId)
        {
            lock (lobbies)
            {
                int port = server.Options.BattlePort == 0 ? 0 : server.Options.BattlePort + lobbies.Count;
                Lobby lobby = new Lobby(server, port, players, dungeonId);
                lobbies.Add(lobby);
                return lobby;
            }
        }

        /// <summary>The running lobby that expects this player, if any.</summary>
        public Lobby LobbyOf(string pseudo)
        {
            lock (lobbies) return lobbies.LastOrDefault(l => l.Expects(pseudo));
        }

        public void Dispose()
        {
            lock (lobbies) foreach (Lobby l in lobbies) l.Dispose();
        }
    }
}
