using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The server stand-in on free loopback ports, with its own state folder, and with a copy of its
/// data folder when a test changes the data.
/// </summary>
public sealed class TestServer : IDisposable
{
    public readonly GameServer.Server Server;
    private readonly string state = Path.Combine(Path.GetTempPath(), "gs-test-" + Guid.NewGuid().ToString("N"));

    public TestServer(bool ownData = false)
    {
        GameServer.ServerOptions options = new GameServer.ServerOptions { HttpPort = 0, ChatPort = 0, MatchmakingPort = 0, BattlePort = 0, StateDir = state };
        if (ownData)
        {
            string data = options.DataDir;
            options.DataDir = Path.Combine(state, "data");
            foreach (string file in Directory.GetFiles(data, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(options.DataDir, Path.GetRelativePath(data, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
        Server = new GameServer.Server(options);
        Server.Start();
    }

    public bool HasRequested(string request)
    {
        lock (Server.Http.Requests) return Server.Http.Requests.Contains(request);
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(state, true); } catch (IOException) { }
    }
}

/// <summary>
/// A player: the host (the start) in its own process, driven through its standard input as a
/// player types commands, with its own data folder.
/// </summary>
public sealed class Player : IDisposable
{
    private readonly Process process;
    public readonly string Profile;
    private readonly bool ownsProfile;
    private readonly List<string> errors = new List<string>();

    public Player(TestServer server, string profile = null, int scene = 0, string workingDirectory = null)
    {
        ownsProfile = profile == null;
        Profile = profile ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        GameServer.Server s = server.Server;
        ProcessStartInfo info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = workingDirectory ?? AppContext.BaseDirectory,
        };
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--api", "http://127.0.0.1:" + s.HttpPort, "--chat-port", s.ChatPort.ToString(),
            "--matchmaking-port", s.MatchmakingPort.ToString(), "--profile", Profile, "--scene", scene.ToString() }) info.ArgumentList.Add(a);
        process = Process.Start(info);
        process.ErrorDataReceived += (o, e) => { if (e.Data != null) lock (errors) errors.Add(e.Data); };
        process.BeginErrorReadLine();
    }

    /// <summary>The log lines the game wrote so far.</summary>
    public List<string> Log { get { lock (errors) return errors.ToList(); } }

    /// <summary>Waits until the game has logged a line containing the text (its log arrives on its own).</summary>
    public void WaitForLog(string text)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!Log.Any(l => l.Contains(text)))
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(20)) throw new Xunit.Sdk.XunitException("never logged: " + text);
            Do("wait 0.1");
        }
    }

    /// <summary>Runs a command; its printed lines, and "ok" or the error it answered.</summary>
    public List<string> Do(string command)
    {
        process.StandardInput.WriteLine(command);
        List<string> lines = new List<string>();
        while (true)
        {
            string line = process.StandardOutput.ReadLine();
            if (line == null) throw new InvalidOperationException("the game stopped: " + string.Join("\n", Log.TakeLast(20)));
            if (line == "ok") return lines;
            if (line.StartsWith("error ")) throw new InvalidOperationException(command + ": " + line);
            lines.Add(line);
        }
    }

    public List<string> Show() { return Do("show"); }

    public void Click(string path) { Do("click " + path); }

    public void Type(string path, string text) { Do("type " + path + " " + text); }

    /// <summary>Waits until a line of the screen contains every piece; that line.</summary>
    public string WaitFor(params string[] pieces)
    {
        Stopwatch clock = Stopwatch.StartNew();
        List<string> screen = null;
        while (clock.Elapsed < TimeSpan.FromSeconds(20))
        {
            screen = Show();
            string line = screen.FirstOrDefault(l => pieces.All(l.Contains));
            if (line != null) return line;
            Do("wait 0.1");
        }
        throw new Xunit.Sdk.XunitException("never shown: " + string.Join(" + ", pieces) + "\nscreen:\n" + string.Join("\n", screen));
    }

    /// <summary>Waits until no line of the screen contains the text.</summary>
    public void WaitGone(string text)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed < TimeSpan.FromSeconds(20))
        {
            if (!Show().Any(l => l.Contains(text))) return;
            Do("wait 0.1");
        }
        throw new Xunit.Sdk.XunitException("still shown: " + text);
    }

    /// <summary>A new player: accepts the download, then waits for the login form.</summary>
    public Player Download()
    {
        WaitFor("Canvas/Popup/Text", "Mettre à jour maintenant ?");
        Click("Canvas/Popup/Ok");
        WaitFor("Canvas/LoginScreen/LoginForm/Connect");
        return this;
    }

    /// <summary>Logs in and waits for the home screen.</summary>
    public Player Login(string username, string password)
    {
        Type("Canvas/LoginScreen/LoginForm/Login", username);
        Type("Canvas/LoginScreen/LoginForm/Password", password);
        Click("Canvas/LoginScreen/LoginForm/Connect");
        WaitFor("Canvas/Menu/Header/Pseudo");
        return this;
    }

    public void Dispose()
    {
        try
        {
            process.StandardInput.WriteLine("quit");
            if (!process.WaitForExit(5000)) process.Kill();
        }
        catch (Exception)
        {
            process.Kill();
        }
        if (ownsProfile) try { Directory.Delete(Profile, true); } catch (IOException) { }
    }
}
