using System.Linq;

namespace GameServer
{
    /// <summary>The chat server: friends' presence, private chat, groups and friendly battles.</summary>
    public class ChatServer : LineServer
    {
        public ChatServer(Server server, int port) : base(server, port) { }

        /// <summary>FS: each friend's presence; FO to the friends online.</summary>
        protected override void OnLogin(Connection c)
        {
            var friends = server.Friends.FriendsOf(c.Pseudo);
            c.Send("FS" + string.Join(";", friends.Select(f => f + "," + (Find(f) != null ? 1 : 0))));
            foreach (string f in friends) SendTo(f, "FO" + c.Pseudo);
        }

        protected override void OnClose(Connection c)
        {
            if (Find(c.Pseudo) != null) return;
            foreach (string f in server.Friends.FriendsOf(c.Pseudo)) SendTo(f, "Fo" + c.Pseudo);
        }

        protected override void OnLine(Connection c, string line)
        {
            string arg = line.Length > 2 ? line.Substring(2) : "";
            switch (line.Substring(0, System.Math.Min(2, line.Length)))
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
            }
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
