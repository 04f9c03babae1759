using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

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
    /// A battle lobby on its own port: it knows its players and plays the battle for them. The
    /// draft: BC, PS and HS on connection, PC/PD to the others, HC and HL answered to the lobby.
    /// Once all have locked, the map (BM, of the dungeon's first room, else the first PvP map),
    /// one entity per picked hero on its team's start cells and the dungeon's mobs (team 2) in
    /// ES, then BP, BT, BN; EP and PR answered to the lobby. Once all are ready, BF and the first
    /// turn (bo, bt). A player who connects again gets the current phase again. dungeonId is 0
    /// for PvP.
    /// </summary>
    public class Lobby : LineServer
    {
        private enum Phase { Draft, Placement, Battle }

        private class Entity
        {
            public int Id, Class, Team, X, Y;
            public bool Mob;
            public string Pseudo;
        }

        private static int nextId;
        public readonly int Id = System.Threading.Interlocked.Increment(ref nextId);
        public readonly List<LobbyPlayer> Players;
        public readonly int DungeonId;
        public bool Stopped { get; private set; }
        private readonly object gate = new object();
        private Phase phase = Phase.Draft;
        private readonly Dictionary<string, int[]> picks = new Dictionary<string, int[]>();
        private readonly HashSet<string> locked = new HashSet<string>();
        private readonly HashSet<string> ready = new HashSet<string>();
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<int[]> startCells = new List<int[]>();
        private List<int> timeline;
        private int mapId;
        private DateTime placementStart;

        public Lobby(Server server, int port, List<LobbyPlayer> players, int dungeonId) : base(server, port)
        {
            Players = players;
            DungeonId = dungeonId;
            foreach (LobbyPlayer p in players) picks[p.Pseudo] = Enumerable.Repeat(-1, p.HeroCount).ToArray();
        }

        public bool Expects(string pseudo) { return Players.Any(p => p.Pseudo == pseudo); }

        /// <summary>Stops the lobby: its port closes and its players are let go.</summary>
        public void Stop()
        {
            Stopped = true;
            Dispose();
        }

        protected override void OnLogin(Connection c)
        {
            if (!Expects(c.Pseudo))
            {
                // The client drops the connection itself once it has read this.
                c.Send("CF");
                return;
            }
            lock (gate)
            {
                Broadcast("PC" + c.Pseudo, c);
                // Past the draft, the players' list too (the battle shows it).
                if (phase != Phase.Draft) c.Send(StatusLine());
                foreach (string line in Sync(c.Pseudo)) c.Send(line);
            }
        }

        protected override void OnClose(Connection c)
        {
            if (Expects(c.Pseudo) && Find(c.Pseudo) == null) lock (gate) Broadcast("PD" + c.Pseudo, null);
        }

        private JToken Data(string name) { return JToken.Parse(File.ReadAllText(server.Store.DataPath(name))); }

        private LobbyPlayer Player(string pseudo) { return Players.First(p => p.Pseudo == pseudo); }

        private void Broadcast(string line, Connection except)
        {
            List<Connection> all;
            lock (this) all = connections.Where(c => c != except && Expects(c.Pseudo)).ToList();
            foreach (Connection c in all) c.Send(line);
        }

        /// <summary>The lines that bring a player to the current phase.</summary>
        private IEnumerable<string> Sync(string pseudo)
        {
            if (phase == Phase.Draft)
            {
                int team = Player(pseudo).Team;
                // Another team's picks stay hidden until the battle.
                return new[]
                {
                    "BC",
                    StatusLine(),
                    "HS" + string.Join(";", Players.Select(p => p.Pseudo + "," + (locked.Contains(p.Pseudo) ? 1 : 0) + ","
                        + string.Join("^", picks[p.Pseudo].Select(h => p.Team == team ? h : -1)))),
                };
            }
            List<string> lines = new List<string> { "BM" + mapId, EntitiesLine() };
            if (phase == Phase.Placement)
            {
                int left = Math.Max(0, 45 - (int)(DateTime.UtcNow - placementStart).TotalSeconds);
                lines.AddRange(new[] { "BP", "BT" + left + ";30", "BN1", "RS" + string.Join(";", Players.Select(p => p.Pseudo + "," + (ready.Contains(p.Pseudo) ? 1 : 0))) });
            }
            else lines.AddRange(new[] { "BF", "BN1", "bo" + string.Join(";", timeline), "bt" + timeline[0] + ";30" });
            return lines;
        }

        private string StatusLine()
        {
            return "PS" + string.Join(";", Players.Select(p => p.Pseudo + "," + (Find(p.Pseudo) != null ? 1 : 0) + "," + p.Team));
        }

        private string EntitiesLine()
        {
            return "ES" + string.Join(";", entities.Select(e => e.Id + "," + (e.Mob ? 1 : 0) + "," + e.Class + "," + e.Team + "," + e.X + "," + e.Y + ",-1" + (e.Mob ? "" : "," + e.Pseudo)));
        }

        protected override void OnLine(Connection c, string line)
        {
            if (!Expects(c.Pseudo)) return;
            string[] f = line.Length > 2 ? line.Substring(2).Split(';') : new string[0];
            lock (gate)
            {
                if (phase == Phase.Draft && line.StartsWith("HC")) Pick(c.Pseudo, int.Parse(f[0]), int.Parse(f[1]));
                else if (phase == Phase.Draft && line == "HL") Lock(c.Pseudo);
                else if (phase == Phase.Placement && line.StartsWith("EP")) Place(c.Pseudo, int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2]));
                else if (phase == Phase.Placement && line.StartsWith("PR")) Ready(c.Pseudo, f[0] == "1");
            }
        }

        private void Pick(string pseudo, int slot, int hero)
        {
            int[] mine = picks[pseudo];
            if (locked.Contains(pseudo) || slot < 0 || slot >= mine.Length || !Data("heroes.json").Any(h => (int)h["id"] == hero)) return;
            mine[slot] = hero;
            Broadcast("HC" + pseudo + ";" + slot + ";" + hero, null);
        }

        /// <summary>A choice locks once every slot has its hero.</summary>
        private void Lock(string pseudo)
        {
            if (locked.Contains(pseudo) || picks[pseudo].Any(h => h < 0)) return;
            locked.Add(pseudo);
            Broadcast("HL" + pseudo, null);
            if (locked.Count == Players.Count) StartPlacement();
        }

        private void StartPlacement()
        {
            JToken room = Data("dungeonrooms.json").Where(r => (int)r["iddungeon"] == DungeonId).OrderBy(r => (int)r["numroom"]).FirstOrDefault();
            JToken map = room != null ? Data("maps/" + room["idmap"] + ".json")
                : Directory.GetFiles(server.Store.DataPath("maps")).Select(f => JToken.Parse(File.ReadAllText(f))).Where(m => (int?)m["canbepvp"] == 0).OrderBy(m => (int)m["id"]).First();
            mapId = (int)map["id"];
            foreach (JToken cell in map["modelGridObjects"])
            {
                int team = (int?)cell["teamfight"] ?? 0;
                if (team == 1 || team == 2) startCells.Add(new[] { (int)cell["x"], (int)cell["z"], team });
            }
            foreach (LobbyPlayer p in Players)
            {
                foreach (int hero in picks[p.Pseudo]) Add(new Entity { Class = hero, Team = p.Team, Pseudo = p.Pseudo });
            }
            if (room != null)
            {
                foreach (JToken mob in room["modeldungeonroommobs"])
                {
                    for (int i = 0; i < (int)mob["amount"]; i++) Add(new Entity { Class = (int)mob["idmob"], Team = 2, Mob = true });
                }
            }
            phase = Phase.Placement;
            placementStart = DateTime.UtcNow;
            foreach (string line in Sync(Players[0].Pseudo)) Broadcast(line, null);
        }

        /// <summary>A new entity on the first free start cell of its team.</summary>
        private void Add(Entity e)
        {
            e.Id = entities.Count + 1;
            int[] cell = startCells.FirstOrDefault(s => s[2] == e.Team && Free(s[0], s[1]));
            if (cell != null)
            {
                e.X = cell[0];
                e.Y = cell[1];
            }
            entities.Add(e);
        }

        private bool Free(int x, int y) { return !entities.Any(e => e.X == x && e.Y == y); }

        /// <summary>A player's hero moves to a free start cell of its team.</summary>
        private void Place(string pseudo, int id, int x, int y)
        {
            Entity e = entities.FirstOrDefault(n => n.Id == id && n.Pseudo == pseudo);
            if (e == null || !startCells.Any(s => s[0] == x && s[1] == y && s[2] == e.Team) || !Free(x, y)) return;
            e.X = x;
            e.Y = y;
            Broadcast("EP" + id + ";" + x + ";" + y, null);
        }

        private void Ready(string pseudo, bool isReady)
        {
            if (isReady) ready.Add(pseudo);
            else ready.Remove(pseudo);
            Broadcast("PR" + pseudo + ";" + (isReady ? 1 : 0), null);
            if (ready.Count < Players.Count) return;
            // The timeline takes the teams in turn.
            List<Entity> one = entities.Where(e => e.Team == 1).ToList(), two = entities.Where(e => e.Team != 1).ToList();
            timeline = new List<int>();
            for (int i = 0; i < Math.Max(one.Count, two.Count); i++)
            {
                if (i < one.Count) timeline.Add(one[i].Id);
                if (i < two.Count) timeline.Add(two[i].Id);
            }
            phase = Phase.Battle;
            Broadcast("BF", null);
            Broadcast("bo" + string.Join(";", timeline), null);
            Broadcast("bt" + timeline[0] + ";30", null);
        }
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
            lock (lobbies) return lobbies.LastOrDefault(l => !l.Stopped && l.Expects(pseudo));
        }

        public void Dispose()
        {
            lock (lobbies) foreach (Lobby l in lobbies) l.Dispose();
        }
    }
}
