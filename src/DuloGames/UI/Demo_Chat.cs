using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DuloGames.UI {
    /// <summary>
    /// Private chat window: shows the lines received, names the friend it talks to in dstPseudo,
    /// and hands the typed line to onSendMessage when the player sends it.
    /// </summary>
    public class Demo_Chat : MonoBehaviour
    {
        [Serializable]
        public class SendMessageEvent : UnityEvent<int, string> { }

        public Text dstPseudo;

        [SerializeField]
        private InputField m_InputField = null;

        [SerializeField]
        private Text m_Lines = null;

        [SerializeField]
        private int m_TabId = 1;

        public SendMessageEvent onSendMessage = new SendMessageEvent();

        private List<string> lines = new List<string>();

        /// <summary>
        /// Sends the input field's text, if any, then empties the field.
        /// </summary>
        public void SendChatMessage() {
            string text = m_InputField.text;
            if (string.IsNullOrEmpty(text.Trim())) {
                return;
            }
            m_InputField.text = "";
            onSendMessage.Invoke(m_TabId, text);
        }

        public void ReceiveChatMessage(int tabId, string text) {
            lines.Add(text);
            m_Lines.text = string.Join("\n", lines);
        }

        public void ClearChat() {
            lines.Clear();
            m_Lines.text = "";
        }
    }
}
