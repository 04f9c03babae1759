/*
 * Serializable chat data: a Message pairs a sender with its text, and FriendChatHistory is an
 * ordered list of them.
 */
using System.Collections.Generic;

[System.Serializable]
public class Message
{
    public string from;
    public string message;

    public Message(string from, string message)
    {
        this.from = from;
        this.message = message;
    }
}

[System.Serializable]
public class FriendChatHistory : List<Message> {}
