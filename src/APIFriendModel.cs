/*
 * Serializable friend record: ids, friend pseudo and xp, friendship source, destination and
 * status, and PvP score.
 */
using System;

[System.Serializable]
public class APIFriendModel
{
    public int id;
    public int friendId;
    public String friendPseudo;
    public int friendXp;
    public int friendshipSourceId;
    public int friendshipDestinationId;
    public String friendshipStatus;
    public int scorePVP;
}
