/*
 * Drives the PvP queue and dungeon menus in host processes and checks the matchmaking server's
 * queue and the battle lobbies directly. A player's queue entry is read through Queued as a string
 * such as "SM2;1", and null means not queued. Matched players end up in a lobby, which lists its
 * players with their team and hero count and carries a dungeon id. The local Until polls a
 * condition with 100 ms sleeps on the test thread and fails after its timeout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GameServer;
using Xunit;

// J15–J16: the PvP queue and the dungeons.
public class MatchmakingTests
{
    /// <summary>
    /// Box is the prefix of the PvP message box text line; Waiting is the quoted text shown while
    /// queued.
    /// </summary>
    private const string Box = "Canvas/Menu/Pvp/PvpMessageBox/Content Group/Text: ";
    private const string Waiting = "\"Match JCJ - En attente d'adversaire ...\"";

    /// <summary>
    /// The compiler fills in the caller's line, so a timeout says which wait failed.
    /// </summary>
    private static void Until(Func<bool> condition, int seconds = 20, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(seconds)) throw new Xunit.Sdk.XunitException("never came true, line " + line);
            Thread.Sleep(100);
        }
    }

    /// <summary>The battle client reached the lobby: the box says so, unless the lobby already opened the hero choice.</summary>
    private static void WaitForBattle(Player player, string box)
    {
        // The lobby may open the hero choice before a poll sees the connection message, so either
        // line counts as reaching the battle.
        Until(() => player.Show().Any(l => l == box + "\"Connexion au serveur effectuée, synchronisation du combat en attente ...\"" || l.StartsWith("Canvas/Menu/CharacterChoice")));
    }

    [Fact]
    public void PvpQueueMatchesTwoSoloPlayersAndRefusesOneAlreadyInABattle()
    {
        using (TestServer server = new TestServer())
        using (Player alice = new Player(server))
        using (Player bob = new Player(server))
        using (Player carol = new Player(server))
        {
            MatchmakingServer queue = server.Server.Matchmaking;
            alice.Download().Login("alice", "alice-pass");
            alice.Click("Canvas/Menu/Home/Play");
            alice.Click("Canvas/Menu/Play/Pvp");
            alice.WaitFor(Box + Waiting);
            // The last field follows the team size: 1v1 by default gives "SM2;1", 2v2 alone gives
            // "SM1;2", and adding TeamControl gives "SM2;2".
            Until(() => queue.Queued("Alice") == "SM2;1");
            alice.Click("Canvas/Menu/Pvp/PvpMessageBox/Cancel");
            Until(() => queue.Queued("Alice") == null);

            alice.Click("Canvas/Menu/Pvp/Play");
            alice.Click("Canvas/Menu/Pvp/TeamSize/2v2");
            alice.WaitFor(Box + Waiting);
            Until(() => queue.Queued("Alice") == "SM1;2");
            // The team size buttons are disabled while a request is queued.
            alice.WaitFor("Canvas/Menu/Pvp/TeamSize/1v1: bouton (inactif)");
            alice.Click("Canvas/Menu/Pvp/PvpMessageBox/Cancel");
            alice.Click("Canvas/Menu/Pvp/TeamSize/TeamControl");
            Until(() => queue.Queued("Alice") == "SM2;2");

            // The matchmaking server drops the connection: the client connects again and resends its subscription.
            Connection first = queue.Find("Alice");
            // The server side closes the connection; the client has to reconnect as a new
            // Connection and send the same entry again, given 25 s.
            first.Close();
            Until(() => queue.Find("Alice") != first && queue.Queued("Alice") == "SM2;2", 25);
            alice.Click("Canvas/Menu/Pvp/PvpMessageBox/Cancel");
            alice.WaitGone("PvpMessageBox");
            // Switching back to 1v1 keeps the TeamControl choice, giving "SM2;1".
            alice.Click("Canvas/Menu/Pvp/TeamSize/1v1");
            Until(() => queue.Queued("Alice") == "SM2;1");

            bob.Download().Login("bob", "bob-pass");
            bob.Click("Canvas/Menu/Home/Play");
            bob.Click("Canvas/Menu/Play/Pvp");
            // The second player's 1v1 request completes the match, and both clients reach the
            // battle.
            WaitForBattle(alice, Box);
            WaitForBattle(bob, Box);
            Lobby lobby = server.Server.Battles.LobbyOf("Alice");
            // Each player gets their own team, 1 and 2, with one hero.
            Assert.Equal(new[] { "Alice 1 1", "Bob 2 1" }, lobby.Players.Select(p => p.Pseudo + " " + p.Team + " " + p.HeroCount));
            // A PvP lobby has dungeon id 0.
            Assert.Equal(0, lobby.DungeonId);
            Until(() => lobby.Find("Alice") != null && lobby.Find("Bob") != null);
            // Matched players leave the queue.
            Assert.Null(queue.Queued("Alice"));

            // A player a running lobby expects (one made after she logged in) gets CF, and its text.
            carol.Download().Login("carol", "carol-pass");
            carol.Click("Canvas/Menu/Home/Play");
            // This lobby expecting the third player is created after her login but before she
            // opens PvP, so the queue refuses her.
            server.Server.Battles.Create(new List<LobbyPlayer> { new LobbyPlayer { Pseudo = "Carol", Team = 1 } }, 0);
            carol.Click("Canvas/Menu/Play/Pvp");
            carol.WaitFor(Box + "\"Connexion au serveur de matchmaking impossible, vous êtes déjà associé à un combat en cours !\"");
            Assert.Null(queue.Queued("Carol"));
        }
    }

    [Fact]
    public void DungeonListSelectsADungeonAndPlaysItAlone()
    {
        using (TestServer server = new TestServer())
        using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
        {
            MatchmakingServer queue = server.Server.Matchmaking;
            alice.Click("Canvas/Menu/Home/Play");
            alice.Click("Canvas/Menu/Play/Dungeon");
            // The dungeon entries are loaded before one can be selected.
            alice.WaitFor("Canvas/Menu/Dungeon/List/DungeonEntry(Clone)/Name: \"Plaine des Bouftous (1)\"");
            Assert.Contains("Canvas/Menu/Dungeon/Name: \"Sélectionnez un donjon ...\"", alice.Show());
            alice.Click("Canvas/Menu/Dungeon/List/DungeonEntry(Clone)");
            List<string> screen = alice.Show();
            Assert.Contains("Canvas/Menu/Dungeon/Name: \"Plaine des Bouftous (Niveau conseillé : 1)\"", screen);
            Assert.Contains("Canvas/Menu/Dungeon/Description: \"Un troupeau de bouftous garde la plaine.\"", screen);

            alice.Click("Canvas/Menu/Dungeon/TeamSize/2Players");
            alice.WaitFor("Canvas/Menu/Dungeon/DungeonMessageBox/Content Group/Text: \"Donjon - En attente du serveur ...\"");
            // Choosing two players queues the request and waits for the server.
            Until(() => queue.Queued("Alice") == "SM0;2;1");
            // Play is disabled while the two-player request is queued.
            alice.WaitFor("Canvas/Menu/Dungeon/Play: bouton (inactif)");
            alice.Click("Canvas/Menu/Dungeon/DungeonMessageBox/Cancel");
            Until(() => queue.Queued("Alice") == null);

            // Play alone goes to a battle right away, with a lobby that holds only this player and
            // the selected dungeon.
            alice.Click("Canvas/Menu/Dungeon/Play");
            WaitForBattle(alice, "Canvas/Menu/Dungeon/DungeonMessageBox/Content Group/Text: ");
            Lobby lobby = server.Server.Battles.LobbyOf("Alice");
            Assert.Equal(1, lobby.DungeonId);
            Assert.Equal("Alice", lobby.Players.Single().Pseudo);
            Until(() => lobby.Find("Alice") != null);
        }
    }
}
