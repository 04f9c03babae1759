// Stand-in of the game server's friendships: who asked whom (by pseudo) and whether it was
// accepted, kept in the state folder's friends.json.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class Friendship
    {
        public int id;
        public string source;
        public string destination;
        public bool accepted;

        public string Other(string pseudo) { return source == pseudo ? destination : source; }
    }

    /// <summary>The friendships; callers lock it while they read and change it.</summary>
    public class Friendships
    {
        private readonly Store store;
        private readonly List<Friendship> all;

        public Friendships(Store store)
        {
            this.store = store;
            all = store.LoadState<List<Friendship>>("friends.json");
        }

        public List<Friendship> Of(string pseudo)
        {
            lock (this) return all.Where(f => f.source == pseudo || f.destination == pseudo).OrderBy(f => f.id).ToList();
        }

        public Friendship Between(string a, string b)
        {
            lock (this) return all.FirstOrDefault(f => f.source == a && f.destination == b || f.source == b && f.destination == a);
        }

        /// <summary>The pseudos of the accepted friends.</summary>
        public List<string> FriendsOf(string pseudo)
        {
            return Of(pseudo).Where(f => f.accepted).Select(f => f.Other(pseudo)).ToList();
        }

        public void Ask(string source, string destination)
        {
            lock (this)
            {
                all.Add(new Friendship { id = all.Count == 0 ? 1 : all.Max(f => f.id) + 1, source = source, destination = destination });
                Save();
            }
        }

        public void Remove(Friendship f)
        {
            lock (this)
            {
                all.Remove(f);
                Save();
            }
        }

        public void Save()
        {
            lock (this) store.SaveState("friends.json", all);
        }
    }
}
