/*
 * Drives two or three simulated players against one shared TestServer to check friends, private
 * chat, groups and friendly battles as the players see them. Befriend seeds an accepted friendship
 * in the server's friend store before anyone logs in, and Start logs a player in, waits until the
 * chat server knows them and opens the friends panel, so each test begins on that panel. Most
 * assertions wait for UI paths with their text or colour, and some read the server's state
 * directly. Invite and Answer wrap the clicks repeated on a friend's details card and on popups.
 */
using Xunit;

// J10–J14: friend list, managing friends, private chat, group, friendly battle; two or three
// players against one server.
public class SocialTests
{
    /// <summary>
    /// A "[n]" suffix picks among several rows; Alice's rows are Bob 0, Carol 1 and Dave 2, so the
    /// index counts from 0.
    /// </summary>
    private const string Row = "Canvas/Menu/Friends/List/Friend(Clone)";

    /// <summary>
    /// Friendships are keyed by the capitalised pseudos, not the logins; marking the request
    /// accepted skips the clicks a player would make.
    /// </summary>
    private static void Befriend(TestServer server, string a, string b)
    {
        server.Server.Friends.Ask(a, b);
        server.Server.Friends.Between(a, b).accepted = true;
    }

    private static Player Start(TestServer server, string user)
    {
        // Each test account's password is its login followed by "-pass".
        Player p = new Player(server).Download().Login(user, user + "-pass");
        p.WaitFor("Canvas/Menu/Header/ChatStatus: \"OK\"");
        // The pseudo is the login with a capital first letter, e.g. "alice" to "Alice"; the loop
        // then polls the chat server up to 200 times at 0.1 s, about 20 s, so presence and chat
        // checks do not race the connection, and it goes on quietly if the pseudo never appears.
        string pseudo = char.ToUpper(user[0]) + user.Substring(1);
        for (int i = 0; i < 200 && server.Server.Chat.Find(pseudo) == null; i++) p.Do("wait 0.1");
        p.Click("Canvas/Menu/FriendsButton");
        return p;
    }

    [Fact]
    public void TheFriendListShowsPresenceDotsAndTheEloFromTheChat()
    {
        using (TestServer server = new TestServer())
        {
            Befriend(server, "Alice", "Bob");
            using (Player alice = Start(server, "alice"))
            {
                alice.WaitFor(Row + "/Pseudo: \"Bob\"");
                alice.WaitFor(Row + "/Status: \"Ami\"");
                // A red dot stands for an offline friend; it turns green once Bob logs in and red
                // again after his player is disposed.
                alice.WaitFor(Row + "/Dot: couleur FF0000");
                alice.WaitFor("Canvas/Menu/Header/Pseudo: \"Alice (Rang JcJ : Argent)\"");
                // Only the chat's EO, asked again when the list opens, brings the new score.
                server.Server.Store.ProgressByUser["alice"].scorepvp = 1400;
                alice.Click("Canvas/Menu/Friends/Close");
                alice.Click("Canvas/Menu/FriendsButton");
                // The header rank follows the raised score, from Argent to Or, only after the list
                // is reopened.
                alice.WaitFor("Canvas/Menu/Header/Pseudo: \"Alice (Rang JcJ : Or)\"");
                using (Player bob = Start(server, "bob"))
                {
                    // Presence is shown both ways: Bob sees Alice online and Alice sees Bob.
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
            // Opens the add popup, sends the pseudo, waits for the server's answer and dismisses
            // it; an unknown pseudo such as "Nobody" gets the error text.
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
            // First round: the invited player refuses, and the pending row goes from both lists.
            bob.Click(Row + "/Decline");
            bob.WaitFor("Canvas/Popup/Text: \"Alice est retire !\"");
            alice.WaitGone(Row);

            Ask("Bob", "Invitation envoyee a Bob");
            bob.WaitFor(Row + "/Accept");
            // Second round: the asker withdraws her own pending request with the same Decline
            // button, and Bob's row goes.
            alice.Click(Row + "/Decline");
            alice.WaitFor("Canvas/Popup/Text: \"Bob est retire !\"");
            bob.WaitGone(Row);

            Ask("Bob", "Invitation envoyee a Bob");
            bob.WaitFor(Row + "/Accept");
            // Third round: the request is accepted and both sides see a friend.
            bob.Click(Row + "/Accept");
            bob.WaitFor("Canvas/Popup/Text: \"Alice est desormais votre contact !\"");
            alice.WaitFor(Row + "/Status: \"Ami\"");

            alice.Click(Row + "/Menu");
            // The details card shows Bob's rank, XP and PvP score as stored on the server.
            alice.WaitFor("Canvas/FriendDetails/Info: \"Rang : Fer\\nXP : 800\\nScore JcJ : 650\"");
            alice.Click("Canvas/FriendDetails/Delete");
            alice.WaitFor("Canvas/Popup/Text: \"Etes-vous sur de vouloir supprimer votre amitié avec Bob ...\"");
            alice.Click("Canvas/Popup/Ok");
            alice.WaitFor("Canvas/Popup/Text: \"Supprime\"");
            bob.WaitGone(Row);
            // Deleting on screen also removes the friendship from the server's store.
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
                    // The chat lines must hold the bold sender name and the message.
                    alice.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Alice</b>", "Salut Bob");

                    // The unread mark stays on Bob's row until he opens that chat, then it goes.
                    bob.WaitFor(Row + "/NewMessages: \"Nouveau message\"");
                    bob.Click(Row + "/Chat");
                    bob.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Alice</b>", "Salut Bob");
                    bob.WaitGone(Row + "/NewMessages");
                    bob.Type("ChatNetworkManager/Chat/Input", "Salut Alice");
                    bob.Click("ChatNetworkManager/Chat/Send");
                    alice.WaitFor("ChatNetworkManager/Chat/Lines", "Salut Bob\\n", "<b>Bob</b>", "Salut Alice");
                }
                // With Bob's player disposed, a message to him brings an offline notice into
                // Alice's chat instead.
                alice.Type("ChatNetworkManager/Chat/Input", "Tu es là ?");
                alice.Click("ChatNetworkManager/Chat/Send");
                alice.WaitFor("ChatNetworkManager/Chat/Lines", "<b>Bob</b> n'est pas connecté !");
            }
        }
    }

