// Stand-in of the game's battle server: the battle lobbies, each on its own port, that play the
// draft, the placement and the turns for their players.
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
    /// turn (bo, bt). In the battle the player of the entity whose turn it is moves it (bm, echoed
    /// with the PM used), casts (bs, echoed without the turn number) and ends its turn (bt): the
    /// turn goes to the next living entity of the timeline, with BN at each new round. The lobby
    /// doesn't play the mobs (what a real server's AI decides isn't rebuilt): a mob's turn is
    /// announced with its bt and passed on at once. What only a real server decides comes from the
    /// operator console (Tell); the lobby keeps the deaths, moves and summons it tells for the turns
    /// and for a player who comes back, and a player told the end (be) is no longer sent back to
    /// it. A player who connects again gets the current phase again. dungeonId is 0 for PvP.
    /// </summary>
    public class Lobby : LineServer
    {
        private enum Phase { Draft, Placement, Battle }

        private class Entity
        {
            public int Id, Class, Team, X, Y, Parent = -1;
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
        private int turn, round = 1;
        private readonly HashSet<int> dead = new HashSet<int>();
        private readonly HashSet<string> ended = new HashSet<string>();
        private int mapId;
        private DateTime placementStart;

        public Lobby(Server server, int port, List<LobbyPlayer> players, int dungeonId) : base(server, port)
        {
            Players = players;
            DungeonId = dungeonId;
            foreach (LobbyPlayer p in players) picks[p.Pseudo] = Enumerable.Repeat(-1, p.HeroCount).ToArray();
        }

        public bool Expects(string pseudo) { return Players.Any(p => p.Pseudo == pseudo); }

        /// <summary>True once the player has been told the battle's end.</summary>
        public bool Ended(string pseudo) { lock (gate) return ended.Contains(pseudo); }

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
            else
            {
                lines.AddRange(dead.Select(d => "bd" + d));
                lines.AddRange(new[] { "BF", "BN" + round, "bo" + string.Join(";", timeline), "bt" + timeline[turn] + ";30" });
            }
            return lines;
        }

        private string StatusLine()
        {
            return "PS" + string.Join(";", Players.Select(p => p.Pseudo + "," + (Find(p.Pseudo) != null ? 1 : 0) + "," + p.Team));
        }

        private string EntitiesLine()
        {
            return "ES" + string.Join(";", entities.Select(e => e.Id + "," + (e.Mob ? 1 : 0) + "," + e.Class + "," + e.Team + "," + e.X + "," + e.Y + "," + e.Parent + (e.Mob ? "" : "," + e.Pseudo)));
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
                else if (phase == Phase.Battle && (line.StartsWith("bm") || line.StartsWith("bs") || line.StartsWith("bt"))) Play(c.Pseudo, line.Substring(0, 2), f);
            }
        }

        /// <summary>A move, a cast or the end of the turn, by the player of the entity whose turn it is.</summary>
        private void Play(string pseudo, string kind, string[] f)
        {
            Entity e = entities.FirstOrDefault(n => n.Id == int.Parse(f[0]));
            if (e == null || e.Id != timeline[turn] || e.Pseudo != pseudo) return;
            if (kind == "bm" && f.Length > 3)
            {
                // The path starts on the entity's cell.
                string[] path = f.Skip(2).ToArray(), last = path[path.Length - 1].Split(',');
                e.X = int.Parse(last[0]);
                e.Y = int.Parse(last[1]);
                Broadcast("bm" + e.Id + ";" + (path.Length - 1) + ";" + string.Join(";", path), null);
            }
            else if (kind == "bs") Broadcast("bs" + e.Id + ";" + f[2] + ";" + f[3] + ";" + f[4], null);
            else if (kind == "bt") PassTurn();
        }

        /// <summary>The turn goes to the next living entity; a mob's turn is passed on as soon as it is given.</summary>
        private void PassTurn()
        {
            for (int i = 0; i < timeline.Count; i++)
            {
                if (++turn == timeline.Count)
                {
                    turn = 0;
                    Broadcast("BN" + ++round, null);
                }
                Entity next = entities.First(n => n.Id == timeline[turn]);
                if (dead.Contains(next.Id)) continue;
                Broadcast("bt" + next.Id + ";30", null);
                if (!next.Mob) return;
            }
        }

        /// <summary>
        /// The operator console's line to a player. The lobby keeps what it tells: a death (bd), a
        /// teleport (bp), a summon (Es) and the battle's end for that player (be).
        /// </summary>
        public bool Tell(string pseudo, string line)
        {
            string[] f = line.Length > 2 ? line.Substring(2).Split(';', ',') : new string[0];
            int[] n = f.Select(v => int.TryParse(v, out int i) ? i : 0).ToArray();
            lock (gate)
            {
                if (line.StartsWith("bd") && n.Length > 0) dead.Add(n[0]);
                else if (line.StartsWith("be")) ended.Add(pseudo);
                else if (line.StartsWith("bp") && n.Length > 2 && entities.FirstOrDefault(e => e.Id == n[0]) is Entity moved)
                {
                    moved.X = n[1];
                    moved.Y = n[2];
                }
                else if (line.StartsWith("Es") && n.Length > 5 && !entities.Any(e => e.Id == n[0]))
                {
                    entities.Add(new Entity { Id = n[0], Mob = n[1] == 1, Class = n[2], Team = n[3], X = n[4], Y = n[5], Parent = n.Length > 6 ? n[6] : -1, Pseudo = "" });
                }
            }
            return SendTo(pseudo, line);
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

        /// <summary>The running lobby that expects this player, if any; one whose end it was told only when asked.</summary>
        public Lobby LobbyOf(string pseudo, bool ended = false)
        {
            lock (lobbies) return lobbies.LastOrDefault(l => !l.Stopped && l.Expects(pseudo) && (ended || !l.Ended(pseudo)));
        }

        public void Dispose()
        {
            lock (lobbies) foreach (Lobby l in lobbies) l.Dispose();
        }
    }
}
