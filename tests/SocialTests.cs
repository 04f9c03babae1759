using Xunit;

// J10–J12: friend list, managing friends, private chat; two players against one server.
public class SocialTests
{
    private const string Row = "Canvas/Menu/Friends/List/Friend(Clone)";

    private static void Befriend(TestServer server, string a, string b)
    {
        server.Server.Friends.Ask(a, b);
        server.Server.Friends.Between(a, b).accepted = true;
    }

    private static Player Start(TestServer server, string user)
    {
        Player p = new Player(server).Download().Login(user, user + "-pass");
        p.WaitFor("Canvas/Menu/Header/ChatStatus: \"OK\"");
        p.Click("Canvas/Menu/FriendsButton");
        return p;
    }

    [Fact]
    public void TheFriendListShowsPresenceDotsAndTheEloFromTheChat()
    {
        using (TestServer server = new TestServer())
        {
            Befriend(server, "Alice", "Bob");
            server.Server.Store.ProgressByUser["alice"].scorepvp = 1400;
            using (Player alice = Start(server, "alice"))
            {
                alice.WaitFor(Row + "/Pseudo: \"Bob\"");
                alice.WaitFor(Row + "/Status: \"Ami\"");
                alice.WaitFor(Row + "/Dot: couleur FF0000");
                alice.WaitFor("Canvas/Menu/Header/Pseudo: \"Alice (Rang JcJ : Or)\"");
                using (Player bob = Start(server, "bob"))
                {
                    bob.WaitFor(Row + "/Dot: couleur 00FF00");
                    alice.WaitFor(Row + "/Dot: couleur 00FF00");
                }
                alice.WaitFor(Row + "/Dot: couleur FF0000");
            }
        }
    }

    [Fact]
    public void FriendsAreAskedRefusedCancelledAcceptedShownAndDeleted()
    {
        using (TestServer server = new TestServer())
        using (Player alice = Start(server, "alice"))
        using (Player bob = Start(server, "bob"))
        {
            void Ask(string pseudo, string answer)
            {
                alice.Click("Canvas/Menu/Friends/Add");
                alice.Type("Canvas/Popup/Input", pseudo);
                alice.Click("Canvas/Popup/Ok");
                alice.WaitFor("Canvas/Popup/Text: \"" + answer + "\"");
                alice.Click("Canvas/Popup/Ok");
            }
            Ask("Nobody", "Erreur lors de l'ajout");
            Ask("Bob", "Invitation envoyee a Bob");
            alice.WaitFor(Row + "/Status: \"En attente de réponse ...\"");
            bob.WaitFor(Row + "/Status: \"Vous a invité\"");
            bob.Click(Row + "/Decline");
            bob.WaitFor("Canvas/Popup/Text: \"Alice est retire !\"");
            alice.WaitGone(Row);

            Ask("Bob", "Invitation envoyee a Bob");
            bob.WaitFor(Row + "/Accept");
            alice.Click(Row + "/Decline");
            alice.WaitFor("Canvas/Popup/Text: \"Bob est retire !\"");
            bob.WaitGone(Row);

            Ask("Bob", "Invitation envoyee a Bob");
            bob.WaitFor(Row + "/Accept");
            bob.Click(Row + "/Accept");
            bob.WaitFor("Canvas/Popup/Text: \"Alice est desormais votre contact !\"");
            alice.WaitFor(Row + "/Status: \"Ami\"");

            alice.Click(Row + "/Menu");
            alice.WaitFor("Canvas/FriendDetails/Info: \"Rang : Fer\\nXP : 800\\nScore JcJ : 650\"");
            alice.Click("Canvas/FriendDetails/Delete");
            alice.WaitFor("Canvas/Popup/Text: \"Etes-vous sur de vouloir supprimer votre amitié avec Bob ...\"");
            alice.Click("Canvas/Popup/Ok");
            alice.WaitFor("Canvas/Popup/Text: \"Supprime\"");
            bob.WaitGone(Row);
            Assert.Empty(server.Server.Friends.Of("Alice"));
        }
    }

    [Fact]
    public void FriendsChatWithUnreadMarksHistoryAndOfflineNotice()
    {
        using (TestServer server = new TestServer())
        {
            Befriend(server, "Alice", "Bob");
            using (Player alice = Start(server, "alice"))
            {
                using (Player bob = Start(server, "bob"))
                {
                    alice.Click(Row + "/Chat");
                    alice.WaitFor("ChatNetworkManager/Chat/Target: \"Bob\"");
                    alice.Type("ChatNetworkManager/Chat/Input", "Salut Bob");
                    alice.Click("ChatNetworkManager/Chat/Send");
                    alice.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Alice</b>", "Salut Bob");

                    bob.WaitFor(Row + "/NewMessages: \"Nouveau message\"");
                    bob.Click(Row + "/Chat");
                    bob.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Alice</b>", "Salut Bob");
                    bob.WaitGone(Row + "/NewMessages");
                    bob.Type("ChatNetworkManager/Chat/Input", "Salut Alice");
                    bob.Click("ChatNetworkManager/Chat/Send");
                    alice.WaitFor("ChatNetworkManager/Chat/Lines", "Salut Bob\\n", "<b>Bob</b>", "Salut Alice");
                }
                alice.Type("ChatNetworkManager/Chat/Input", "Tu es là ?");
                alice.Click("ChatNetworkManager/Chat/Send");
                alice.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Bob</b> n'est pas connecté !");
            }
        }
    }
}
