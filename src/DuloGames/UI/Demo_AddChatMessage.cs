/*
 * Drives the chat and social panel from one TcpClient connection. OnSendMessage sends chat lines
 * as "CM" + target + " " + text, and Update drains the client's messageToProcess queue every
 * frame. Update dispatches each queued string on its two-character prefix: chat lines, group and
 * friendly-match invitations, friend presence, Elo rating, game-server handoff and disconnect
 * notices. Results go to LoginEventManager, GroupManager, FriendStatusCache, SessionInfoModel,
 * PopupDisplay and the Demo_Chat view. m_Chat.dstPseudo holds the current conversation partner and
 * is shared by sending, displaying and unread-message notification.
 */
using System;
using UnityEngine;

namespace DuloGames.UI {
    public class Demo_AddChatMessage : MonoBehaviour
    {
        [SerializeField]
        private Demo_Chat m_Chat = null;

        [SerializeField]
        private string m_PlayerName = "Player";

        [SerializeField]
        private Color m_PlayerColor = Color.white;

        /// <summary>
        /// Reused Split delimiters: a space separates the sender from chat text, a semicolon
        /// separates top-level fields, and a comma separates list items inside a field.
        /// </summary>
        private char[] separator = new char[] { ' ' };
        private char[] separator1 = new char[] { ';' };
        private char[] separator2 = new char[] { ',' };

        private TcpClient client;

        public LoginEventManager uiEventManager;

        public FriendListManager friendListManager;


        private void Start() {
            // Update reads client without a null check, so a TcpClient component must sit on the
            // same GameObject as this one.
            client = GetComponent<TcpClient>();
        }

