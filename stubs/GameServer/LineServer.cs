// Stand-in of the game's TCP servers' common part: line connections that begin with the AT login line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    /// <summary>One player's connection: UTF-8 lines ending in '\n'.</summary>
    public class Connection
    {
        private readonly TcpClient client;
        private readonly Stream stream;
        public string Pseudo;

        public Connection(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Send(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            try
            {
                lock (this) stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception)
            {
                Close();
            }
        }

        public void Close() { client.Close(); }

        internal IEnumerable<string> Lines()
        {
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            while (true)
            {
                string line;
                try
                {
                    line = reader.ReadLine();
                }
                catch (Exception)
                {
                    yield break;
                }
                if (line == null) yield break;
                yield return line;
            }
        }
    }

    /// <summary>
    /// A TCP server of lines. A connection is accepted only when its first line is the login line
    /// "AT&lt;pseudo&gt;;&lt;token AES-encrypted with the session's secret&gt;"; otherwise it is closed.
    /// </summary>
    public abstract class LineServer : IDisposable
    {
        protected readonly Server server;
        private readonly TcpListener listener;
        protected readonly List<Connection> connections = new List<Connection>();
        public readonly int Port;

        protected LineServer(Server server, int port)
        {
            this.server = server;
            Port = Server.FreePort(port);
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = GetType().Name }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(new Connection(client))) { IsBackground = true }.Start();
            }
        }

        private void Serve(Connection c)
        {
            bool loggedIn = false;
            foreach (string raw in c.Lines())
            {
                string line = raw.TrimEnd('\r');
                if (!loggedIn)
                {
                    int sep = line.IndexOf(';');
                    if (!line.StartsWith("AT") || sep < 0 || !server.Store.CheckLogin(line.Substring(2, sep - 2), line.Substring(sep + 1)))
                    {
                        Console.Error.WriteLine(GetType().Name + ": refused login line " + line);
                        break;
                    }
                    loggedIn = true;
                    c.Pseudo = line.Substring(2, sep - 2);
                    lock (this) connections.Add(c);
                    OnLogin(c);
                    continue;
                }
                try
                {
                    OnLine(c, line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(GetType().Name + ": " + line + ": " + e);
                }
            }
            c.Close();
            if (loggedIn)
            {
                lock (this) connections.Remove(c);
                OnClose(c);
            }
        }

        protected virtual void OnLogin(Connection c) { }

        protected abstract void OnLine(Connection c, string line);

        protected virtual void OnClose(Connection c) { }

        public Connection Find(string pseudo)
        {
            lock (this) return connections.LastOrDefault(c => c.Pseudo == pseudo);
        }

        public bool SendTo(string pseudo, string line)
        {
            Connection c = Find(pseudo);
            c?.Send(line);
            return c != null;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (this) foreach (Connection c in connections) c.Close();
        }
    }
}
