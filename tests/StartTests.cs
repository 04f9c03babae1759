/*
 * Checks a client's first steps against a TestServer: downloading asset bundles, fetching game
 * data and languages, logging in, choosing a pseudo, and the screens shown when a battle server
 * refuses the player or a connection drops. Cache tests give a player its own profile folder, then
 * start a second player on the same folder, so what the first run stored decides what the second
 * asks for; the folder is deleted at the end. Tests that delete or move server data files create
 * their server with ownData: true.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// J1–J5: asset download, game data, log in, pseudo, lost connections.
public class StartTests
{
    [Fact]
    public void NewPlayerDownloadsTheBundlesOnceThenTheCacheServes()
    {
        using (TestServer server = new TestServer())
        {
            // A GUID in "N" form, 32 hex digits, gives each run a profile folder of its own.
            string profile = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            using (Player first = new Player(server, profile))
            {
                // A fresh profile is offered the download with its size; after Ok, the login form
                // must appear with no downloading screen left.
                first.WaitFor("Canvas/Popup/Text", "Taille du téléchargement", "Mettre à jour maintenant ?");
                first.Click("Canvas/Popup/Ok");
                first.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                Assert.DoesNotContain(first.Show(), l => l.StartsWith("Canvas/DownloadingScreen"));
                first.WaitFor("Managers/Audio: son Dreamland (loop)");
            }
            // At least 8 bundle folders must be in the cache once the first player has closed.
            Assert.True(Directory.GetDirectories(Path.Combine(profile, "UnityCache")).Length >= 8);
            using (Player second = new Player(server, profile))
            {
                // The second player on the same profile reaches the login form with no update
                // prompt, the bundles coming from its cache.
                second.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                Assert.DoesNotContain(second.Show(), l => l.Contains("Mettre à jour"));
            }
            Directory.Delete(profile, true);
        }
    }

    [Fact]
    public void ABundleMissingOnTheServerIsToldInThePopup()
    {
        using (TestServer server = new TestServer(ownData: true))
        using (Player player = new Player(server))
        {
            player.WaitFor("Canvas/Popup/Text", "Mettre à jour maintenant ?");
            // One bundle is deleted after the prompt shows, so the download started by Ok gets a
            // 404, which the popup reports, and the login screen never appears.
            File.Delete(server.Server.Store.DataPath("bundles/avatars_heroes"));
            player.Click("Canvas/Popup/Ok");
            player.WaitFor("Canvas/Popup/Text", "Une erreur est survenue lors de la connexion au serveur", "404");
            Assert.DoesNotContain(player.Show(), l => l.StartsWith("Canvas/LoginScreen"));
        }
    }

    [Fact]
    public void GameDataIsFetchedAndTheLanguagesAreKeptWithTheirVersion()
    {
        using (TestServer server = new TestServer())
        {
            string profile = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            using (Player first = new Player(server, profile))
            {
                first.Download();
                // The wait gives the data requests time to finish before the player closes.
                first.Do("wait 1");
            }
            // The first run fetches heroes, spells and mobs, stores the languages in
            // languages.json and the version string in playerprefs.json.
            Assert.True(server.HasRequested("GET /heroes") && server.HasRequested("GET /spells") && server.HasRequested("GET /mobs"));
            Assert.Contains("Guerrier", File.ReadAllText(Path.Combine(profile, "languages.json")));
            Assert.Contains("\"1.2\"", File.ReadAllText(Path.Combine(profile, "playerprefs.json")));
            // The request log is cleared under a lock on the same list, so the next checks see
            // only the second run's requests.
            lock (server.Server.Http.Requests) server.Server.Http.Requests.Clear();
            using (Player second = new Player(server, profile))
            {
                second.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
                second.Do("wait 1");
            }
            // The second run asks for the versions but not the languages, which come from the
            // profile.
            Assert.True(server.HasRequested("GET /versions"));
            Assert.False(server.HasRequested("GET /languages"));
            Directory.Delete(profile, true);
        }
    }

    [Fact]
    public void SpellsThatFailToComeAreAskedAgain()
    {
        using (TestServer server = new TestServer(ownData: true))
        {
            string spells = server.Server.Store.DataPath("spells.json");
            // Moving spells.json aside makes the first spells request fail; once that request is
            // seen the file goes back, and the fire spell on the mage's detail proves the spells
            // were asked for again.
            File.Move(spells, spells + ".aside");
            using (Player alice = new Player(server).Download())
            {
                while (!server.HasRequested("GET /spells")) alice.Do("wait 0.1");
                File.Move(spells + ".aside", spells);
                alice.Login("alice", "alice-pass");
                alice.Click("Canvas/Menu/Home/Heroes");
                alice.WaitFor("Canvas/HeroMenu/HeroList/Content/HeroItem(Clone)[1]/Avatar: image mage");
                alice.Click("Canvas/HeroMenu/HeroList/Content/HeroItem(Clone)[1]");
                alice.Click("Canvas/HeroMenu/HeroList/Validate");
                alice.WaitFor("Canvas/HeroMenu/HeroDetail/Items/DetailItem(Clone)[1]/Avatar: image feu");
            }
        }
    }

    [Fact]
    public void LoginShowsTheHomeScreenAndOpensTheChat()
    {
        using (TestServer server = new TestServer())
        using (Player alice = new Player(server).Download())
        {
            // A wrong password brings the server's message in a message box and leaves the Connect
            // button on screen.
            alice.Type("Canvas/LoginScreen/LoginForm/Login", "alice");
            alice.Type("Canvas/LoginScreen/LoginForm/Password", "wrong");
            alice.Click("Canvas/LoginScreen/LoginForm/Connect");
            alice.WaitFor("Canvas/MessageBox/Content Group/Text", "Message API : Identifiant ou mot de passe incorrect");
            Assert.Contains("Canvas/LoginScreen/LoginForm/Connect: bouton", alice.Show());
            alice.Click("Canvas/MessageBox/Ok");

            // Tab moves to the password, Return logs in.
            alice.Do("key Tab");
            // After Tab, the password field has the focus and still holds the rejected text.
            Assert.Contains("Canvas/LoginScreen/LoginForm/Password: saisie \"wrong\" (focus)", alice.Show());
            alice.Type("Canvas/LoginScreen/LoginForm/Password", "alice-pass");
            alice.Do("key Return");
            alice.WaitFor("Canvas/Menu/Header/Pseudo: \"Alice (Rang JcJ : Argent)\"");
            var screen = alice.Show();
            // The header shows the gold, gems and XP stored on the server for Alice.
            Assert.Contains("Canvas/Menu/Header/Gold: \"320\"", screen);
            Assert.Contains("Canvas/Menu/Header/Gems: \"15\"", screen);
            Assert.Contains("Canvas/Menu/Header/XpText: \"1500/10000000\"", screen);
            Assert.DoesNotContain(screen, l => l.StartsWith("Canvas/LoginScreen"));
            alice.WaitFor("Canvas/Menu/Header/ChatStatus: \"OK\"");
            // After the chat status shows OK, the chat server knows Alice by her pseudo.
            Assert.NotNull(server.Server.Chat.Find("Alice"));
        }
    }

    [Fact]
    public void AnAccountWithoutPseudoChoosesOne()
    {
        using (TestServer server = new TestServer())
        using (Player newbie = new Player(server).Download())
        {
            // The newbie account has no pseudo, so logging in opens the pseudo form; Cancel goes
            // back to the login form and a new login opens the form again.
            newbie.Type("Canvas/LoginScreen/LoginForm/Login", "newbie");
            newbie.Type("Canvas/LoginScreen/LoginForm/Password", "newbie-pass");
            newbie.Click("Canvas/LoginScreen/LoginForm/Connect");
            newbie.WaitFor("Canvas/LoginScreen/PseudoForm/Validate");
            newbie.Click("Canvas/LoginScreen/PseudoForm/Cancel");
            newbie.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
            newbie.Click("Canvas/LoginScreen/LoginForm/Connect");
            newbie.WaitFor("Canvas/LoginScreen/PseudoForm/Validate");
            newbie.Type("Canvas/LoginScreen/PseudoForm/Pseudo", "Alice");
            newbie.Click("Canvas/LoginScreen/PseudoForm/Validate");
            // A pseudo already held by another account is refused, and the accepted one is saved
            // on the server.
            newbie.WaitFor("Canvas/MessageBox/Content Group/Text", "Ce pseudo est déjà pris");
            newbie.Click("Canvas/MessageBox/Ok");
            newbie.Type("Canvas/LoginScreen/PseudoForm/Pseudo", "Novice");
            newbie.Click("Canvas/LoginScreen/PseudoForm/Validate");
            newbie.WaitFor("Canvas/Menu/Header/Pseudo: \"Novice (Rang JcJ : Fer)\"");
            Assert.Equal("Novice", server.Server.Store.ProgressByUser["newbie"].pseudo);
        }
    }

    [Fact]
    public void ARefusingBattleServerShowsItsTextAndADisconnectionGoesBackToTheLoginScreen()
    {
        using (TestServer server = new TestServer())
        using (Player alice = new Player(server).Download().Login("alice", "alice-pass"))
        {
            // Matchmaking points her at a lobby that doesn't expect her: it answers CF.
            alice.Click("Canvas/Menu/Home/Play");
            alice.Click("Canvas/Menu/Play/Pvp");
            alice.WaitFor("Canvas/Menu/Pvp/PvpMessageBox/Content Group/Text: \"Match JCJ - En attente d'adversaire ...\"");
            // Creates a lobby expecting only Bob, then has matchmaking send Alice "CS", the lobby
            // id, ";" and its port; since she is not listed, that server refuses her and its text
            // shows in the PvP box.
            GameServer.Lobby others = server.Server.Battles.Create(new System.Collections.Generic.List<GameServer.LobbyPlayer> { new GameServer.LobbyPlayer { Pseudo = "Bob", Team = 1 } }, 0);
            Assert.True(server.Server.Matchmaking.SendTo("Alice", "CS" + others.Id + ";" + others.Port));
            alice.WaitFor("Canvas/Menu/Pvp/PvpMessageBox/Content Group/Text", "vous n'êtes pas associé à un combat en cours sur ce serveur !");

            // Waiting for the chat status OK makes sure Alice is connected before the server sends
            // her "zz", after which she must be back on the login form with no menu left.
            alice.WaitFor("Canvas/Menu/Header/ChatStatus: \"OK\"");
            Assert.True(server.Server.Send("Alice", "zz"));
            alice.WaitFor("Canvas/LoginScreen/LoginForm/Connect");
            Assert.DoesNotContain(alice.Show(), l => l.StartsWith("Canvas/Menu"));
        }
    }
}