    /// <summary>
    /// Leaves the closing quote off so callers can match either a whole popup text, as Answer does,
    /// or just its start, as with "Alice vous invite".
    /// </summary>
    private const string Popup = "Canvas/Popup/Text: \"";

    /// <summary>Opens the details card of the friend in that row and clicks one of its invitations.</summary>
    private static void Invite(Player p, int row, string button)
    {
        p.Click(Row + "[" + row + "]/Menu");
        p.Click("Canvas/FriendDetails/" + button);
    }

    /// <summary>
    /// Waits for the exact popup text, then presses Ok unless another button is given, such as
    /// Cancel to refuse.
    /// </summary>
    private static void Answer(Player p, string popup, string button = "Ok")
    {
        p.WaitFor(Popup + popup + "\"");
        p.Click("Canvas/Popup/" + button);
    }

    [Fact]
    public void GroupInvitationsErrorsPanelLeaveAndDisband()
    {
        using (TestServer server = new TestServer())
        {
            // Seeds the "newbie" account under the pseudo Dave, who never logs in, so he is the
            // offline friend in Alice's row 2.
            server.Server.Store.ProgressByUser["newbie"] = new GameServer.Progress { pseudo = "Dave" };
            Befriend(server, "Alice", "Bob");
            Befriend(server, "Alice", "Carol");
            Befriend(server, "Bob", "Carol");
            Befriend(server, "Alice", "Dave");
            using (Player alice = Start(server, "alice"))
            using (Player bob = Start(server, "bob"))
            using (Player carol = Start(server, "carol"))
            {
                // Waiting for these rows makes sure the lists are loaded before row indexes are
                // used; Carol's rows are Alice 0 and Bob 1.
                alice.WaitFor(Row + "[2]/Pseudo: \"Dave\"");
                carol.WaitFor(Row + "[1]/Pseudo: \"Bob\"");
                Invite(alice, 2, "InviteGroup");
                Answer(alice, "Le contact invité n'est pas connecté ...");

                // Bob has opened the play menu and then holds Alice's pending invitation, and
                // Carol's invitation to him meanwhile is answered as not available.
                bob.Click("Canvas/Menu/Home/Play");
                Invite(alice, 0, "InviteGroup");
                bob.WaitFor(Popup + "Alice vous invite");
                Invite(carol, 1, "InviteGroup");
                Answer(carol, "Le contact invité n'est pas disponible ...");
                Answer(bob, "Alice vous invite à rejoindre son groupe ...", "Cancel");
                Answer(alice, "Le contact invité a décliné l'invitation ...");
                // Pressing Ok on Alice's waiting popup withdraws the invitation, and Bob is told
                // it was cancelled.
                Invite(alice, 0, "InviteGroup");
                Answer(alice, "En attente de réponse de Bob ...");
                Answer(bob, "L'invitation a été annulée");

                Invite(alice, 0, "InviteGroup");
                bob.WaitFor(Popup + "Alice vous invite");
                Assert.DoesNotContain(bob.Show(), l => l.StartsWith("Canvas/Menu/Home"));
                bob.Click("Canvas/Popup/Ok");
                // Accepting puts Bob in slot 1 beside Alice, the leader, in slot 0.
                alice.WaitFor("Canvas/Group/Panel/Slot[1]/Name: \"Bob\"");
                alice.WaitGone(Popup);
                Assert.Contains("Canvas/Group/Panel/Slot[0]/Name: \"Alice\"", alice.Show());
                // The leader keeps an active Play button, while the member's button is shown
                // inactive.
                Assert.Contains("Canvas/Menu/Home/Play: bouton", alice.Show());
                bob.WaitFor("Canvas/Menu/Home/Play: bouton (inactif)");
                Assert.Contains("Canvas/Group/Panel/Slot[0]/Dot: couleur 00FF00", bob.Show());

                // Error cases: inviting a member already in the group, a member who is not the
                // leader inviting, and inviting once the group is full.
                Invite(alice, 0, "InviteGroup");
                Answer(alice, "Le contact invité fait déjà parti du groupe ...");
                Invite(bob, 1, "InviteGroup");
                Answer(bob, "Vous n'êtes pas chef de groupe, impossible d'inviter quelqu'un ...");
                Invite(alice, 1, "InviteGroup");
                Answer(carol, "Alice vous invite à rejoindre son groupe ...");
                carol.WaitFor("Canvas/Group/Panel/Slot[2]/Name");
                // Dave is offline, yet the answer is that the group is full, so that check comes
                // before the presence check.
                Invite(alice, 2, "InviteGroup");
                Answer(alice, "Le groupe est déjà plein ...");

                // When Bob leaves, Carol moves up from slot 2 to slot 1.
                bob.Click("Canvas/Group/Panel/Slot[1]/Leave");
                bob.WaitGone("Canvas/Group/Panel");
                carol.WaitGone("Canvas/Group/Panel/Slot[2]");
                Assert.Contains("Canvas/Group/Panel/Slot[1]/Name: \"Carol\"", carol.Show());
                // The leader leaving breaks up the whole group: the panel goes for Carol as well
                // as for Alice.
                alice.Click("Canvas/Group/Panel/Slot[0]/Leave");
                carol.WaitGone("Canvas/Group/Panel");
                alice.WaitGone("Canvas/Group/Panel");
            }
        }
    }

