// Stand-in of the game's chat server: friends' presence, private chat, groups and friendly battles.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    /// <summary>The chat server: friends' presence, private chat, groups and friendly battles.</summary>
    public class ChatServer : LineServer
    {
        private class Group
        {
            public string Leader;
            public List<string> Members = new List<string>();
        }

        private readonly List<Group> groups = new List<Group>();

        // Pending invitations, invitee -> inviter; everything social is done under the groups lock.
        private readonly Dictionary<string, string> groupInvites = new Dictionary<string, string>();
        private readonly Dictionary<string, string> battleInvites = new Dictionary<string, string>();

        public ChatServer(Server server, int port) : base(server, port) { }

        private Group GroupOf(string pseudo) { return groups.FirstOrDefault(g => g.Members.Contains(pseudo)); }

        /// <summary>FS: each friend's presence; FO to the friends online.</summary>
        protected override void OnLogin(Connection c)
        {
            var friends = server.Friends.FriendsOf(c.Pseudo);
            c.Send("FS" + string.Join(";", friends.Select(f => f + "," + (Find(f) != null ? 1 : 0))));
            foreach (string f in friends) SendTo(f, "FO" + c.Pseudo);
        }

        /// <summary>Fo to the friends; the player leaves its group and its invitations end.</summary>
        protected override void OnClose(Connection c)
        {
            if (Find(c.Pseudo) != null) return;
            foreach (string f in server.Friends.FriendsOf(c.Pseudo)) SendTo(f, "Fo" + c.Pseudo);
            lock (groups)
            {
                Leave(c.Pseudo);
                Withdraw(c.Pseudo, 'G');
                Withdraw(c.Pseudo, 'B');
            }
        }

        protected override void OnLine(Connection c, string line)
        {
            string arg = line.Length > 2 ? line.Substring(2) : "";
            lock (groups) switch (line.Substring(0, System.Math.Min(2, line.Length)))
            {
                case "EO":
                    c.Send("EO" + (server.Store.ProgressOfPseudo(c.Pseudo) ?? new Progress()).scorepvp);
                    break;
                case "CM":
                    // The recipient is everything up to the first space; the sender gets its line back.
                    int space = arg.IndexOf(' ');
                    if (space <= 0) break;
                    string to = arg.Substring(0, space), relayed = "CM" + c.Pseudo + " " + arg.Substring(space + 1);
                    if (SendTo(to, relayed)) c.Send(relayed);
                    else c.Send("CU" + to);
                    break;
                case "GI":
                    // The inviter's own group first (not leader, full, already in), then the invitee.
                    Group group = GroupOf(c.Pseudo);
                    string error = group == null ? null : group.Leader != c.Pseudo ? "Gr" : group.Members.Count >= 3 ? "Gm" : group.Members.Contains(arg) ? "Gg" : null;
                    Invite(c, "G", arg, groupInvites, error ?? Unavailable(c.Pseudo, arg, groupInvites, "G") ?? (GroupOf(arg) != null ? "Gn" : null));
                    break;
                case "BI":
                    Group mine = GroupOf(c.Pseudo);
                    Invite(c, "B", arg, battleInvites, mine != null && mine.Members.Contains(arg) ? "Bg" : Unavailable(c.Pseudo, arg, battleInvites, "B"));
                    break;
                case "GN":
                case "BN":
                    Withdraw(c.Pseudo, line[0]);
                    break;
                case "GA":
                    if (groupInvites.Remove(c.Pseudo, out string inviter)) Join(inviter, c.Pseudo);
                    break;
                case "GQ":
                    Leave(c.Pseudo);
                    break;
                case "BA":
                    if (!battleInvites.Remove(c.Pseudo, out string host)) break;
                    Lobby lobby = server.Battles.Create(new List<LobbyPlayer> { new LobbyPlayer { Pseudo = host, Team = 1 }, new LobbyPlayer { Pseudo = c.Pseudo, Team = 2 } }, 0);
                    SendTo(host, "Ba");
                    foreach (string p in new[] { host, c.Pseudo }) SendTo(p, "BF" + lobby.Id + ";" + lobby.Port);
                    break;
            }
        }

        /// <summary>d: not connected; n: not available (not a friend, or in an invitation already).</summary>
        private string Unavailable(string from, string to, Dictionary<string, string> invites, string kind)
        {
            if (Find(to) == null) return kind + "d";
            bool pending = invites.ContainsKey(to) || invites.ContainsValue(to);
            return !server.Friends.FriendsOf(from).Contains(to) || pending ? kind + "n" : null;
        }

        /// <summary>The error goes back to the inviter, else the invitation to the invitee.</summary>
        private void Invite(Connection c, string kind, string to, Dictionary<string, string> invites, string error)
        {
            if (error != null)
            {
                c.Send(error);
                return;
            }
            invites[to] = c.Pseudo;
            SendTo(to, kind + "I" + c.Pseudo);
        }

        /// <summary>GN/BN: the inviter cancels (the invitee gets GC/BC) or the invitee refuses (the inviter gets GN/BN).</summary>
        private void Withdraw(string pseudo, char kind)
        {
            Dictionary<string, string> invites = kind == 'G' ? groupInvites : battleInvites;
            string invitee = invites.FirstOrDefault(i => i.Value == pseudo).Key;
            if (invitee != null)
            {
                invites.Remove(invitee);
                SendTo(invitee, kind + "C");
            }
            else if (invites.Remove(pseudo, out string inviter)) SendTo(inviter, kind + "N");
        }

        /// <summary>Ga to the inviter; a new group gets GD, an existing one GA and its new member GD.</summary>
        private void Join(string leader, string member)
        {
            Group g = GroupOf(leader);
            bool fresh = g == null;
            if (fresh)
            {
                g = new Group { Leader = leader };
                g.Members.Add(leader);
                groups.Add(g);
            }
            g.Members.Add(member);
            SendTo(leader, "Ga");
            string gd = "GD" + g.Leader + ";" + string.Join(",", g.Members);
            foreach (string m in g.Members) SendTo(m, fresh || m == member ? gd : "GA" + member);
        }

        /// <summary>Gq to the one who leaves; the others get GQ, or GR when the leader left or one is left alone.</summary>
        private void Leave(string pseudo)
        {
            Group g = GroupOf(pseudo);
            if (g == null) return;
            g.Members.Remove(pseudo);
            SendTo(pseudo, "Gq");
            bool ends = g.Leader == pseudo || g.Members.Count < 2;
            if (ends) groups.Remove(g);
            foreach (string m in g.Members) SendTo(m, ends ? "GR" : "GQ" + pseudo);
        }

        /// <summary>FU to both players; new friends also learn that the other is online.</summary>
        public void FriendshipChanged(string a, string b)
        {
            bool friends = server.Friends.FriendsOf(a).Contains(b);
            foreach (var (to, other) in new[] { (a, b), (b, a) })
            {
                if (friends && Find(other) != null) SendTo(to, "FO" + other);
                SendTo(to, "FU");
            }
        }
    }
}