        /// <summary>
        /// Sends to whoever m_Chat.dstPseudo names, and nothing is sent when no Demo_Chat is
        /// assigned, since the target comes from it. The local view is not updated here; a line is
        /// drawn only when a CM message carrying our own pseudo arrives in Update.
        /// </summary>
        public void OnSendMessage(int tabId, string text)
        {
            if (m_Chat != null)
            {
                Debug.Log(text);
                client.Send("CM" + m_Chat.dstPseudo.text + " " + text);
            }
        }
        /// <summary>
        /// Handles every message queued since the last frame, then empties the queue, so a message
        /// whose prefix matches no branch is dropped. Prefixes are compared case-sensitively, so
        /// pairs such as GA and Ga are different messages.
        /// </summary>
        private void Update() {
            foreach (string msg in client.messageToProcess) {

                    if(msg.StartsWith("CM")) {
                        // on recoit un message du chat

                        string[] args = msg.Substring(2).Split(separator);
                        // A chat line needs at least a sender and one word. For example, "CMalice
                        // hello world" splits into three parts and pseudo = "alice". The message
                        // is then re-cut from the raw string at 2 + 5 + 1 = 8, giving "hello
                        // world" with its inner spaces kept.
                        if(args.Length >= 2) {
                            string pseudo = args[0];
                            string message = msg.Substring(2 + pseudo.Length +1);
                            // Messages from others raise a received-message notification. Lines
                            // carrying our own pseudo are reported as sent to the current target
                            // instead.
                            if(!pseudo.Equals(SessionInfoModel.getInstance().getPseudo())) {
                                // On paramètre le message pour la notification
                                uiEventManager.onChatReceivedMessage(pseudo, message);
                            } else {
                                uiEventManager.onChatSendMessage(m_Chat.dstPseudo.text, message);
                            }
                            // Only lines from ourselves or from the open conversation partner are
                            // drawn. A line from any other sender only flags unread messages from
                            // that pseudo, so SetTarget decides what is shown.
                            if(pseudo.Equals(SessionInfoModel.getInstance().getPseudo()) || pseudo.Equals(m_Chat.dstPseudo.text)) {
                                AddMessageInChat(pseudo, message);
                            } else {
                                uiEventManager.notifyNotViewedMessagesFrom(pseudo);
                            }
                        }
                    } else if(msg.StartsWith("CU")) {
                        // Client n'existe pas
                        string pseudo = msg.Substring(2);
                        // The CU payload is the pseudo that could not be reached; it is escaped
                        // before being wrapped in red bold markup.
                        m_Chat.ReceiveChatMessage(1, "<color=#ff0000ff><b>" + EscapeRichText(pseudo) + "</b> n'est pas connecté !</color>");
                    } else if(msg.StartsWith("BF")) {
                    // on recoit un lobbyID, on peut rejoindre cette partie
                    
                        PopupDisplay.getInstance().hide();
                        // The BF payload is two semicolon-separated integers, e.g. "BF12;7777",
                        // and both must parse or int.Parse throws. The second field is the
                        // game-server port; the host comes from Configuration.GameServerHost, not
                        // from the message.
                        string[] args = msg.Substring(2).Split(separator1);
                        if(args.Length >= 2) {
                            string ip = args[0];
                            string port = args[1];
                            int lobbyID = int.Parse(ip);
                            int portInt = int.Parse(port);

                            uiEventManager.resetMenu();

                            string ipToUse = Configuration.GameServerHost;
                            // The menu is reset before the connection starts. The coroutine runs
                            // on this MonoBehaviour, so Unity stops it if this object is disabled
                            // or destroyed.
                            StartCoroutine(uiEventManager.connectToGameServerAsync(ipToUse, portInt, null));
                        }

                    } else if(msg.StartsWith("GD")) {
                        // GD replaces the whole group: "GDbob;bob,carol" makes bob leader and adds
                        // bob and carol as members. A payload that does not split into exactly two
                        // semicolon fields is ignored.
                        string[] allArgs = msg.Substring(2).Split(separator1);
                        if(allArgs != null && allArgs.Length == 2) {
                            string leader = allArgs[0];
                            string[] members = allArgs[1].Split(separator2);
                            if(members != null) {
                                // Clearing first means that members absent from the new list do
                                // not survive.
                                GroupManager.getInstance().clearGroup();
                                GroupManager.getInstance().setLeader(leader);
                                foreach(string member in members) {
                                    GroupManager.getInstance().addMember(member);
                                }
                            }
                        }

                    } else if(msg.StartsWith("Gn")) {
                        // This reply and the later error replies (Gd, Gm, Gr, Gg, Bn, Bd, BN, BC,
                        // Bg) only log and show a one-button popup whose callback does nothing.
                        Debug.Log("Le client invité n'est pas disponible ...");
                        PopupDisplay.getInstance().display("Le contact invité n'est pas disponible ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("Gd")) {
                        Debug.Log("Le client invité n'est pas connecté ...");
                        PopupDisplay.getInstance().display("Le contact invité n'est pas connecté ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("Gm")) {
                        Debug.Log("Le groupe est plein ...");
                        PopupDisplay.getInstance().display("Le groupe est déjà plein ...", "Ok", delegate() {
                            //On fait rien
                        });
                    } else if(msg.StartsWith("Gr")) {
                        Debug.Log("Vous n'êtes pas chef de groupe, impossible d'inviter quelqu'un ...");
                        PopupDisplay.getInstance().display("Vous n'êtes pas chef de groupe, impossible d'inviter quelqu'un ...", "Ok", delegate() {
                            //On fait rien
                        });
                    } else if(msg.StartsWith("Gg")) {
                        Debug.Log("Le client invité fait déjà parti du groupe ...");
                        PopupDisplay.getInstance().display("Le contact invité fait déjà parti du groupe ...", "Ok", delegate() {
                            //On fait rien
                        });
                    } else if(msg.StartsWith("GI")) {
                        Debug.Log("Invitation à rejoindre le groupe de " + msg.Substring(2) + " ...");
                        // The payload is the inviter's pseudo. The accept and refuse callbacks
                        // answer with GA or GN, and they run when the user clicks, not during this
                        // Update.
                        PopupDisplay.getInstance().display(msg.Substring(2) + " vous invite à rejoindre son groupe ...", "Accepter", "Refuser", delegate() {
                            client.Send("GA");
                            
                        }, delegate() {
                            client.Send("GN");
                        });

                    } else if(msg.StartsWith("Gq")) {
                        Debug.Log("Le groupe a été quitté ...");
                        // Gq (we left) and GR (group dissolved) both empty the local group, while
                        // GQ removes only the named member.
                        GroupManager.getInstance().clearGroup();

                    } else if(msg.StartsWith("GQ")) {
                        Debug.Log(msg.Substring(2) + " a quitté le groupe ...");
                        GroupManager.getInstance().removeMember(msg.Substring(2));

                    } else if(msg.StartsWith("GR")) {
                        Debug.Log("Le groupe a été dissous ...");
                        GroupManager.getInstance().clearGroup();

                    } else if(msg.StartsWith("Ga")) {
                        // Ga and Ba only hide the current popup.
                        PopupDisplay.getInstance().hide();

                    } else if(msg.StartsWith("GA")) {
                        Debug.Log("Le client invité a accepté l'invitation ...");
                        // The GA payload is the pseudo that accepted, and it is added to the local
                        // group.
                        GroupManager.getInstance().addMember(msg.Substring(2));

                    } else if(msg.StartsWith("GN")) {
                        Debug.Log("Le client invité a décliné l'invitation ...");
                        PopupDisplay.getInstance().display("Le contact invité a décliné l'invitation ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("GC")) {
                        Debug.Log("Le client qui invite a annulé l'invitation ...");
                        PopupDisplay.getInstance().display("L'invitation a été annulée", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("Ba")) {
                        PopupDisplay.getInstance().hide();

                    } else if(msg.StartsWith("Bn")) {
                        Debug.Log("Le client invité n'est pas disponible ...");
                        PopupDisplay.getInstance().display("Le contact invité n'est pas disponible ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("Bd")) {
                        Debug.Log("Le client invité n'est pas connecté ...");
                        PopupDisplay.getInstance().display("Le contact invité n'est pas connecté ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("BI")) {
                        Debug.Log(msg.Substring(2) + " vous invite pour un combat amical ...");
                        // Friendly-match invites work like group invites but answer BA or BN.
                        PopupDisplay.getInstance().display(msg.Substring(2) + " vous invite pour un combat amical ...", "Accepter", "Refuser", delegate() {
                            client.Send("BA");
                            
                        }, delegate() {
                            client.Send("BN");
                        });

                    } else if(msg.StartsWith("BN")) {
                        Debug.Log("Le client invité a décliné l'invitation ...");
                        PopupDisplay.getInstance().display("Le contact invité a décliné l'invitation ...", "Ok", delegate() {
                            //On fait rien
                        });

                    } else if(msg.StartsWith("BC")) {
                        Debug.Log("Le client qui invite a annulé l'invitation ...");
                        PopupDisplay.getInstance().display("L'invitation a été annulée", "Ok", delegate() {
                            //On fait rien
                        });
                    } else if(msg.StartsWith("Bg")) {
                        Debug.Log("Les 2 joueurs sont dans le même groupe, impossible de créer un match amical ...");
                        PopupDisplay.getInstance().display("Vous êtes dans le même groupe, impossible de créer un match amical ...", "Ok", delegate() {
                            //On fait rien
                        });
                    } else if(msg.StartsWith("FO")) {
                        // FO and Fo set one friend online or offline in FriendStatusCache; the
                        // payload is the pseudo.
                        string pseudo = msg.Substring(2);
                        // Friend Online
                        FriendStatusCache.getInstance().updateStatus(pseudo, true);
                    } else if(msg.StartsWith("Fo")) {
                        string pseudo = msg.Substring(2);
                        // Friend Offline
                        FriendStatusCache.getInstance().updateStatus(pseudo, false);
                    } else if(msg.StartsWith("FU")) {
                        // Mettre a jour la liste d'amis
                        if(friendListManager != null) {
                            // FU reloads the friend list only when a FriendListManager is
                            // assigned.
                            friendListManager.LoadFriendList();
                        }
                    } else if(msg.StartsWith("FS")) {
                        // On reçoit tous les status des amis
                        string[] statusFriends = msg.Substring(2).Split(separator1);
                        // FS carries every friend's status: "FSbob,1;carol,0" marks bob online and
                        // carol offline. Any value other than 1 counts as offline, and entries
                        // with fewer than two comma fields are skipped. int.Parse throws on a
                        // non-numeric status.
                        if(statusFriends != null && statusFriends.Length > 0) {
                            foreach(string status in statusFriends) {
                                string[] friendInfo = status.Split(separator2);
                                if(friendInfo != null && friendInfo.Length >= 2) {
                                    string pseudo = friendInfo[0];
                                    int online = int.Parse(friendInfo[1]);
                                    FriendStatusCache.getInstance().updateStatus(pseudo, (online == 1 ? true : false));
                                }   
                            }
                        }
                    } else if(msg.StartsWith("EO")) {
                        // On reçoit l'elo
                        int elo = int.Parse(msg.Substring(2));
                        // The EO payload must be a plain integer, e.g. "EO1500" stores 1500.
                        SessionInfoModel.getInstance().setEloRating(elo);
                    } else if(msg.StartsWith("zz")) {
                        // Le client a déconnecté du serveur d'amis sans qu'on ait cliqué sur le boutton niveau lobby
                        // On met à jour l'UI pour dire qu'on est déconnecté

                        uiEventManager.manageDisconnectedFromAllServices();
                    }
            }
            // Clearing after the loop means each message in the queue is handled once.
            client.messageToProcess.Clear();
        }

        public void AddMessageInChat(string pseudo, string data) {
            // Draws the sender in bold, colored with m_PlayerColor as hex from
            // CommonColorBuffer.ColorToString, then a fixed-color separator and the text. Sender
            // and text are both escaped, so angle brackets in them show as text rather than being
            // read as tags.
            m_Chat.ReceiveChatMessage(1, "<color=#"+CommonColorBuffer.ColorToString(m_PlayerColor)+"><b>"+EscapeRichText(pseudo)+"</b></color> <color=#59524bff> :</color> "+EscapeRichText(data));
        }

        private static string EscapeRichText(string text) {
            return text == null ? null : text.Replace("<", "<\u200B");
        }

        public void ClearChat() {
            m_Chat.ClearChat();
        }

        public void SetTarget(string pseudo) {
            // Changes the target used both for sending and for deciding which incoming lines are
            // drawn; lines already shown stay until ClearChat.
            m_Chat.dstPseudo.text = pseudo;
        }
	}
}
