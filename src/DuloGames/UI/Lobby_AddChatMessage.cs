/*
 * Handles only direct chat in the lobby. It sends CM lines to the current target, and each frame
 * it drains the TcpClient queue. It draws CM lines from the user or the current target into
 * Lobby_Chat and reports CU unreachable users. Any other prefix is dropped when the queue is
 * cleared.
 */
using UnityEngine;

namespace DuloGames.UI {
	public class Lobby_AddChatMessage : MonoBehaviour
	{
		[SerializeField]
		private Lobby_Chat m_Chat = null;

		[SerializeField]
		private string m_PlayerName = "Player";

		[SerializeField]
		private Color m_PlayerColor = Color.white;

		private char[] separator = new char[] { ' ' };

		private TcpClient client;

		public LoginEventManager uiEventManager;


		private void Start() {
			// The TcpClient lives on a GameObject named ChatNetworkManager. GameObject.Find
			// returns null when no such object exists, and the GetComponent call on it then
			// throws.
			GameObject networkManager = GameObject.Find("ChatNetworkManager");
			client = networkManager.GetComponent<TcpClient>();
		}

		public void OnSendMessage(int tabId, string text)
		{
			if (m_Chat != null)
			{
				Debug.Log(text);
				client.Send("CM" + m_Chat.dstPseudo.text + " " + text);
			}
		}
		private void Update() {
			// With no client, nothing is read or cleared.
			if(client != null) {
				foreach (string msg in client.messageToProcess) {
						
						if(msg.StartsWith("CM")) {
							// on recoit un message du chat

							string[] args = msg.Substring(2).Split(separator);
							if(args.Length >= 2) {
								string pseudo = args[0];
								// The message is re-cut from the raw string after the sender and
								// one space, so spaces inside it are kept.
								string message = msg.Substring(2 + pseudo.Length +1);
								if(!pseudo.Equals(SessionInfoModel.getInstance().getPseudo())) {
									// On paramètre le message pour la notification
									uiEventManager.onChatReceivedMessage(pseudo, message);
								} else {
									uiEventManager.onChatSendMessage(m_Chat.dstPseudo.text, message);
								}
								if(pseudo.Equals(SessionInfoModel.getInstance().getPseudo()) || pseudo.Equals(m_Chat.dstPseudo.text)) {
									AddMessageInChat(pseudo, message);
								} else {
									uiEventManager.notifyNotViewedMessagesFrom(pseudo);
								}
							}
						} else if(msg.StartsWith("CU")) {
							// Client n'existe pas
							string pseudo = msg.Substring(2);
							m_Chat.ReceiveChatMessage(1, "<color=#ff0000ff><b>" + EscapeRichText(pseudo) + "</b> n'est pas connecté !</color>");
						}
				}
				client.messageToProcess.Clear();
			}
		}

		public void AddMessageInChat(string pseudo, string data) {
			m_Chat.ReceiveChatMessage(1, "<color=#"+CommonColorBuffer.ColorToString(m_PlayerColor)+"><b>"+EscapeRichText(pseudo)+"</b></color> <color=#59524bff> :</color> "+EscapeRichText(data));
		}

		private static string EscapeRichText(string text) {
			// A zero-width space after each '<' stops user text from forming rich-text tags.
			return text == null ? null : text.Replace("<", "<\u200B");
		}

		public void ClearChat() {
			m_Chat.ClearChat();
		}

		public void SetTarget(string pseudo) {
			m_Chat.dstPseudo.text = pseudo;
		}
	}
}