    [Fact]
    public void AFriendlyBattleIsRefusedCancelledThenAcceptedAndBothJoinItsLobby()
    {
        using (TestServer server = new TestServer())
        {
            Befriend(server, "Alice", "Bob");
            using (Player alice = Start(server, "alice"))
            using (Player bob = Start(server, "bob"))
            {
                // Same refuse and withdraw sequence as for groups, but with the battle invitation.
                Invite(alice, 0, "InviteBattle");
                Answer(bob, "Alice vous invite pour un combat amical ...", "Cancel");
                Answer(alice, "Le contact invité a décliné l'invitation ...");
                // The details card is still open from the first invitation, so the button is
                // clicked again without reopening it.
                alice.Click("Canvas/FriendDetails/InviteBattle");
                Answer(alice, "En attente de réponse de Bob ...");
                Answer(bob, "L'invitation a été annulée");

                alice.Click("Canvas/FriendDetails/InviteBattle");
                Answer(bob, "Alice vous invite pour un combat amical ...");
                alice.WaitGone(Popup);
                // Polls the server up to 200 times at 0.1 s, about 20 s, for Bob's lobby until
                // both players are in it.
                GameServer.Lobby lobby = null;
                for (int i = 0; i < 200 && !(lobby != null && lobby.Find("Alice") != null && lobby.Find("Bob") != null); i++)
                {
                    alice.Do("wait 0.1");
                    lobby = server.Server.Battles.LobbyOf("Bob");
                }
                Assert.True(lobby.Find("Alice") != null && lobby.Find("Bob") != null);
            }
        }
    }
}
