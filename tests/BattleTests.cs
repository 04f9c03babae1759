/*
 * Checks, from logged-in clients, the draft and placement phases of a battle and how the client
 * follows the battle server's connection. Lobby creates a server lobby for chosen players and a
 * dungeon before anyone logs in. P describes each player's team and hero count, and Draft picks
 * heroes slot by slot, then locks. BattlePlayTests reuses these helpers and the Ui prefix.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using Xunit;

// J18–J20, J27 and the battle part of J5: the players of a lobby reach it at login, as /progress
// tells them, and prepare the fight.
public class BattleTests
{
    /// <summary>
    /// Prefixes of the draft screen. Ally is the row of the viewing player's team and Enemy the
    /// other team's row.
    /// </summary>
    private const string Choice = "Canvas/Menu/CharacterChoice/";
    private const string Ally = Choice + "Allies/Row(Clone)";
    private const string Enemy = Choice + "Ennemies/Row(Clone)";
    private const string Heroes = Choice + "Heroes/HeroSlot(Clone)";
    internal const string Ui = "BattleScene/BattleCanvas/";

    /// <summary>
    /// Asks the server's battle registry for a lobby of these players in this dungeon. It returns
    /// the lobby so a test can stop it or read its port.
    /// </summary>
    internal static Lobby Lobby(TestServer server, int dungeonId, params LobbyPlayer[] players)
    {
        return server.Server.Battles.Create(players.ToList(), dungeonId);
    }

    /// <summary>
    /// Heroes defaults to 1. A player with 2 gets two draft slots and two heroes to place.
    /// </summary>
    internal static LobbyPlayer P(string pseudo, int team, int heroes = 1)
    {
        return new LobbyPlayer { Pseudo = pseudo, Team = team, HeroCount = heroes };
    }

    /// <summary>Picks the heroes (by their place in the hero list) in the player's slots, then locks.</summary>
    internal static void Draft(Player player, params int[] heroes)
    {
        player.WaitFor(Ally + "/Slots/Slot(Clone)");
        // The first slot is already selected when the draft opens, since it shows "case [x]", so
        // only later slots are clicked before each pick.
        for (int slot = 0; slot < heroes.Length; slot++)
        {
            if (slot > 0) player.Click(Ally + "/Slots/Slot(Clone)[" + slot + "]");
            player.Click(Heroes + "[" + heroes[slot] + "]");
            // A lone slot's path has no index, so the suffix is added only when more than one hero
            // is drafted. Index 0 must show "Guerrier" and any other index "Mage", so the helper
            // expects only the first two heroes of the list.
            player.WaitFor(Ally + "/Slots/Slot(Clone)" + (heroes.Length > 1 ? "[" + slot + "]" : "") + "/Name: \"" + (heroes[slot] == 0 ? "Guerrier" : "Mage") + "\"");
        }
        // Lock comes after the last pick's name shows, so every slot holds its hero before
        // locking.
        player.Click(Choice + "Lock");
    }

    [Fact]
    public void TheDraftShowsEachTeamItsPicksTheLocksAndWhoIsConnected()
    {
        using (TestServer server = new TestServer())
        {
            // Alice has two heroes and Bob one, on the other team. Before Bob logs in, his row
            // reads Déconnecté and Alice's first slot is selected.
            Lobby(server, 0, P("Alice", 1, 2), P("Bob", 2));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            {
                alice.WaitFor(Ally + "/Name: \"Alice (Connecté)\"");
                List<string> screen = alice.Show();
                Assert.Contains(Enemy + "/Name: \"Bob (Déconnecté)\"", screen);
                Assert.Contains(Ally + "/Slots/Slot(Clone)[0]: case [x]", screen);
                Assert.Contains(Ally + "/Slots/Slot(Clone)[1]/Name: \"En attente de sélection ...\"", screen);
                Assert.Contains(Choice + "Lock/Text: \"VERROUILLER\"", screen);
                // At login the lobby replaces the home menu.
                Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/Menu/Home"));
                using (Player bob = new Player(server).Download().Login("bob", "bob-pass"))
                {
                    alice.WaitFor(Enemy + "/Name: \"Bob (Connecté)\"");
                    Draft(alice, 0, 1);
                    // After locking, the button reads PRÊT, the warrior's button is inactive for
                    // her, and her row adds Prêt.
                    alice.WaitFor(Choice + "Lock/Text: \"PRÊT\"");
                    screen = alice.Show();
                    Assert.Contains(Heroes + "[0]: bouton (inactif)", screen);
                    Assert.Contains(Ally + "/Name: \"Alice (Connecté, Prêt)\"", screen);

                    // Bob may take a hero Alice has; her picks stay hidden from him, her lock not.
                    bob.WaitFor(Enemy + "/Name: \"Alice (Connecté, Prêt)\"");
                    bob.Click(Heroes + "[0]");
                    bob.WaitFor(Ally + "/Slots/Slot(Clone)/Name: \"Guerrier\"");
                    Assert.Contains(Enemy + "/Slots/Slot(Clone)[0]/Name: \"En attente de sélection ...\"", bob.Show());
                    Assert.Contains(Enemy + "/Slots/Slot(Clone)/Name: \"En attente de sélection ...\"", alice.Show());
                }
                // Disposing Bob disconnects him, and his row on Alice's screen goes back to
                // Déconnecté.
                alice.WaitFor(Enemy + "/Name: \"Bob (Déconnecté)\"");
            }
        }
    }

    [Fact]
    public void OnceAllHaveLockedTheMapLoadsAndTheBattleSceneReplacesTheMenu()
    {
        using (TestServer server = new TestServer())
        {
            Lobby(server, 1, P("Alice", 1));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            {
                Draft(alice, 0);
                // Cells are listed row by row: Cell[i] sits at x = i mod 6, y = i / 6. So 1 is
                // (1,0), 14 is (2,2) and 33 is (3,5), with 36 cells in all.
                alice.WaitFor("BattleScene/PlayZone/Cell(Clone)[1]: cellule 1,0 départ équipe 1 couleur 3366FF");
                List<string> screen = alice.Show();
                Assert.Equal(36, screen.Count(l => l.Contains(": cellule ")));
                Assert.Contains("BattleScene/PlayZone/Cell(Clone)[14]: cellule 2,2 non accessible", screen);
                Assert.Contains("BattleScene/PlayZone/Cell(Clone)[33]: cellule 3,5 départ équipe 2 couleur FF3333", screen);
                Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/Menu") || l.StartsWith("Canvas/LoadingScreen"));
                // The map was requested at /maps/1, matching the lobby's dungeon 1, and loading
                // reached 100 %.
                Assert.True(server.HasRequested("GET /maps/1"));
                alice.WaitForLog("Loading progress = 100 %");
            }
        }
    }

    [Fact]
    public void HeroesArePlacedOnTheirTeamsStartCellsUntilAllAreReady()
    {
        using (TestServer server = new TestServer())
        {
            Lobby(server, 0, P("Alice", 1, 2), P("Bob", 2));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            using (Player bob = new Player(server).Download().Login("bob", "bob-pass"))
            {
                Draft(alice, 0, 1);
                Draft(bob, 0);
                // Heroes start on their teams' start cells. Two warriors are on the field, so
                // Guerrier paths carry indexes.
                alice.WaitFor(Ui + "HeroToPlace/Slots/Slot(Clone)[1]/Name: \"Mage\"");
                List<string> screen = alice.Show();
                Assert.Contains(Ui + "HeroToPlace/Slots/Slot(Clone)[0]: case [x]", screen);
                Assert.Contains("BattleScene/Characters/Guerrier(Clone)[0]: personnage en 1,0", screen);
                Assert.Contains("BattleScene/Characters/Mage(Clone): personnage en 2,0", screen);
                Assert.Contains("BattleScene/Characters/Guerrier(Clone)[1]: personnage en 1,5", screen);
                Assert.Contains(Ui + "Nameplates/Nameplate(Clone)[1]/Name: \"Mage\"", screen);
                Assert.Contains(Ui + "Nameplates/Nameplate(Clone)[2]/Player: \"Bob\"", screen);
                Assert.Contains(Ui + "Players/Player(Clone)[1]/Name: \"Bob (connecté)\"", screen);

                // The hero chosen in the selector goes to the clicked start cell, for both players.
                alice.Click(Ui + "HeroToPlace/Slots/Slot(Clone)[1]");
                alice.Do("cell 4 0");
                bob.WaitFor("BattleScene/Characters/Mage(Clone): personnage en 4,0");
                alice.WaitFor("BattleScene/Characters/Mage(Clone): personnage en 4,0");

                // A third hero of hers: the selector is rebuilt on its first slot, and so is the hero placed.
                Assert.True(server.Server.Send("Alice", "ES1,0,1,1,1,0,-1,Alice;2,0,2,1,4,0,-1,Alice;3,0,1,2,1,5,-1,Bob;4,0,2,1,3,0,-1,Alice"));
                alice.WaitFor(Ui + "HeroToPlace/Slots/Slot(Clone)[2]/Name: \"Mage\"");
                Assert.Contains(Ui + "HeroToPlace/Slots/Slot(Clone)[0]: case [x]", alice.Show());
                // With the rebuilt selector on slot 0, the click moves the warrior, not the mage.
                alice.Do("cell 2 0");
                alice.WaitFor("BattleScene/Characters/Guerrier(Clone)[0]: personnage en 2,0");

                // Each Ready click flips the text. After the third she is ready again, labelled
                // PAS PRET. Bob's click then starts the battle with her EndTurn, while Ready and
                // the placement selector go away.
                alice.Click(Ui + "Ready");
                alice.WaitFor(Ui + "Ready/Text: \"PAS PRET\"");
                alice.Click(Ui + "Ready");
                alice.WaitFor(Ui + "Ready/Text: \"PRET\"");
                alice.Click(Ui + "Ready");
                alice.WaitFor(Ui + "Ready/Text: \"PAS PRET\"");
                bob.Click(Ui + "Ready");
                alice.WaitFor(Ui + "EndTurn/Text: \"FIN DU TOUR\"");
                Assert.DoesNotContain(alice.Show(), l => l.StartsWith(Ui + "Ready") || l.StartsWith(Ui + "HeroToPlace"));
                bob.WaitGone(Ui + "Ready");
                Assert.DoesNotContain(bob.Show(), l => l.StartsWith(Ui + "EndTurn"));
            }
        }
    }

    [Fact]
    public void APlayerWhoLogsInAgainDuringTheBattleIsBroughtBackToIt()
    {
        using (TestServer server = new TestServer())
        {
            Lobby(server, 1, P("Alice", 1));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            {
                Draft(alice, 0);
                alice.WaitFor(Ui + "Ready: bouton");
                alice.Do("cell 3 0");
                alice.WaitFor("BattleScene/Characters/Guerrier(Clone): personnage en 3,0");
                alice.Click(Ui + "Ready");
                alice.WaitFor(Ui + "EndTurn: bouton");

                // "zz" sends the client back to the login screen without the battle. Logging in
                // again brings her into the same battle, with her warrior still on (3,0) and the
                // mob on (1,5), straight into her turn.
                Assert.True(server.Server.Send("Alice", "zz"));
                alice.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                Assert.DoesNotContain(alice.Show(), l => l.StartsWith("BattleScene"));
                alice.Type("Canvas/LoginScreen/LoginForm/Login", "alice");
                alice.Type("Canvas/LoginScreen/LoginForm/Password", "alice-pass");
                alice.Click("Canvas/LoginScreen/LoginForm/Connect");
                alice.WaitFor(Ui + "EndTurn: bouton");
                List<string> screen = alice.Show();
                Assert.Contains("BattleScene/Characters/Guerrier(Clone): personnage en 3,0", screen);
                Assert.Contains("BattleScene/Characters/Bouftou(Clone): personnage en 1,5", screen);
                Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/Menu") || l.StartsWith("Canvas/LoginScreen"));
            }
        }
    }

    [Fact]
    public void TheBannerShowsWhileTheBattleServerIsDownAndALobbyThatDoesNotExpectThePlayerSendsItAway()
    {
        using (TestServer server = new TestServer())
        {
            Lobby lobby = Lobby(server, 0, P("Alice", 1), P("Bob", 2));
            using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
            {
                alice.WaitFor(Ally + "/Name: \"Alice (Connecté)\"");
                Assert.DoesNotContain(alice.Show(), l => l.StartsWith("Canvas/ConnectionLost"));
                // Stopping the lobby cuts the client's battle connection, and the banner shows its
                // text.
                lobby.Stop();
                alice.WaitFor("Canvas/ConnectionLost/Text", "Connexion au serveur de combat perdue");

                // Her next attempt reaches a lobby for others on that port: CF, and she lets it go.
                using (Lobby other = new Lobby(server.Server, lobby.Port, new List<LobbyPlayer> { P("Bob", 1) }, 0))
                {
                    // On the new lobby at the same port, which expects only Bob, the banner goes
                    // once she reaches it. She is not kept as a player there, and after a second
                    // the banner has not come back.
                    alice.WaitGone("Canvas/ConnectionLost");
                    alice.Do("wait 1");
                    Assert.Null(other.Find("Alice"));
                    Assert.DoesNotContain(alice.Show(), l => l.StartsWith("Canvas/ConnectionLost"));
                }
            }
        }
    }
}
