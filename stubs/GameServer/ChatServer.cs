namespace GameServer
{
    /// <summary>The chat server: friends' presence, private chat, groups and friendly battles.</summary>
    public class ChatServer : LineServer
    {
        public ChatServer(Server server, int port) : base(server, port) { }

        protected override void OnLine(Connection c, string line) { }
    }
}
