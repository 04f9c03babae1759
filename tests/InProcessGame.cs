using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using StandIn;
using UnityEngine;

/// <summary>
/// Scene 0 in the test's own process, as the host builds and runs it, against the server
/// stand-in: for the rules that need the game's loaders but no player at the keyboard.
/// </summary>
public sealed class InProcessGame : IDisposable
{
    public readonly TestServer Server = new TestServer();
    private readonly string profile = Path.Combine(Path.GetTempPath(), "inproc-" + Guid.NewGuid().ToString("N"));

    public InProcessGame()
    {
        GameServer.Server s = Server.Server;
        Host.Settings settings = Host.Settings.Parse(new[] { "--api", "http://127.0.0.1:" + s.HttpPort, "--chat-port", s.ChatPort.ToString(), "--profile", profile });
        settings.Apply();
        Host.Scenes.Settings = settings;
        Engine.SceneBuilder = Host.Scenes.Build;
        Engine.LoadScene(0);
        Until(() => PopupDisplay.getInstance() != null && PopupDisplay.getInstance().gameObject.activeSelf);
        Pointer.Click(PopupDisplay.getInstance().okGO);
        Until(() => MobsLoader.getInstance().getMobsModelMap().Count > 0 && HeroesLoader.getInstance().getHeroesModelMap().Count > 0
            && SpellsLoader.getInstance().getSpellsModelMap().Count > 0);
    }

    /// <summary>Runs frames until the condition holds.</summary>
    public static void Until(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(20)) throw new TimeoutException("the game never got there");
            Engine.Step(1 / 60f);
            Thread.Sleep(5);
        }
    }

    public void Dispose()
    {
        Server.Dispose();
        try { Directory.Delete(profile, true); } catch (IOException) { }
    }
}
